/*
 * Counts a remaining time down on a text label, recomputing it each frame from the moment CoolDown
 * was called. Once it reaches zero, it hides its own object and fires TimerEvents once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameBase;

namespace Components.GameProp
{
	public class PropCoolDown : MonoBehaviour
	{
		public UnityEngine.UI.Text TextCoolDown;
		
		private long m_ValidMilliseconds;
		private bool m_CoolDown = false;
		private long m_ReceivedTimeTicks;
		
		[HideInInspector]
		public UnityEvent TimerEvents = new UnityEvent();
		
		void Update()
		{
			if (m_CoolDown)
			{
				// Elapsed time is measured from the stored start tick, not summed frame by frame:
				// after CoolDown(3000), the label shows 1800 ms left 1200 ms later.
				var elapsedMs = SysImport.ticksRoundToMilliseconds(System.DateTime.Now.Ticks - m_ReceivedTimeTicks);
				var remainMs = m_ValidMilliseconds - elapsedMs;
				if (remainMs < 0)
					remainMs = 0;
				TextCoolDown.text = global::Generic.Store.StoreMessages.formatEffectiveTime(remainMs);
				
				m_CoolDown = remainMs > 0;
				if (!m_CoolDown)
				{
					gameObject.SetActive(false);
					TimerEvents.Invoke();
				}
			}
		}
		
		/// <summary>
		/// Does not activate the object, and Update only runs while the object is active.
		/// </summary>
		public void CoolDown(long remainMilliseconds)
		{
			m_ReceivedTimeTicks = System.DateTime.Now.Ticks;
			m_CoolDown = remainMilliseconds > 0;
			m_ValidMilliseconds = remainMilliseconds;
			if (!m_CoolDown)
			{
				gameObject.SetActive(false);
				TimerEvents.Invoke();
			}
		}
	}
}
