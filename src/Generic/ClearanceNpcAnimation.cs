/*
 * Shows an NPC message and runs a timed reward sequence beside it: waiting, reward falling, reward
 * hidden, then maps dropping, which hands the object to a completion callback. CreateInstance
 * spawns the NPC object and calls init, which picks the timing set for the scene and subscribes to
 * the NPC's late-update and skip events. Every late update advances one shared elapsed clock and
 * compares it with that set's thresholds. Skipping text or idle parts adds the skipped time while
 * the reward is waiting or falling, and a touch release after the last subtitle jumps the clock to
 * the current threshold.
 */
using UnityEngine;
using UnityEngine.Events;

using GameBase;
using GameBase.EngineImport;

using Components.NPC;

namespace Generic {
	namespace NPC {
		public class ClearanceNpcAnimation : MonoBehaviour {
			
			// Prefab文件路径
			private const string csRes = "ClearanceNpcAnimation";
			public AudioClip AudioMapDropClip;
			public AudioClip AudioBoxFallClip;
			
			#region Reward data related members.
			public GameObject m_RewardPrefab = null;
            public TRewardAnimationTime[] RewardAnimationTimes;
            #endregion
			
			#region Members from NPC animations
			private TGenericClearanceAnimationInfo m_ClearanceInfo;
			private UnityAction<GameObject, TGenericClearanceAnimationInfo> m_OnCompletion;
			#endregion
			#region Private members
            /// <summary>
            /// The entry of RewardAnimationTimes picked for the scene; null while no sequence runs,
            /// and then updates do nothing.
            /// </summary>
            private TRewardAnimationTime rewardAnimationTime;
            private TRewardAnimationState m_RewardState = TRewardAnimationState.rasNone;
			
			private GameObject m_RewardEffect;
			// NPC动画控制器
			private NpcAnimation m_NpcAnimation;
			#endregion
			
			#region Reward animation
            /// <summary>
            /// Acceleration runs before the update, so a jumped clock changes state in the same
            /// frame. With RewardDropTime 1.5 and elapsed 0.4, a release sets 1.5, the update adds
            /// the frame time and the reward starts falling.
            /// </summary>
            private void onUpdateEvent(TMouseState state)
			{
				if (m_NpcAnimation.SubtitleIndex >= m_NpcAnimation.SubtitleCount)
				{
					// Accelerate the reward animation when the text is just almost end.
					accelerateRewardAnimation(state);
				}

				updateRewardAnimation();
			}
			
			private void onCurrentTextPartSkip(float offset)
			{
				if (isRewardAccelerateAllowed)
				{
					rewardAnimationTime.ElapsedTime += offset;
				}
			}
			
			private void onCurrentIdlePartSkip(float offset)
			{
				if (this.isRewardAccelerateAllowed)
				{
					rewardAnimationTime.ElapsedTime += offset;
				}
			}
			
			private void onNextIdlePartSkip(float offset)
			{
				if (this.isRewardAccelerateAllowed)
				{
					rewardAnimationTime.ElapsedTime += offset;
				}
			}
			
			/// <summary>
			/// The clock is zeroed on the entry itself before the reference is dropped, since that
			/// object stays in RewardAnimationTimes.
			/// </summary>
			private void resetRewardAnimationInfos()
			{
				m_RewardState = TRewardAnimationState.rasNone;
				if (rewardAnimationTime != null)
				{
					rewardAnimationTime.ElapsedTime = 0f;
					rewardAnimationTime = null;
				}
			}
			
			private void accelerateRewardAnimation(TMouseState touchState)
			{
                if (touchState == TMouseState.tsUp && m_RewardState != TRewardAnimationState.rasNone && rewardAnimationTime != null)
                {
                    if (this.rewardAnimationTime.ElapsedTime < rewardAnimationTime.GetTime(m_RewardState))
                    {
                        rewardAnimationTime.ElapsedTime = rewardAnimationTime.GetTime(m_RewardState);
                    }
                }
			}
			
