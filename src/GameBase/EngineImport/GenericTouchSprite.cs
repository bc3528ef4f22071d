using UnityEngine;

namespace GameBase.EngineImport {
	/// <summary>
	/// 通用的点触精灵,,它是子类的一个通用模板,,不直接使用它
	/// </summary>
	public class GenericTouchSprite : MonoBehaviour, ITouchSprite {
		public int TouchOrder = 0; // 默认点触顺序
		public bool SpriteBlock = false; // 精灵默认不阻断后续的点触消息
		public bool SpriteEnabled = true;

		/// <summary>
		/// 自动注册点触管理器
		/// </summary>
		/// <returns></returns>
		protected virtual void Awake() {
			TouchSpriteManager.Register(this);
		}

		/// <summary>
		/// 析构时取消注册(ref2)
		/// </summary>
		/// <returns></returns>
		protected virtual void OnDestroy() {
			TouchSpriteManager.Unregister(this);
		}

		/// <summary>
		/// 实现精灵点触的优先级属性
		/// </summary>
		public virtual int SpriteTouchOrder {
			get { return TouchOrder; }
		}

		/// <summary>
		/// 是否阻断后续点触消息的传递
		/// </summary>
		public virtual bool IsSpriteBlock {
			get { return SpriteBlock; }
		}

		/// <summary>
		/// 是否启用该点触精灵
		/// </summary>
		public virtual bool IsSpriteEnabled {
			get { return SpriteEnabled; }
			set { SpriteEnabled = value; }
		}

		/// <summary>
		/// 一般说来,默认的行为就是查询精灵所关联GameObject
		/// </summary>
		public virtual bool IsSpriteVisible {
			get { return gameObject.activeSelf && gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// 触屏按下,与鼠标按下外象等价
		/// </summary>
		/// <param name="position"></param>
		/// <param name="isContinue"></param>
		/// <returns></returns>
		public virtual void HandleTouchDown(Vector2 position, out bool isContinue) {
			isContinue = true;
		}

		/// <summary>
		/// 触屏移动
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public virtual void HandleTouchMove(Vector2 position) {}

		/// <summary>
		/// 触屏弹起,与鼠标按键抬起外象等价
		/// </summary>
		/// <param name="position"></param>
		public virtual void HandleTouchUp(Vector2 position) {}

		/// <summary>
		/// 点触开关发生改变
		/// </summary>
		/// <param name="isEnabled"></param>
		/// <returns></returns>
		public virtual void HandleTouchEnabled(bool isEnabled) {
			// the case of isEnabled == false 用来改变精灵的贴图状态切换,以完成人机的视觉交互
		}
	}
}
