/*
 * Drives the panel for one equipped item: it sends launch, upgrade, revive and status requests to
 * the PropController singleton, and updates the panel from the results the controller sends back.
 * Every result flows into OnReceivedStatus, which stores the status and refreshes the sprite,
 * buttons, animator states, progress text, experience bar and cooldown timer. It also creates or
 * destroys the launch and death effects whenever the status changes. Upgrade, revive and reward
 * results first show an effect for DelayAnimationSec seconds and then apply the new status.
 * updatePropInfo must run before the buttons are used, because every request reads
 * m_EquipedProp.id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using GameBase;
using GameBase.EngineImport;
using Generic.Store;

namespace Components.GameProp
{
    public class PropScene : MonoBehaviour
    {
        private const string csDetailState = "DetailState";

        private const string csInfoState = "InfoState";

        /// <summary>
        /// Number of seconds the detail panel stays open before Update closes it automatically.
        /// </summary>
        private int csDetailInfoTime = 10;

        /// <summary>
        /// Number of seconds that the upgrade, revive and reward effects stay on screen before the
        /// new status is applied.
        /// </summary>
        private float DelayAnimationSec = 3f;

        public GameObject LaunchEffect;

        public GameObject SucceedEffect;

        public GameObject FailedEffect;

        public GameObject UpgradeEffect;

        public GameObject DeadEffect;

        public GameObject ResurrectionEffect;

        public GameObject PropSceneRoot;

        public GameObject DetailInfoPanel;

        public GameObject EffectBack;

        public Text GuideText;

        public Animator StateAnimator;

        public Button BtnOperate;

        public Button BtnUpgrade;

        public Button BtnDetail;

        public Button BtnDetailBack;

        public Text TextProgress;

        public PropCoolDown CoolDownTime;

        public Sprite[] StatusSprites;

        public Image ImageStatus;

        public Slider SliderExpProgress;

        public Text TextProduce;

        public Text TextName;

        public Text TextLevel;

        public Text TextLife;

        public Text TextDesc;

        public Image MaxLevelSprite;

        private TEquipedProp m_EquipedProp;

        /// <summary>
        /// The last cost the controller reported; the upgrade and revive buttons read it to decide
        /// whether to show a confirmation dialog.
        /// </summary>
        private TPropRequirement m_Requirement;

        /// <summary>
        /// The last status applied; OnReceivedStatus compares against it to detect changes, and the
        /// operate button reads it.
        /// </summary>
        private TEquipedPropStatus m_StatusInfo;

        private bool m_IsDetailInfo;

        /// <summary>
        /// Seconds left before the detail panel closes; it only counts down while m_IsDetailInfo is
        /// true.
        /// </summary>
        private double m_RemainingTime;

        /// <summary>
        /// Live effect instances, kept so each one exists at most once and can be destroyed when
        /// the status leaves launched or dead.
        /// </summary>
        private GameObject m_LaunchEffect;

        private GameObject m_DieEffect;

        /// <summary>
        /// Invoked on every status refresh with the new status, so other code can follow this
        /// item's state.
        /// </summary>
        public UnityAction<TEquipedPropStatus> PropStatusUpdateAction;

        public enum TOperationState
        {
            psNone,
            psOn,
            psOff
        }

        private static readonly string PropScenePrefab;

        /// <summary>
        /// BtnDetail and BtnDetailBack share one toggle handler. Controls start disabled or hidden
        /// until the first status arrives through updatePropInfo or the controller.
        /// </summary>
        private void Awake()
        {
            BtnOperate.onClick.AddListener(OnBtnOperateClicked);
            BtnDetail.onClick.AddListener(OnBtnDetailClicked);
            BtnUpgrade.onClick.AddListener(OnBtnUpgradeClicked);
            BtnDetailBack.onClick.AddListener(OnBtnDetailClicked);
            PropController propController = PropController.CreateInstance();
            propController.PropLaunchEvents.AddListener(OnReceivedLaunch);
            propController.PropStatusEvents.AddListener(OnReceivedStatus);
            propController.PropUpgradeEvents.AddListener(OnReceivedUpgrade);
            propController.PropResurrectionEvents.AddListener(OnReceivedResurrection);
            propController.PropRequirementEvents.AddListener(OnReceivedRequirement);
            CoolDownTime.TimerEvents.AddListener(OnTimeFinish);
            BtnOperate.interactable = false;
            DetailInfoPanel.SetActive(value: false);
            TextProduce.gameObject.SetActive(value: false);
            CoolDownTime.gameObject.SetActive(value: false);
            SliderExpProgress.interactable = false;
            BtnUpgrade.interactable = false;
        }

        /// <summary>
        /// Closes the detail panel automatically. For example, with csDetailInfoTime at 10, about
        /// ten seconds of frame deltas push the counter below zero; it is clamped to 0, and the
        /// toggle runs, which also plays the click sound.
        /// </summary>
        private void Update()
        {
            if (m_IsDetailInfo)
            {
                m_RemainingTime -= Time.deltaTime;
                if (m_RemainingTime < 0.0)
                {
                    m_RemainingTime = 0.0;
                    OnBtnDetailClicked();
                }
            }
        }

        /// <summary>
        /// Uses the existing controller instance and skips cleanup when it is null;
        /// RemoveAllListeners clears every listener on these five events.
        /// </summary>
        private void OnDestroy()
        {
            PropController instance = PropController.Instance;
            if (instance != null)
            {
                instance.PropLaunchEvents.RemoveAllListeners();
                instance.PropStatusEvents.RemoveAllListeners();
                instance.PropUpgradeEvents.RemoveAllListeners();
                instance.PropRequirementEvents.RemoveAllListeners();
                instance.PropResurrectionEvents.RemoveAllListeners();
            }
        }

        static PropScene()
        {
            PropScenePrefab = "GameProps";
        }

        /// <summary>
        /// Loads the "GameProps" prefab from Resources and returns the PropScene on the new
        /// instance.
        /// </summary>
        public static PropScene createPropScene()
        {
            GameObject original = Resources.Load<GameObject>(PropScenePrefab);
            GameObject obj = (GameObject)UnityEngine.Object.Instantiate(original);
            return obj.GetComponent<PropScene>();
        }

        /// <summary>
        /// Takes the variable by ref so the caller's reference is nulled together with the
        /// destroyed object; it does nothing when the variable is already null.
        /// </summary>
        public static void closePropScene(ref PropScene sender)
        {
            if (sender != null)
            {
                UnityEngine.Object.Destroy(sender.gameObject);
                sender = null;
                Resources.UnloadUnusedAssets();
            }
        }

        public void SetIsVisible(bool visible)
        {
            PropSceneRoot.SetActive(visible);
        }

        /// <summary>
        /// Dialog completion handler; it sends the revive request only when the dialog reports
        /// true. The callback object is ignored.
        /// </summary>
        private void OnResurrectionEvent(bool isResurrect, object callback)
        {
            if (isResurrect)
            {
                PropController.Instance.requireResurrectionProp(m_EquipedProp.id);
            }
        }

        /// <summary>
        /// Only the ready and dead states act; in any other state a click plays the sound and does
        /// nothing else. If the requirement is money 0 and coin 5, the dialog is shown; if both are
        /// 0, the revive request is sent without a dialog.
        /// </summary>
        private void OnBtnOperateClicked()
        {
            PropAudioManager.CreateInstance().PlayClicked();
            if (m_StatusInfo.status == TEquipedStatus.esReady)
            {
                PropController.Instance.requireLaunchProp(m_EquipedProp.id);
            }
            else if (m_StatusInfo.status == TEquipedStatus.esDead)
            {
                bool flag = m_Requirement.money > 0 || m_Requirement.coin > 0;
                if (flag)
                {
                    string text = StoreMessages.formatPropResurrectionCost(m_Requirement.money, m_Requirement.coin);
                    ConfirmationBox.ShowMessage(text, OnResurrectionEvent);
                }
                else
                {
                    OnResurrectionEvent(isResurrect: true, null);
                }
            }
        }

        /// <summary>
        /// Shared by both detail buttons and by the timeout in Update. DetailState is set to 1 when
        /// the panel opens and 2 when it closes, and opening restarts the countdown.
        /// </summary>
        private void OnBtnDetailClicked()
        {
            PropAudioManager.CreateInstance().PlayClicked();
            m_IsDetailInfo = !m_IsDetailInfo;
            StateAnimator.SetInteger(csDetailState, (!m_IsDetailInfo) ? 2 : 1);
            if (m_IsDetailInfo)
            {
                m_RemainingTime = csDetailInfoTime;
            }
        }

        /// <summary>
        /// Dialog completion handler; it sends the upgrade request only when the dialog reports
        /// true.
        /// </summary>
        private void OnUpgradeEvent(bool isUpgrade, object callback)
        {
            if (isUpgrade)
            {
                PropController.Instance.requireUpgradeProp(m_EquipedProp.id);
            }
        }

        /// <summary>
        /// Follows the same cost rule as revive: a positive money or coin requirement shows a
        /// dialog, otherwise the request goes straight to the controller.
        /// </summary>
        private void OnBtnUpgradeClicked()
        {
            PropAudioManager.CreateInstance().PlayClicked();
            bool flag = m_Requirement.money > 0 || m_Requirement.coin > 0;
            if (flag)
            {
                string text = StoreMessages.formatPropUpgradeCost(m_Requirement.money, m_Requirement.coin);
                ConfirmationBox.ShowMessage(text, OnUpgradeEvent);
            }
            else
            {
                OnUpgradeEvent(isUpgrade: true, null);
            }
        }

        /// <summary>
        /// The timer is shown and restarted only in the ready, activity (leisure) and cd states. When it
        /// finishes, OnTimeFinish asks the controller for a fresh status.
        /// </summary>
        private void updateCoolDownTime(TEquipedPropStatus statusInfo)
        {
            bool showTimer = statusInfo.status == TEquipedStatus.esReady || statusInfo.status == TEquipedStatus.esActivity || statusInfo.status == TEquipedStatus.esCd;
            CoolDownTime.gameObject.SetActive(showTimer);
            if (showTimer)
            {
                CoolDownTime.CoolDown(statusInfo.remain);
            }
        }

        /// <summary>
        /// The bar shows exp as a fraction of upgradeExp, for example 30 of 120 gives 0.25. An
        /// upgradeExp of 0 means max level: the bar reads 0, the division is skipped and the
        /// max-level sprite is shown.
        /// </summary>
        private void updateUpgradeInfo(TEquipedPropStatus statusInfo)
        {
            float value = (statusInfo.upgradeExp > 0) ? ((float)statusInfo.exp / (float)statusInfo.upgradeExp) : 0f;
            SliderExpProgress.value = value;
            BtnUpgrade.interactable = statusInfo.upgrade;
            MaxLevelSprite.gameObject.SetActive(isMaxLevel(statusInfo));
        }

        private void updateDescInfo(TEquipedProp info)
        {
            TextName.text = info.name;
            TextLevel.text = StoreMessages.formatPropLevel(info.level);
            TextDesc.text = info.desc;
            TextLife.text = StoreMessages.formatPropLifeTime(info.life);
        }

        /// <summary>
        /// Public entry point. It stores the item whose id all later requests use, then applies its
        /// embedded status as if the controller had sent it.
        /// </summary>
        public void updatePropInfo(TEquipedProp info)
        {
            m_EquipedProp = info;
            updateDescInfo(info);
            OnReceivedStatus(info.statusInfo);
        }

        /// <summary>
        /// Parents the effect under EffectBack on this panel's layer. Scale and position are reset
        /// afterwards because SetParent keeps the world transform by default.
        /// </summary>
        private GameObject createEffect(GameObject effectPrefab)
        {
            GameObject effectObject = (GameObject)UnityEngine.Object.Instantiate(effectPrefab);
            Transform effectTransform = effectObject.GetComponent<Transform>();
            UnityImport.SetLayer(effectTransform, base.gameObject.layer);
            RectTransform effectParent = EffectBack.GetComponent<RectTransform>();
            effectTransform.SetParent(effectParent);
            effectTransform.localScale = Vector3.one;
            effectTransform.localPosition = Vector3.zero;
            return effectObject;
        }

        /// <summary>
        /// Also nulls the field, so the null checks in OnReceivedStatus will create the effect
        /// again later.
        /// </summary>
        private void destroyEffect(ref GameObject effectObj)
        {
            if (effectObj != null)
            {
                UnityEngine.Object.Destroy(effectObj);
                effectObj = null;
            }
        }

        /// <summary>
        /// The message is always shown. On success the new status is applied, and a change to
        /// launched creates the launch effect.
        /// </summary>
        private void OnReceivedLaunch(TPropOperateResult result)
        {
            MessageBox.ShowMessage(result.msg, null);
            if (result.succ)
            {
                PropAudioManager.CreateInstance().PlayLaunched();
                GAImportBase.PropLaunch(result.id);
                OnReceivedStatus(result.statusInfo);
            }
        }

        /// <summary>
        /// Removes the launch effect, shows the success or fail effect for DelayAnimationSec, then
        /// on success shows the payout (completeMoney 50 shows "+50"). After another 0.68 seconds
        /// it hands the callback to onCompletion, hides the text and applies the reward's status.
        /// </summary>
        private IEnumerator doOnReceivedReward(TEquipedPropRewards reward, DressPropsManager.TCallback callback, UnityAction<DressPropsManager.TCallback> onCompletion)
        {
            destroyEffect(ref m_LaunchEffect);
            GameObject effectObj = createEffect(reward.succ ? SucceedEffect : FailedEffect);
            yield return new WaitForSeconds(DelayAnimationSec);
            UnityEngine.Object.Destroy(effectObj);
            if (reward.succ)
            {
                TextProduce.text = "+" + reward.completeMoney;
                TextProduce.gameObject.SetActive(value: true);
            }
            yield return new WaitForSeconds(0.68f);
            onCompletion?.Invoke(callback);
            TextProduce.gameObject.SetActive(value: false);
            OnReceivedStatus(reward.statusInfo);
        }

        /// <summary>
        /// An upgradeExp of zero marks the max level.
        /// </summary>
        private bool isMaxLevel(TEquipedPropStatus statusInfo)
        {
            return statusInfo.upgradeExp == 0;
        }

        /// <summary>
        /// Public entry point for a reward. It reports the reward, shows its message and runs the
        /// timed animation as a coroutine on this component.
        /// </summary>
        public void playPropRewardAnimation(TEquipedPropRewards reward, DressPropsManager.TCallback callback, UnityAction<DressPropsManager.TCallback> onCompletion)
        {
            TextLog.writeLineWithParams(TLogType.ltAssert, "playPropRewardAnimation");
            GAImportBase.PropReward(reward.id, reward.succ);
            MessageBox.ShowMessage(reward.msg, null);
            StartCoroutine(doOnReceivedReward(reward, callback, onCompletion));
        }

        /// <summary>
        /// The change flag must be computed before m_StatusInfo is overwritten. StatusSprites is
        /// indexed by the status enum value, so it needs one sprite per status in enum order.
        /// InfoState becomes 2 for dead or launched and 1 otherwise. Effects and the expired sound
        /// react only to a change of status; repeats of the same status only refresh the displayed
        /// values.
        /// </summary>
        private void OnReceivedStatus(TEquipedPropStatus statusInfo)
        {
            bool statusChanged = !(m_StatusInfo.status == statusInfo.status);
            m_StatusInfo = statusInfo;
            ImageStatus.sprite = StatusSprites[(int)statusInfo.status];
            GameObject guideObject = GuideText.transform.parent.gameObject;
            guideObject.SetActive(statusInfo.status == TEquipedStatus.esReady);
            BtnOperate.interactable = (statusInfo.status == TEquipedStatus.esReady || statusInfo.status == TEquipedStatus.esDead);
            StateAnimator.SetInteger(csInfoState, (statusInfo.status != TEquipedStatus.esDead && statusInfo.status != TEquipedStatus.esLauched) ? 1 : 2);
            updateUpgradeInfo(statusInfo);
            TextProgress.text = StoreMessages.formatPropProgress(statusInfo.duiJu, statusInfo.duiJuLimit);
            updateCoolDownTime(statusInfo);
            PropStatusUpdateAction(statusInfo);
            if (!statusChanged)
            {
                return;
            }
            if (statusInfo.status == TEquipedStatus.esLauched)
            {
                if (m_LaunchEffect == null)
                {
                    m_LaunchEffect = createEffect(LaunchEffect);
                }
            }
            else
            {
                destroyEffect(ref m_LaunchEffect);
            }
            if (statusInfo.status == TEquipedStatus.esDead)
            {
                PropAudioManager.CreateInstance().PlayExpired();
                if (m_DieEffect == null)
                {
                    m_DieEffect = createEffect(DeadEffect);
                }
            }
            else
            {
                destroyEffect(ref m_DieEffect);
            }
        }

        /// <summary>
        /// The upgrade effect plays first, so the panel keeps showing the old level and experience
        /// until the delay ends.
        /// </summary>
        private IEnumerator doOnReceivedUpgrade(TEquipedPropStatus statusInfo)
        {
            GameObject effectObj = createEffect(UpgradeEffect);
            yield return new WaitForSeconds(DelayAnimationSec);
            UnityEngine.Object.Destroy(effectObj);
            OnReceivedStatus(statusInfo);
        }

        /// <summary>
        /// The message is always shown; the sound, the report and the animated status update happen
        /// only on success.
        /// </summary>
        private void OnReceivedUpgrade(TPropOperateResult result)
        {
            MessageBox.ShowMessage(result.msg, null);
            if (result.succ)
            {
                PropAudioManager.CreateInstance().PlayUpgrade();
                GAImportBase.PropUpgrade(result.id);
                StartCoroutine(doOnReceivedUpgrade(result.statusInfo));
            }
        }

        private void OnReceivedRequirement(TPropRequirement requirement)
        {
            m_Requirement = requirement;
        }

        /// <summary>
        /// Like the upgrade path, the revived status is applied only after the effect has played
        /// for DelayAnimationSec.
        /// </summary>
        private IEnumerator doOnReceivedResurrection(TEquipedPropStatus statusInfo)
        {
            GameObject resurrectionEffect = createEffect(ResurrectionEffect);
            yield return new WaitForSeconds(DelayAnimationSec);
            UnityEngine.Object.Destroy(resurrectionEffect);
            OnReceivedStatus(statusInfo);
        }

        private void OnReceivedResurrection(TPropOperateResult result)
        {
            MessageBox.ShowMessage(result.msg, null);
            if (result.succ)
            {
                PropAudioManager.CreateInstance().PlayRevival();
                GAImportBase.ProResurrection(result.id);
                StartCoroutine(doOnReceivedResurrection(result.statusInfo));
            }
        }

        /// <summary>
        /// Runs when the cooldown timer ends; the controller's reply comes back through
        /// OnReceivedStatus.
        /// </summary>
        private void OnTimeFinish()
        {
            PropController.Instance.requireQueryPropStatus(m_EquipedProp.id);
        }

        /// <summary>
        /// Requires a PropClothPhoto component on the same GameObject.
        /// </summary>
        public void SetCloth(TSex gender, TAvatarItem item)
        {
            GetComponent<PropClothPhoto>().SetCloth(gender, item);
        }
    }
}