			/// <summary>
			/// At most one state change per call, and every threshold is compared with the one
			/// clock counted from the start. With drop 1, hide 3 and maps 4, the reward falls at 1
			/// s, is hidden at 3 s and the maps drop at 4 s.
			/// </summary>
			private void updateRewardAnimation()
			{
				if (m_RewardState != TRewardAnimationState.rasNone && rewardAnimationTime != null) 
				{
                    rewardAnimationTime.ElapsedTime += Time.deltaTime;
					switch (m_RewardState)
					{
					case TRewardAnimationState.rasStarting:
						if (rewardAnimationTime.ElapsedTime >= rewardAnimationTime.RewardDropTime)
						{
							m_RewardState = TRewardAnimationState.rasRewardFall;
							onRewardsDropEvent();

						}
						break;
					case TRewardAnimationState.rasRewardFall:
						if (rewardAnimationTime.ElapsedTime >= rewardAnimationTime.RewardHideTime)
						{
							m_RewardState = TRewardAnimationState.rasRewardHide;
							UnityImport.freeAndNil(ref m_RewardEffect);
							TextLog.writeLine(TLogType.ltAssert, "onRewardHide");
						}
						break;
					case TRewardAnimationState.rasRewardHide:
						// The state is reset before onMapsDropEvent, so the completion callback
						// fires once.
						if (rewardAnimationTime.ElapsedTime >= rewardAnimationTime.MapsDropTime)
						{
							resetRewardAnimationInfos();
							onMapsDropEvent();
						}
						break;
					}
				}
			}
			
			/// <summary>
			/// Skips stop counting once the reward is hidden, so they cannot pull the map drop
			/// forward.
			/// </summary>
			private bool isRewardAccelerateAllowed
			{
				get
				{
					return m_RewardState == TRewardAnimationState.rasStarting ||
						m_RewardState == TRewardAnimationState.rasRewardFall;
				}
			}

			private void init(TGenericClearanceAnimationInfo info, UnityAction<GameObject, TGenericClearanceAnimationInfo> action)
			{
				m_OnCompletion = action;
				m_ClearanceInfo = info;
				m_RewardState = TRewardAnimationState.rasNone;
				
				int sceneIndex = TSceneNames.getSceneIndexById(m_ClearanceInfo.sceneId);
				// Scenes without an index get no timing set, so state stays rasNone and no reward
				// step runs.
				this.rewardAnimationTime = sceneIndex < 0 ? null : RewardAnimationTimes[sceneIndex];
				
                if (this.rewardAnimationTime != null)
                {
                    this.rewardAnimationTime.ElapsedTime = 0f;
                    this.m_RewardState = TRewardAnimationState.rasStarting;
                }
				
				m_NpcAnimation = NpcAnimation.CreateNpc();
				m_NpcAnimation.OnLateUpdateEvent.AddListener(onUpdateEvent);
				m_NpcAnimation.OnIdlePartSkipEvent = onCurrentIdlePartSkip;
				m_NpcAnimation.OnTextPartSkipEvent = onCurrentTextPartSkip;
				m_NpcAnimation.OnNextIdlePartSkipEvent = onNextIdlePartSkip;
				m_NpcAnimation.transform.SetParent(transform);
				m_NpcAnimation.TextBack.SetActive(true);
				m_NpcAnimation.Init(info.message);
			}

			private void onRewardsDropEvent()
			{
                // With no prefab nothing is spawned and no sound plays, though the state has
                // already moved on.
                if (m_RewardPrefab == null)
                {
                    return;
                }

				m_NpcAnimation.playOneShot(AudioBoxFallClip);
				TextLog.writeLine(TLogType.ltAssert, "onRewardsDropEvent");
				
				// NPC offer.
				m_RewardEffect = (GameObject)Instantiate(m_RewardPrefab);
				
				RewardAnimations animation = m_RewardEffect.GetComponent<RewardAnimations>();
				// The reward content is passed on to the spawned effect.
				animation.init(m_ClearanceInfo.moneyReward, m_ClearanceInfo.avatarReward, m_ClearanceInfo.sx);
			}
			#endregion
			
			void onMapsDropEvent()
			{
				TextLog.writeLine(TLogType.ltAssert, "onMapsDropEvent");
				UnityImport.freeAndNil(ref m_RewardEffect);
				
                // The map drop sound plays only when a completion callback is set; the callback
                // receives this NPC object and its clearance info.
                if (m_OnCompletion != null)
                {
					m_NpcAnimation.playOneShot(AudioMapDropClip);
                    m_OnCompletion(gameObject, m_ClearanceInfo);
                }
			}
			
			public static GameObject CreateInstance(TGenericClearanceAnimationInfo clearanceInfo, UnityAction<GameObject, TGenericClearanceAnimationInfo> action)
			{
				// The object created from csRes is expected to carry this component, which is set
				// up here.
				GameObject go = NpcAnimation.CreateNpcAnimation(csRes);
				
				ClearanceNpcAnimation npc = go.GetComponent<ClearanceNpcAnimation>();
				
				npc.init(clearanceInfo, action);
				
				return go;
			}
		}
	}
}
