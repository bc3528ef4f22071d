namespace GameBase.EngineImport {
	/// <summary>
	/// 精灵按钮的点击回调
	/// </summary>
	public interface ISpriteDelegate {
		void OnSpriteClicked(object sender);
	}
}
