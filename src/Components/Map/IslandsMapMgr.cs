/*
 * Manages the island map screen as a single prefab instance. It turns pointer presses into island
 * selections through a raycast on its own layer, and it reports choices and exit to a delegate. A
 * selection counts only when press and release land on the same island. While an enter animation
 * or an unlock effect plays, the CanvasGroup is made non-interactable so pointer events are
 * ignored.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using GameBase;
using GameBase.EngineImport;

using Components.Generic;

namespace Components.Map
{
	public class IslandsMapMgr : MonoBehaviour 
	{
        public CanvasGroup UICanvasGroup;

		public IslandMap[] Maps;

		public Camera MapCam;

		public float UnlockEffectSec = 3.0f;

		private const string csUnlock = "Unlock";
		/// <summary>
		/// Each unlock creates a new section id, so only the coroutine from the latest unlock may
		/// switch interaction back on.
		/// </summary>
		private GameBase.TransactionId m_TransactionId = new GameBase.TransactionId();

		private IslandMap m_MouseDownMap;

		private IIslandsMapMgrDelegate m_Delegate;

		void OnDestroy()
		{
			if (g_Instance == this)
			{
				g_Instance = null;	
			}
		}

		public void OnBtnCloseClicked()
		{
			if (m_Delegate != null)
			{
				m_Delegate.onIslandsMapExit();
			}
		}

		System.Collections.IEnumerator onPlayingUnlockEffect(float idleSec, int transactionId)
		{
			yield return new WaitForSeconds(idleSec);
			// An older unlock's coroutine sees a stale id and leaves interaction off.
			if (transactionId == m_TransactionId.GetSectionId(csUnlock))
			{
				UICanvasGroup.interactable = true;
			}
		}

		void onPlayEnterAnimation(IslandMap map)
		{
			UICanvasGroup.interactable = true;

			// Reports the island's position in Maps, or -1 if the map is not in the array.
			int index = System.Array.IndexOf(Maps, map);
			if (m_Delegate != null)
			{
				m_Delegate.onIslandsMapSelected(index);
			}
		}

		void resetMapStates(Vector3 mouseWorldPos, TMouseState st)
		{
			mouseWorldPos.z = MapCam.nearClipPlane;

			Ray ray = MapCam.ScreenPointToRay(mouseWorldPos);
			RaycastHit rch;

			GameObject mapUIobj = null;
			// Hits count only within 200 units and only on this object's layer. A collider without
			// a parent is ignored, so no island becomes hot.
			if (Physics.Raycast(ray, out rch, 200, 1 << gameObject.layer))
			{
				if (rch.transform.parent != null)
				{
					mapUIobj = rch.transform.gameObject;	
				}
			}

			for (int i = 0; i < Maps.Length; i++)
			{
				bool isHot = (Maps[i].ColliderObject == mapUIobj);
				if (isHot)
				{
					switch(st)
					{
					case TMouseState.tsDown:
						m_MouseDownMap = Maps[i];
						GlobalAudioSources.instance().playButtonDown();
						break;
					case TMouseState.tsUp:
						// A selection needs the same island under both the press and the release;
						// pressing one island and releasing on another selects nothing.
						bool mouseIsUp = (m_MouseDownMap == Maps[i]);
						m_MouseDownMap = null;
						GlobalAudioSources.instance().playButtonUp();
						if (mouseIsUp)
						{
							// Interaction is switched off here and switched back on in
							// onPlayEnterAnimation when the animation reports back.
							UICanvasGroup.interactable = false;
							Maps[i].PlayEnterAnimation(onPlayEnterAnimation);
						}
						break;
					}
				}
			}

			// Any release clears the pressed island, even a release that misses every island.
			if (st == TMouseState.tsUp)
			{
				m_MouseDownMap = null;
			}
		}

		public void SetDelegate(IIslandsMapMgrDelegate mapsDelegate)
		{
			m_Delegate = mapsDelegate;
		}

		public void SetMapInfo(int index, TMapInfo info)
		{
			// An out-of-range index is ignored silently.
			if (index < 0 || index >= Maps.Length)
			{
				return;
			}

			Maps[index].SetInfo(info);
		}

		public void UnlockGeneric(int target)
		{
			if (target >= 0 && target < Maps.Length)
			{
				Maps[target].Unlock(UnlockEffectSec);
				UICanvasGroup.interactable = false;
				StartCoroutine(onPlayingUnlockEffect(UnlockEffectSec, m_TransactionId.CreateSectionId(csUnlock)));
			}
		}

		public void Guide(int target)
		{
			for (int i = 0; i < Maps.Length; i++)
			{
				// Only the target island shows its arrow. An index outside the array hides all
				// arrows.
				Maps[i].SetIsArrowVisible(i == target);
			}
		}

		public void SetCurrentJoinedScenesIndex(int index)
		{
			for (int i = 0; i < Maps.Length; i++)
			{
				Maps[i].IsCurrentJoinedScenes = (index == i);
			}
		}

		/** MonoBehaviors, to manage touch-events **/
		public void OnPointerUp(BaseEventData pointerData)
		{
			if (!UICanvasGroup.interactable)
				return;

			Vector3 pointerMargin = Vector3.zero;
			SingleTouchManage.getPosition(out pointerMargin);

			resetMapStates(pointerMargin, TMouseState.tsUp);
		}

		public void OnPointerDown(BaseEventData pointerData)
		{
			if (!UICanvasGroup.interactable)
				return;
				
			Vector3 pointerMargin = Vector3.zero;
			SingleTouchManage.getPosition(out pointerMargin);

			resetMapStates(pointerMargin, TMouseState.tsDown);
		}

        /** Self construction manager **/
		private const string csPrefabName = "IslandsMap";

        static private IslandsMapMgr g_Instance = null;

		static public IslandsMapMgr CreateInstance(IIslandsMapMgrDelegate listener)
        {
			// The prefab is loaded only on the first call; later calls reuse the instance but
			// replace its delegate.
			if (g_Instance == null)
            {
                var r = Resources.Load<GameObject>(csPrefabName);
				var o = (GameObject)(GameObject.Instantiate(r));
				g_Instance = o.GetComponent<IslandsMapMgr>();
			}

			g_Instance.SetDelegate(listener);
			return g_Instance;
		}

		static public IslandsMapMgr Instance
		{
			get
			{
				return g_Instance;
			}
		}

		static public void ClearInstance()
		{
			if (g_Instance != null)
			{
				g_Instance.SetDelegate(null);
				// The delegate is detached first, so destroying the object sends no more
				// callbacks. Unused assets, including the prefab, are then unloaded.
				GameObject.Destroy(g_Instance.gameObject);
				g_Instance = null;
				Resources.UnloadUnusedAssets();
			}
		}
	}
}
