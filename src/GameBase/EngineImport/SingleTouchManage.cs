/*
 * Turns raw input into the per-frame state of one pointer: on iPhone the first touch, elsewhere
 * the left mouse button. update must run once per frame; it classifies the frame as down, moving,
 * up or none, records the position, the press time and the movement since the last frame, and
 * detects double clicks from the times of the last two presses. Static flags let other code switch
 * touch handling off globally or while a modal is showing.
 */
using UnityEngine;

namespace GameBase.EngineImport {
	/// <summary>
	/// 单一点触事件管理
	/// 适合移动平台，从上下文中分隔出触摸事件，再派发出去
	/// </summary>
	public class SingleTouchManage {
		#region 变量定义
		private Vector2 m_DownPosition = Vector2.zero; // 按下屏幕时，手指或者鼠标的位置
		private Vector2 m_LastPosition = Vector2.zero; // 手指或者鼠标上一次的位置
		private Vector2 m_CurPosition = Vector2.zero; // 手指或鼠标这一次的位置
		private Vector2 m_DeltaPosition = Vector2.zero; // 手指在一次touch中移动的距离
		private float m_DownTime; // 按下屏幕时的时刻
		private TMouseState m_TouchPhase;
		private float m_MouseDownUpInterval; // 单次点击的持续时长
		private int m_DoubleClickDownCount; // 双击按下的次数
		private float m_PrevDownTime; // 上一次(最近的)按下的时间
		private bool m_IsDoubleClick; // 是否双击
		private const float DoubleClickMaxSec = 0.5f; // 双击最大的时间值,500毫秒
		#endregion

		#region 各种属性
		private static bool g_IsEnabled = true;
		public static void setIsEnabled(bool isEnabled) {
			TextLog.writeLine(TLogType.ltAssert, "setIsEnabled: " + isEnabled);
			g_IsEnabled = isEnabled;
		}

		public static bool getIsEnabled() {
			// Touch counts as enabled only when it is switched on and no modal is showing.
			return g_IsEnabled && !g_IsShowingModal;
		}

		private static bool g_IsShowingModal = false;
		public static void setIsShowingModal(bool isShowing) {
			g_IsShowingModal = isShowing;
		}

		public static bool getIsShowingModal() {
			return g_IsShowingModal;
		}

		/// <summary>
		/// 取得位置
		/// </summary>
		/// <param name="mousePos"></param>
		/// <returns></returns>
		public static bool getPosition(out Vector3 mousePos) {
			bool isDeviceInput = true;
			mousePos = Vector3.zero;
			// With no touch the result is false and the position is zero; on other platforms the
			// mouse position is always returned with true.
			if (Application.platform == RuntimePlatform.IPhonePlayer) { // 手机得到手指位置
				if (Input.touches.Length > 0) {
					Touch t = Input.touches[0];
					mousePos = t.position;
				} else {
					isDeviceInput = false;
				}
			} else { // 网页得到鼠标位置
				mousePos = Input.mousePosition;
			}
			return isDeviceInput;
		}

		/// <summary>
		/// 取得当前的点触状态
		/// </summary>
		/// <returns></returns>
		public static TMouseState getState() {
			TMouseState state = TMouseState.tsNone;
			if (Application.platform == RuntimePlatform.IPhonePlayer) { // 手机取手指的状态
				if (Input.touches.Length > 0) {
					Touch t = Input.touches[0];
					switch (t.phase) {
						case TouchPhase.Began:
							state = TMouseState.tsDown;
							break;
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							state = TMouseState.tsUp;
							break;
						case TouchPhase.Moved:
						// A finger that is held still counts as moving, just like a mouse button
						// that stays down.
						case TouchPhase.Stationary:
							state = TMouseState.tsMoving;
							break;
					}
				}
			} else if (Input.GetMouseButtonDown(0)) { // 其他平台取鼠标左键的状态
				state = TMouseState.tsDown;
			} else if (Input.GetMouseButtonUp(0)) {
				state = TMouseState.tsUp;
			} else if (Input.GetMouseButton(0)) {
				state = TMouseState.tsMoving;
			}
			return state;
		}
		#endregion

