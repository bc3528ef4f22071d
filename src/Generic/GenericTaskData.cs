using UnityEngine;
using UnityEngine.Events;

using GameBase;
using GameBase.EngineImport;

using Components.NPC;

namespace Generic {
	namespace NPC {
		// Money reward utility class.
		public struct TMoneyReward
		{
			public bool isGold;
			public TMoneyType moneyType;
			public long money;

			public void reset()
			{
				moneyType = TMoneyType.mtNone;
				money = 0;
				isGold = false;
			}
		}
		
		public struct TGenericTaskData
		{
			public string missionId;
			public string missionName;
			public string beginningDescription;
			public TMissionState state;
			public long progress;
			public long total;
			public string progressDesc;
			public string completionDescription;
			public string nextSceneId;
			public TMoneyReward moneyReward;
			public TAvatarItem avatarReward;
			public int expReward;
			public bool isClearance;
			
			public void clear()
			{
				missionId = string.Empty;
				missionName = string.Empty;
				progressDesc = string.Empty;
				beginningDescription = string.Empty;
				state = TMissionState.msNone;
				progress = 0;
				total = 0;
				completionDescription = string.Empty;
				nextSceneId = string.Empty;
                isClearance = false;
			}
		}
		
		public struct TGenericClearanceAnimationInfo
		{
			public TSex sx;
			// 展示文本信息
			public string message;
			// 当前场景.
			public string sceneId;
			// 需要转换到的场景.
			public string targetSceneId;
			// 金钱奖励
			public TMoneyReward moneyReward;
			// 服饰奖励
			public TAvatarItem avatarReward;
			public long expReward;
			
			public void reset()
			{
				sx = TSex.sxFemale;
				message = string.Empty;
				sceneId = string.Empty;
				targetSceneId = string.Empty;
				expReward = 0;

				this.avatarReward.clear();
				this.moneyReward.reset();
			}
			
			public void assignFromTaskData(TGenericTaskData taskData)
			{
				message = taskData.completionDescription;
				targetSceneId = taskData.nextSceneId;
				expReward = taskData.expReward;
				this.avatarReward = taskData.avatarReward;
				this.moneyReward = taskData.moneyReward;
			}
		}
		
		// 主城平板NPC动画
		public class HjPadNpcAnimation : MonoBehaviour {
			
			// Prefab文件路径
			private const string csRes = "HjPadNpcAnimation";
			public AudioClip AudioBoxFallClip;
			
			#region Reward data related members.
			public GameObject m_RewardPrefab = null;
            public TRewardAnimationTime BindingReturnGoldTime;
			#endregion
			
			//绑定领取余额信息
			private TBindingReturnGoldInfo m_BindingInfo;
			
			#region Private members
			private TRewardAnimationState m_RewardState = TRewardAnimationState.rasNone;
			
			private GameObject m_RewardEffect;
			
			// 回调接口
            private UnityAction<GameObject, TBindingReturnGoldInfo> m_OnCompletion;
			// NPC动画控制器
			private NpcAnimation m_NpcAnimation;
			#endregion
			
			#region Reward animation
            private void onUpdateEvent(TMouseState state)
			{
				if (m_NpcAnimation.SubtitleIndex >= m_NpcAnimation.SubtitleCount)
				{
					// Accelerate the reward animation when the text is just almost end.
					accelerateRewardAnimation(state);
				}

				updateRewardAnimation();
			}
			
			void onCurrentTextPartSkip(float offset)
			{
				if (isRewardAccelerateAllowed)
				{
					this.BindingReturnGoldTime.ElapsedTime += offset;
				}
			}
			
			void onCurrentIdlePartSkip(float offset)
			{
				if (this.isRewardAccelerateAllowed)
				{
					this.BindingReturnGoldTime.ElapsedTime += offset;
				}
			}
			
			void onNextIdlePartSkip(float offset)
			{
				if (this.isRewardAccelerateAllowed)
				{
					this.BindingReturnGoldTime.ElapsedTime += offset;
				}
			}
			
			void resetRewardAnimationInfos()
			{
				m_RewardState = TRewardAnimationState.rasNone;
				this.BindingReturnGoldTime.ElapsedTime = 0f;
				this.BindingReturnGoldTime = null;
			}
			
