/*
 * Shows a mesh button as two objects, one for the released look and one for the pressed look, and
 * switches between them from three flags: visible, enabled and down. Each setter that changes a
 * flag calls updateState, which activates at most one of the two objects and tints the released
 * one by the enabled state.
 */
using UnityEngine;

namespace GameBase.EngineImport {
	/// <summary>
	/// 基于mesh的简单按钮，用来与用户交互的
	/// </summary>
	public class SimpleMeshButton : MonoBehaviour {
		public GameObject m_DownObj; // 按下后的按钮
		public GameObject m_UpObj; // 未按下的按钮

		private bool m_IsDown = false;
		private bool m_IsVisible = true; // 是否可见
		private bool m_IsEnabled = true;

		public Color m_EnabledColor = Color.white; // 可用时的颜色
		public Color m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.78f); // 不可用时的颜色

		void Awake() {
			if (m_UpObj != null) { // 添加碰撞器
				// A BoxCollider is added so raycasts can hit the button.
				m_UpObj.AddComponent(typeof(BoxCollider));
			}
			if (m_DownObj != null) {
				m_DownObj.AddComponent(typeof(BoxCollider));
			}
			updateState();
		}

		// Use this for initialization
		void Start() {}

		// Update is called once per frame
		void Update() {}

		/// <summary>
		/// 更新按钮的状态
		/// </summary>
		void updateState() {
			if (m_DownObj != null) {
				m_DownObj.SetActive(m_IsVisible && m_IsDown);
			}
			if (m_UpObj != null) {
				bool isEnabled = m_IsVisible && !m_IsDown;
				m_UpObj.SetActive(isEnabled);
				// Only the released object is tinted; the disabled state changes its colour but
				// does not hide it.
				if (isEnabled) {
					if (m_IsEnabled) {
						m_UpObj.renderer.material.color = m_EnabledColor;
					} else {
						m_UpObj.renderer.material.color = m_DisabledColor;
					}
				}
			}
		}

		/// <summary>
		/// 设置是否可见
		/// </summary>
		public bool isVisible {
			get { return m_IsVisible; }
			set {
				if (m_IsVisible != value) {
					m_IsVisible = value;
					updateState();
				}
			}
		}

		/// <summary>
		/// 设置是否可用
		/// </summary>
		public bool isEnabled {
			get { return m_IsEnabled; }
			set {
				if (m_IsEnabled != value) {
					m_IsEnabled = value;
					updateState();
				}
			}
		}

		/// <summary>
		/// 设置是否按下
		/// </summary>
		public bool isDown {
			get { return m_IsDown; }
			set {
				if (m_IsDown != value) {
					m_IsDown = value;
					updateState();
				}
			}
		}
	}
}
