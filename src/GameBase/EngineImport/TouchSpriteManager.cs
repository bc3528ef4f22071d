/*
 * Dispatches one pointer's press, move and release to registered sprites each frame, driven by a
 * hidden persistent updater object created at the first registration. A press goes to enabled,
 * visible sprites in ascending SpriteTouchOrder until one of them stops the chain or blocks. Those
 * sprites are remembered, and later moves and the release go only to them. A change of the global
 * touch switch is broadcast to every sprite, and nothing is dispatched while the switch is off.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameBase.EngineImport {
	/// <summary>
	/// 点触精灵管理器
	/// 每帧取得单一点触的状态,按点触顺序把按下/移动/弹起派发给已注册的精灵;
	/// 位置为GUI坐标(y轴从屏幕顶部向下),与精灵的ownerRect一致
	/// </summary>
	public static class TouchSpriteManager {
		private static List<ITouchSprite> g_Sprites = new List<ITouchSprite>();
		private static List<ITouchSprite> g_TouchedSprites = new List<ITouchSprite>(); // 收到按下消息的精灵
		private static TouchSpriteUpdater g_Updater = null;
		/// <summary>
		/// Starts true, so if touch is off on the first update every sprite gets
		/// HandleTouchEnabled(false).
		/// </summary>
		private static bool g_LastIsEnabled = true;

		/// <summary>
		/// 点触开关
		/// </summary>
		public static bool IsEnabled {
			get { return SingleTouchManage.getIsEnabled(); }
		}

		public static void Register(ITouchSprite sprite) {
			if (sprite != null && !g_Sprites.Contains(sprite)) {
				g_Sprites.Add(sprite);
			}
			if (g_Updater == null) {
				GameObject obj = new GameObject("TouchSpriteManager");
				Object.DontDestroyOnLoad(obj);
				g_Updater = obj.AddComponent<TouchSpriteUpdater>();
			}
		}

		public static void Unregister(ITouchSprite sprite) {
			g_Sprites.Remove(sprite);
			g_TouchedSprites.Remove(sprite);
		}

		/// <summary>
		/// 派发点触消息
		/// </summary>
		public static void update() {
			bool isEnabled = IsEnabled;
			// A snapshot, so handlers may register or unregister sprites during dispatch.
			ITouchSprite[] sprites = g_Sprites.ToArray();
			if (isEnabled != g_LastIsEnabled) {
				g_LastIsEnabled = isEnabled;
				foreach (ITouchSprite s in sprites) {
					s.HandleTouchEnabled(isEnabled);
				}
			}
			if (!isEnabled) {
				// Forgetting the pressed sprites means none of them gets HandleTouchUp for a touch
				// cut off by the switch.
				g_TouchedSprites.Clear();
				return;
			}

			TMouseState state = SingleTouchManage.getState();
			Vector3 pos3;
			if (state == TMouseState.tsNone || !SingleTouchManage.getPosition(out pos3)) {
				return;
			}
			// Flips y into top-down GUI space: on a screen 720 pixels high, y 100 becomes 620.
			Vector2 position = new Vector2(pos3.x, Screen.height - pos3.y);

			switch (state) {
				case TMouseState.tsDown:
					g_TouchedSprites.Clear();
					// 按点触顺序派发(顺序小的先应答,相同顺序按注册先后)
					List<ITouchSprite> ordered = new List<ITouchSprite>(sprites);
					ordered.Sort((a, b) => a.SpriteTouchOrder.CompareTo(b.SpriteTouchOrder));
					foreach (ITouchSprite s in ordered) {
						if (!s.IsSpriteEnabled || !s.IsSpriteVisible) {
							continue;
						}
						bool isContinue = true;
						s.HandleTouchDown(position, out isContinue);
						// The sprite is kept even when it stops the chain, so the blocking sprite
						// itself still gets move and up.
						g_TouchedSprites.Add(s);
						if (!isContinue || s.IsSpriteBlock) {
							break;
						}
					}
					break;
				case TMouseState.tsMoving:
					foreach (ITouchSprite s in g_TouchedSprites.ToArray()) {
						s.HandleTouchMove(position);
					}
					break;
				case TMouseState.tsUp:
					ITouchSprite[] touched = g_TouchedSprites.ToArray();
					// Cleared before the calls, so the list is already empty while HandleTouchUp
					// runs.
					g_TouchedSprites.Clear();
					foreach (ITouchSprite s in touched) {
						s.HandleTouchUp(position);
					}
					break;
			}
		}
	}

	/// <summary>
	/// 驱动TouchSpriteManager每帧派发
	/// </summary>
	public class TouchSpriteUpdater : MonoBehaviour {
		void Update() {
			TouchSpriteManager.update();
		}
	}
}