			void accelerateRewardAnimation(TMouseState touchState)
			{
                if (touchState == TMouseState.tsUp && m_RewardState != TRewardAnimationState.rasNone)
                {
                    if (this.BindingReturnGoldTime.ElapsedTime < this.BindingReturnGoldTime.GetTime(m_RewardState))
                    {
                        this.BindingReturnGoldTime.ElapsedTime = this.BindingReturnGoldTime.GetTime(m_RewardState);
                    }
                }
			}
			
			void updateRewardAnimation()
			{
				if (m_RewardState != TRewardAnimationState.rasNone) 
				{
					this.BindingReturnGoldTime.ElapsedTime += Time.deltaTime;
					switch (m_RewardState)
					{
					case TRewardAnimationState.rasStarting:
						if (this.BindingReturnGoldTime.ElapsedTime >= this.BindingReturnGoldTime.RewardDropTime)
						{
							m_RewardState = TRewardAnimationState.rasRewardFall;
							onRewardsDropEvent();

						}
						break;
					case TRewardAnimationState.rasRewardFall:
						if (this.BindingReturnGoldTime.ElapsedTime >= this.BindingReturnGoldTime.RewardHideTime)
						{
							m_RewardState = TRewardAnimationState.rasRewardHide;
							UnityImport.freeAndNil(ref m_RewardEffect);
							TextLog.writeLine(TLogType.ltAssert, "onRewardHide");
						}
						break;
					case TRewardAnimationState.rasRewardHide:
						if (this.BindingReturnGoldTime.ElapsedTime >= this.BindingReturnGoldTime.MapsDropTime)
						{
							resetRewardAnimationInfos();
							onCompletion();
						}
						break;
					}
				}
			}
			
			private bool isRewardAccelerateAllowed
			{
				get
				{
					return m_RewardState == TRewardAnimationState.rasStarting ||
						m_RewardState == TRewardAnimationState.rasRewardFall;
				}
			}

            private void init(TBindingReturnGoldInfo bindingInfo, UnityAction<GameObject, TBindingReturnGoldInfo> action)
			{
				this.m_OnCompletion = action;
				
                this.m_BindingInfo = bindingInfo;
				
                this.BindingReturnGoldTime.ElapsedTime = 0f;
				
				this.m_RewardState = TRewardAnimationState.rasStarting;
				
				this.m_NpcAnimation = NpcAnimation.CreateNpc();
				this.m_NpcAnimation.OnLateUpdateEvent.AddListener(onUpdateEvent);
				this.m_NpcAnimation.OnIdlePartSkipEvent = onCurrentIdlePartSkip;
				this.m_NpcAnimation.OnTextPartSkipEvent = onCurrentTextPartSkip;
				this.m_NpcAnimation.OnNextIdlePartSkipEvent = onNextIdlePartSkip;
				m_NpcAnimation.transform.SetParent(transform);
				m_NpcAnimation.TextBack.SetActive(true);
				m_NpcAnimation.Init(bindingInfo.message);

			}
			
			private void onRewardsDropEvent()
			{
				m_NpcAnimation.playOneShot(AudioBoxFallClip);
				TextLog.writeLine(TLogType.ltAssert, "onRewardsDropEvent");
				// NPC offer.
				m_RewardEffect = (GameObject)Instantiate(m_RewardPrefab);
				RewardAnimations animation = m_RewardEffect.GetComponent<RewardAnimations>();
				TMoneyReward money = new TMoneyReward();
				money.reset();
                money.money = this.m_BindingInfo.currentReturnGold;
				money.isGold = true;
				animation.init(money);
			}
			
			void onCompletion()
			{
				TextLog.writeLine(TLogType.ltAssert,"onCompletion");
				UnityImport.freeAndNil(ref m_RewardEffect);
				
                if (m_OnCompletion != null)
                {
                    m_OnCompletion(gameObject,this.m_BindingInfo);
                }
			}
			#endregion
			
			public static GameObject CreateInstance(TBindingReturnGoldInfo bindingInfo, UnityAction<GameObject, TBindingReturnGoldInfo> action)
			{
				GameObject go = NpcAnimation.CreateNpcAnimation(csRes);
				
				HjPadNpcAnimation npc = go.GetComponent<HjPadNpcAnimation>();
				
                npc.init(bindingInfo, action);
				
				return go;
			}
		}
	}
}
