/*
 * A touch button drawn by a SpriteRenderer that registers itself with TouchSpriteManager and swaps
 * sprites for its normal, pressed, disabled and hover looks. It calls
 * SpriteDelegate.OnSpriteClicked only when a press both starts and ends inside its screen
 * rectangle; mTouchDown carries that state from HandleTouchDown to HandleTouchUp.
 */
using UnityEngine;

namespace GameBase.EngineImport {
	/// <summary>
	/// 通用精灵按钮
	/// </summary>
	public class SpriteButton : MonoBehaviour, ITouchSprite {
		/// <summary>
		/// Index 0 is normal, 1 pressed, 2 disabled and 3 hover; every use checks the length, so
		/// missing entries just leave that look out.
		/// </summary>
		public Sprite[] Sprites; // 默认,按下,禁用
		public int TouchOrder = 0;
		public bool IsBlock = false;
		public ISpriteDelegate SpriteDelegate;
		protected Camera mCamera;
		protected SpriteRenderer mRenderer;
		protected bool mTouchDown = false;
		protected bool mIsEnabled = true;

		/// <summary>
		/// 自动注册点触管理器
		/// </summary>
		protected virtual void Awake() {
			// Cached here because ownerRect and every sprite swap use it.
			mRenderer = gameObject.GetComponent<SpriteRenderer>();
			TouchSpriteManager.Register(this);
		}

		/// <summary>
		/// 初始化按钮的状态
		/// </summary>
		void Start() { HandleTouchEnabled(TouchSpriteManager.IsEnabled); }

		/// <summary>
		/// 析构时取消注册(ref2)
		/// </summary>
		/// <returns></returns>
		protected virtual void OnDestroy() { TouchSpriteManager.Unregister(this); }

		protected virtual void Update() {
		}

		/// <summary>
		/// 用于碰撞检测的屏幕区域
		/// </summary>
		public virtual Rect ownerRect {
			// Built from the renderer's world bounds through SpriteCamera on each call, so it
			// follows the button when it moves.
			get { return UnityImport.BoundsToScreenRect(SpriteCamera, mRenderer.bounds); }
		}

		/// <summary>
		/// 点触事件的应答顺序
		/// </summary>
		public int SpriteTouchOrder {
			get { return TouchOrder; }
		}

		/// <summary>
		/// 是否阻断后续点触消息的传递
		/// 应用场景有(1,正在对话环节,精灵间的点触不可穿透;2,对游戏场景中动态场景内的点触阻止绝对是有必要的)
		/// </summary>
		public virtual bool IsSpriteBlock {
			get { return IsBlock; }
		}

		/// <summary>
		/// 是否启用该点触精灵
		/// </summary>
		public bool IsSpriteEnabled {
			get { return mIsEnabled; }
			set { 
                    // The look is updated only on a real change.
                    if(mIsEnabled != value) {
                        mIsEnabled = value; 
                        HandleTouchEnabled(mIsEnabled);
                    }
            }
		}

		/// <summary>
		/// 获取本点触精灵所绑定的摄像机,该属性推荐给外界调用,可设置的目的在于:
		/// 1,事先已经获取到所属摄像机,在系统初始化阶段,精灵都还没有Awake呢
		/// 2,优化,不要求精灵每次都重新获取自己所属的Camera
		/// </summary>
		public Camera SpriteCamera {
			// Falls back to Camera.main until a camera is set; null is ignored, so once a camera
			// is set it stays.
			get { return (mCamera != null) ? mCamera : Camera.main; }
			set { 
					if(value != null) mCamera = value; 
			}
		}

		/// <summary>
		/// 一般说来,默认的行为就是查询精灵所关联GameObject的激活状态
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
			bool isCollider = ownerRect.Contains(position);
			// A press inside the rectangle returns isContinue false.
			isContinue = !isCollider; // 控制后续的事件派发
			mTouchDown = isCollider; // 控制后续自己是否属于被点击状态
			if(Sprites != null && Sprites.Length > 0) { // 按下,按钮切换到选中状态
				mRenderer.sprite = Sprites[0];
				if (mTouchDown && Sprites.Length > 1)
					mRenderer.sprite = Sprites[1];
			}
		}

		/// <summary>
		/// 触屏移动
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public virtual void HandleTouchMove(Vector2 position) {
			// Hover is shown only while the button is not pressed; without a fourth sprite it
			// stays on the normal one.
			if(Sprites != null && Sprites.Length > 0 && !mTouchDown) {
				bool isCollider = ownerRect.Contains(position);
				if(isCollider && Sprites.Length > 3) {
					mRenderer.sprite = Sprites[3]; // 进入了检测区域,切换到悬停状态
				} else {
					mRenderer.sprite = Sprites[0];
				}
			}
		}

		/// <summary>
		/// 触屏弹起,与鼠标按键抬起外象等价
		/// </summary>
		/// <param name="position"></param>
		public virtual void HandleTouchUp(Vector2 position) {
			if(Sprites != null && Sprites.Length > 0) { // 弹起,按钮恢复默认外象
				mRenderer.sprite = Sprites[0];
			} 
			// A press that leaves the rectangle and is released outside gives no click.
			if(mTouchDown && SpriteDelegate != null) {
				if(ownerRect.Contains(position)) {
					SpriteDelegate.OnSpriteClicked(this);
				}
			}
			mTouchDown = false;
		}

		/// <summary>
		/// 点触开关发生改变
		/// </summary>
		/// <param name="isEnabled"></param>
		/// <returns></returns>
		public virtual void HandleTouchEnabled(bool isEnabled) {
			// Only the look changes here; mIsEnabled itself is set through IsSpriteEnabled.
			if (Sprites != null && Sprites.Length > 0)
				mRenderer.sprite = Sprites[0];
			if (Sprites != null && Sprites.Length > 2 && !isEnabled) {
				mRenderer.sprite = Sprites[2]; // 禁用掉点触开关,按钮切换到禁选状态
			}
		}

		/// <summary>
		/// 获取精灵渲染器
		/// </summary>
		/// <returns></returns>
		public SpriteRenderer GetSpriteRenderer() { return mRenderer; }
	}
}
