using UnityEngine;

namespace GameBase.EngineImport {
	/// <summary>
	/// 点触精灵接口,由TouchSpriteManager按点触顺序派发点触消息
	/// </summary>
	public interface ITouchSprite {
		/// <summary>
		/// 点触事件的应答顺序(小的先应答)
		/// </summary>
		int SpriteTouchOrder { get; }

		/// <summary>
		/// 是否阻断后续点触消息的传递
		/// </summary>
		bool IsSpriteBlock { get; }

		/// <summary>
		/// 是否启用该点触精灵
		/// </summary>
		bool IsSpriteEnabled { get; set; }

		/// <summary>
		/// 精灵是否可见
		/// </summary>
		bool IsSpriteVisible { get; }

		/// <summary>
		/// 触屏按下,isContinue为false时不再向后续精灵派发
		/// </summary>
		void HandleTouchDown(Vector2 position, out bool isContinue);

		void HandleTouchMove(Vector2 position);

		void HandleTouchUp(Vector2 position);

		/// <summary>
		/// 点触开关发生改变
		/// </summary>
		void HandleTouchEnabled(bool isEnabled);
	}
}