		/// <summary>
		/// 手指的位移
		/// </summary>
		public Vector2 deltaPosition {
			get { return m_DeltaPosition; }
		}

		/// <summary>
		/// 单次点击持续的时间
		/// </summary>
		public float clickingInterval {
			get {
				// Non-zero only in the frame in which the press ends.
				if (m_TouchPhase == TMouseState.tsUp) {
					return m_MouseDownUpInterval;
				}
				return 0.0f;
			}
		}

		/// <summary>
		/// 单次点击的偏移
		/// </summary>
		public Vector2 clickingOffset {
			get {
				if (m_TouchPhase == TMouseState.tsUp) {
					return (m_CurPosition - m_DownPosition);
				}
				return Vector2.zero;
			}
		}

		/// <summary>
		/// 是否双击
		/// </summary>
		public bool isDoubleClick {
			get { return m_IsDoubleClick; }
		}

		/// <summary>
		/// 取得现在屏幕的位置
		/// </summary>
		public Vector2 position {
			get { return m_CurPosition; }
		}

		/// <summary>
		/// 分派触摸事件
		/// </summary>
		public void update() {
			// Cleared on every call, so isDoubleClick and deltaPosition hold only for the frame
			// that set them.
			m_IsDoubleClick = false;
			m_DeltaPosition = Vector2.zero;
			m_TouchPhase = getState();
			Vector3 v3 = Vector3.zero;
			getPosition(out v3);
			m_CurPosition.x = v3.x; // 触摸位置,,要求这个触摸系统进行一次update;
			m_CurPosition.y = v3.y; // 触摸位置,,要求这个触摸系统进行一次update;

			switch (m_TouchPhase) {
				case TMouseState.tsDown: // 触摸开始
					m_DownPosition = m_CurPosition; // 以手指按下的位置做为拖动的起始位置
					m_MouseDownUpInterval = 0.0f; // 复位
					// Example: press at 1.0 (count 1, previous 1.0), release at 1.1, press at 1.3
					// (count 2, previous 1.0), release at 1.4; 1.4 - 1.0 = 0.4 is within 0.5, so
					// this counts as a double click.
					if (m_DoubleClickDownCount <= 0) { // 是第一次按下，记录按下的时间
						m_PrevDownTime = Time.realtimeSinceStartup;
					} else { // 不是第一次按下时，算还原最近的时间为上一次按下的时间
						m_PrevDownTime = m_DownTime;
					}
					m_DoubleClickDownCount++; // 按下的次数
					m_DownTime = Time.realtimeSinceStartup; // 记录按下的时间
					break;
				case TMouseState.tsMoving:
					break;
				case TMouseState.tsUp: // 触摸离开
					m_MouseDownUpInterval = Time.realtimeSinceStartup - m_DownTime; // 计算触摸时间长度
					// When the presses are too slow, the count stays at 2 or more, so the next
					// press compares against the press just before it.
					if (m_DoubleClickDownCount >= 2) { // 已经按下两次了
						float downIntervalSec = Time.realtimeSinceStartup - m_PrevDownTime; // 两次连续按下的时间间隔
						if (downIntervalSec <= DoubleClickMaxSec) { // 真正的双击
							m_IsDoubleClick = true;
							m_DoubleClickDownCount = 0; // 复位
						}
					}
					break;
			}
			if (m_TouchPhase != TMouseState.tsNone) {
				// On a press frame the movement stays zero and the last position is reset to the
				// press point, so the first move is measured from where the press began.
				if (m_TouchPhase != TMouseState.tsDown) {
					m_DeltaPosition = m_CurPosition - m_LastPosition;
				}
				m_LastPosition = m_CurPosition; // 移动/停止/离开
			}
		}
	}
}
