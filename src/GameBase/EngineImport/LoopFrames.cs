/*
 * Plays a looping frame animation on this object's renderer, either by swapping the material's
 * main texture or by swapping whole materials, chosen by m_IsTextureLoop. LoopFrameCalculator does
 * the timing: Start resets it with the frame count and interval, each Update feeds it
 * Time.deltaTime, and updateFrame applies the calculator's index only when it differs from the
 * frame last shown.
 */
using UnityEngine;
using System;

namespace GameBase.EngineImport {
	public class LoopFrames : MonoBehaviour {
		public Texture2D[] m_Textures;
		public Material[] m_Materials;
		public float m_IntervalS = 0.1f;
		public bool m_IsTextureLoop = true;
		#region 变量定义
		private LoopFrameCalculator m_Calculator = new LoopFrameCalculator();
		private int m_FrameIndex = -1;
		#endregion

		// Use this for initialization
		void Start() {
			m_Calculator.clear();
			if (refFrames != null) {
				m_Calculator.frameCount = refFrames.Length;
				m_Calculator.isPlaying = true;
			}
			m_Calculator.intervalSec = m_IntervalS;
			// Frame 0 is shown at once while the calculator's index is still -1; the calculator
			// reaches 0 after the first interval, which updateFrame skips as unchanged, so frame 0
			// stays for about two intervals.
			updateFrame(0);
		}

		// Update is called once per frame
		void Update() {
			m_Calculator.update(Time.deltaTime);
			updateFrame(m_Calculator.frameIndex);
		}

		/// <summary>
		/// 根据m_IsTextureLoop决定使用贴图还是材质
		/// </summary>
		private UnityEngine.Object[] refFrames {
			get {
				if (m_IsTextureLoop) {
					return m_Textures;
				} else {
					return m_Materials;
				}
			}
		}

		/// <summary>
		/// 更新每帧
		/// </summary>
		/// <param name="index"></param>
		private void updateFrame(int index) {
			// Indexes out of range, including the -1 the calculator starts with, are ignored.
			if (m_FrameIndex != index && refFrames != null) {
				if (index >= 0 && index < refFrames.Length) {
					m_FrameIndex = index;
					if (m_IsTextureLoop) {
						renderer.material.mainTexture = m_Textures[index];
					} else {
						renderer.material = m_Materials[index];
					}
				}
			}
		}
	}

	/// <summary>
	/// 帧动画计算器
	/// </summary>
	public class LoopFrameCalculator {
		private int m_FrameCount;
		private float m_ElapsedSec;
		private bool m_IsPlaying;
		private float m_IntervalSec = 0.1f;
		private int m_FrameIndex = -1;

		/// <summary>
		/// Steps at most one frame per call and carries the remaining time: with an interval of 0.1
		/// and a delta of 0.25, one step is taken, 0.15 is kept, and the next call steps again.
		/// </summary>
		public void update(float elapsedTimeS) {
			if (m_IsPlaying) {
				if (m_FrameCount > 0) {
					m_ElapsedSec += elapsedTimeS;
					if (m_ElapsedSec >= m_IntervalSec) {
						m_ElapsedSec -= m_IntervalSec;
						m_FrameIndex++;
						if (m_FrameIndex >= m_FrameCount) {
							m_FrameIndex = 0;
						}
					}
				}
			}
		}

		public void clear() {
			m_FrameCount = 0;
			m_ElapsedSec = 0.0f;
			m_FrameIndex = -1;
			m_IsPlaying = false;
		}

		public bool isPlaying {
			get { return m_IsPlaying; }
			set { m_IsPlaying = value; }
		}

		public int frameCount {
			get { return m_FrameCount; }
			set {
				if (value < 0)
					value = 0;
				m_FrameCount = value;
			}
		}

		public int frameIndex {
			get { return m_FrameIndex; }
			set {
				if (value >= 0 && value < m_FrameCount) {
					m_FrameIndex = value;
				}
			}
		}

		public float intervalSec {
			get { return m_IntervalSec; }
			set {
				// Zero or negative values are ignored and the previous interval stays.
				if (value > 0.0f) {
					m_IntervalSec = value;
				}
			}
		}
	}
}
