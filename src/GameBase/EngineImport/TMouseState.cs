namespace GameBase.EngineImport {
	/// <summary>
	/// 单点触摸（鼠标）的状态
	/// </summary>
	public enum TMouseState {
		tsNone = 0, // 无
		tsDown, // 按下
		tsMoving, // 移动
		tsUp // 抬起
	}
}
