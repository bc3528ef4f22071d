/*
 * Drives the on-screen chest from task messages and mouse input. Server updates pick an animator
 * state through TranslateState, set the progress label and show a hint bubble. Clicks read the
 * shared TChestData task and send open or claim requests through the listener. Two flags gate
 * clicks and hover hints: one set from outside, one held off during the new-task animation. Award
 * and expiry playback hold a block count on ch1 for their whole run.
 */
using UnityEngine;
using System.Collections;
using System;
using GameBase;

namespace Chest
{
    public class ChestScene : MonoBehaviour, IChestSceneDelegate
    {
        /// <summary>
        /// Set through SetSceneListener; the award and expiry paths call it directly.
        /// </summary>
        IChestSceneListener m_Listener;

        public Animator ChestAnimator;
        public BaoXiang BaoXiang;
        public UnityEngine.UI.Text TaskAwardNum;
        public UnityEngine.UI.Text TaskProgress;
        public GameObject TaskProgressParent;

        static ChestScene m_ChestScene;

        /// <summary>
        /// Internal click gate, false only while PlayNewTaskAnimator runs.
        /// </summary>
        bool m_MouseEnable = true;
        bool m_MouseActive = true;                              //外部设定是否可点击

        static readonly string ChestScenePrefab = "ChestScene";
        static readonly string ChestName = "baoxiang";

        //bubb
        public ResizeableTextBackground HintMessage;
        /// <summary>
        /// True while a bubble coroutine owns the bubble; new hints then only replace its text.
        /// </summary>
        bool m_isHintShowing;
        public Animator m_Bubb;

        /// <summary>
        /// Extra seconds the new-task state holds before its hint shows and clicks re-enable.
        /// </summary>
        public float NewTaskTimes = 1f;
        public int testIndex = 1;

        #region IChestSceneDelegate
        /// <summary>
        /// Blocks repeat claim requests after the send in ReceiveTaskAwardEvent until
        /// PlayReceiveAward finishes.
        /// </summary>
        private bool m_CanReceiveAward = true;

        void IChestSceneDelegate.didReceivedOpenTask(TOpenTask data)
        {
            ShowHintInfo(data.HintMessage);
            // Progress comes from the stored task, not from the open-task reply, which carries
            // only an Id and a hint.
            UpdateTaskProgress(TChestData.Instance.TaskInfo.Progress);
            Debug.Log("didReceivedOpenTask:" + TChestData.Instance.TaskInfo.Progress);
            StartCoroutine(TranslateState("Processing"));
        }

        void IChestSceneDelegate.didReceivedTaskProgress(TTaskProgress data)
        {
            // Writes the label without toggling TaskProgressParent, so an empty progress leaves
            // the parent as it was.
            TaskProgress.text = data.Progress;

            if (data.TaskState == TTaskState.tsFinishTask)
                StartCoroutine(TranslateState("Finish"));
        }

        #endregion

        void Awake()
        {
            m_ChestScene = this;
            m_MouseEnable = true;
            m_MouseActive = true;
            

            // Subscribed in Awake, so the BaoXiang reference must be assigned in the Inspector
            // before the object activates.
            BaoXiang.OnClickEvent.AddListener(DoOpenChest);
            BaoXiang.OnMouseEnterEven.AddListener(DoBaoXiangMouseEnter);
        }

        private IEnumerator PlayBubbAnimation(string info)
        {
            //开启气泡
            HintMessage.UpdateText(info);
            Debug.Log("PlayBubbAnimation:");
            m_Bubb.SetTrigger("Open");

            // The bubble stays open 3 s, then 0.333 s more for the close animation before the flag
            // clears, about 3.33 s in total.
            yield return new WaitForSeconds(3f);

            //关闭气泡
            m_Bubb.SetTrigger("Close");

            yield return new WaitForSeconds(0.333f);
            m_isHintShowing = false;
        }

        private void ShowBubb(string hintInfo)
        {
            //如果已经有气泡在显示
            if (m_isHintShowing)
            {
                // A hint that arrives mid-bubble replaces the text but does not restart the 3 s
                // timer.
                HintMessage.UpdateText(hintInfo);
                return;
            }

            m_isHintShowing = true;
            StartCoroutine(PlayBubbAnimation(hintInfo));
        }

        private void DoBaoXiangMouseEnter()
        {
            if (m_MouseEnable && m_MouseActive)
                ShowBubb(TChestData.Instance.TaskInfo.HintMessage);
        }

        public static ChestScene InstanceScene
        {
            get
            {
                return m_ChestScene;
            }
        }

        void OnDestroy()
        {
        }

        // Use this for initialization
        void Start()
        {
        }

        public void BtnTest()
        {
            TTaskInfo info = new TTaskInfo();
            info.Id = "7247283402";
            info.TaskState = TTaskState.tsFinishTask;
            info.HintMessage = "test";

            TTaskAward awardInfo = new TTaskAward();
            awardInfo.AwardType = TTaskAwardType.twtMoney;
            awardInfo.Num = 10000;
            awardInfo.HintMessage = "prize";

            switch (testIndex)
            {
                case 1:
                    info.TaskState = TTaskState.tsNewTask;
                    didReceivedTaskInfo(info);
                    break;
                case 2:
                    info.TaskState = TTaskState.tsProcessing;
                    didReceivedTaskInfo(info);
                    break;
                case 3:
                    info.TaskState = TTaskState.tsFinishTask;
                    didReceivedTaskInfo(info);
                    break;
                case 4:
                    didReceivedReceiveAward(awardInfo);
                    break;
            }
        }

        public void ResetMouseEnable(bool isEnable)
        {
            Debug.Log("ResetMouseEnable : " + isEnable);
            // Only the external gate changes; a running new-task animation still keeps clicks off
            // until it ends.
            m_MouseActive = isEnable;
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void DoOpenChest()
        {
            if (m_MouseEnable && m_MouseActive)
            {
                // Works on a copy of the stored struct. Other states, such as processing or
                // expired, ignore the click.
                TTaskInfo info = TChestData.Instance.TaskInfo;

                if (info.TaskState == TTaskState.tsNewTask)
                {
                    OpenTaskEvent(info.Id);
                }
                else if(info.TaskState == TTaskState.tsFinishTask)
                {
                    ReceiveTaskAwardEvent(info.Id);
                }
            }
        }

        public void ShowChestScene()
        {
            // Replays the stored task so that a re-shown chest returns to its state; with no task
            // Id nothing happens.
            if (TChestData.Instance.IsTaskValid)
            {
                didReceivedTaskInfo(TChestData.Instance.TaskInfo);
            }
        }

        public void SetSceneListener(IChestSceneListener listener)
        {
            m_Listener = listener;
        }

        private IEnumerator PlayNewTaskAnimator(string hintInfo)
        {
            Debug.Log("PlayNewTaskAnimator begin: " + m_MouseEnable);
            //新手任务
            m_MouseEnable = false;

            // Marks the bubble busy, so any hint shown during the animation only updates the text
            // instead of opening the bubble. The old flag is restored, unless the earlier bubble
            // closed meanwhile, before this task's hint opens.
            bool tmpIsHintShowing = m_isHintShowing;
            m_isHintShowing = true;

            yield return StartCoroutine(TranslateState("NewTask"));

            yield return new WaitForSeconds(NewTaskTimes);

            if (m_isHintShowing)
                m_isHintShowing = tmpIsHintShowing;
            ShowHintInfo(hintInfo);

            // A new task starts with no progress text, which also hides the progress group.
            UpdateTaskProgress(string.Empty);
            m_MouseEnable = true;
            Debug.Log("PlayNewTaskAnimator end: " + m_MouseEnable);
        }

        public void didReceivedTaskInfo(TTaskInfo data)
        {
            // Expired or Id-less data never reopens the chest; expiry is played by
            // didReceivedExpired instead.
            if (!data.IsValid || data.TaskState == TTaskState.tsExpired)
                return;

            ChestAnimator.gameObject.SetActive(true);

            Debug.Log("didReceivedTaskInfo");
            switch (data.TaskState)
            {
                case TTaskState.tsNewTask:
                {
                    StartCoroutine(PlayNewTaskAnimator(data.HintMessage));
                } break;
                case TTaskState.tsFinishTask:
                {
                    StartCoroutine(TranslateState("Finish"));
                    UpdateTaskProgress(data.Progress);
                    ShowHintInfo(data.HintMessage);
                } break;
                // Any state other than new or finished, including processing, uses the Processing
                // state and updates the bubble text without opening it.
                default:
                {
                    StartCoroutine(TranslateState("Processing"));
                    UpdateTaskProgress(data.Progress);
                    UpdateHintInfo(data.HintMessage);
                } break;
            }
        }

        private void UpdateTaskProgress(string progress)
        {
            Debug.Log("UpdateTaskProgress:" + progress);
            // Empty or null text hides the whole progress group, e.g. after a claim or an expiry.
            TaskProgressParent.SetActive(!string.IsNullOrEmpty(progress));
            TaskProgress.text = progress;
        }

        private IEnumerator TranslateState(string trigger)
        {
            //Reset
            ChestAnimator.SetTrigger("Reset");

            // Reset is fired and given a short wait before the target trigger, so each transition
            // starts from the reset state.
            yield return new WaitForSeconds(0.001f);

            ChestAnimator.SetBool("Reset", false);

            ChestAnimator.SetTrigger(trigger);
            Debug.Log("TranslateState:" + trigger);

            yield return null;
        }

        private void UpdateHintInfo(string hintInfo)
        {
            HintMessage.UpdateText(hintInfo);
        }

        private void ShowHintInfo(string hintInfo)
        {
            ShowBubb(hintInfo);
        }

        /// <summary>
        /// Serializable so the int event shows in the Inspector; it carries the coin amount to
        /// listeners.
        /// </summary>
        [Serializable]
        public class UpdatePlayerInfoEvent : UnityEngine.Events.UnityEvent<int>
        {
        }

        public UpdatePlayerInfoEvent OnUpdateMoneyEvent;

        private IEnumerator PlayReceiveAward(TTaskAward data)
        {
            //金币开启
            ChestAnimator.gameObject.SetActive(true);
            // Example: Num 10000 shows "+10000".
            TaskAwardNum.text = "+" + data.Num.ToString();

            ShowHintInfo(data.HintMessage);

            //如果是金币类型，则直接更新金币信息
            if(data.AwardType == TTaskAwardType.twtMoney)
            {
                // Coins are reported at the start of playback, before the animation, and only for
                // the money award type.
                if(null != OnUpdateMoneyEvent)
                   OnUpdateMoneyEvent.Invoke(data.Num);
            }
                

            yield return StartCoroutine(TranslateState("ReceiveAward"));
            // Waits 2.734 s for the award animation and clears the task. It then waits 2 s more
            // before claims reopen and the block is released, roughly 4.7 s after the trigger.
            yield return new WaitForSeconds(2.734f);

            TChestData.Instance.ResetTaskInfo();
            UpdateTaskProgress(string.Empty);
            yield return new WaitForSeconds(2f);
            m_CanReceiveAward = true;            
            m_Listener.ReleaseBlockCount(DispatchMessage.TChannel.ch1);            
        }

        public void didReceivedReceiveAward(TTaskAward data)
        {            
            // Retained before the coroutine starts and released at its end, so the count stays
            // raised for the whole playback.
            m_Listener.RetainBlockCount(DispatchMessage.TChannel.ch1);

            StartCoroutine(PlayReceiveAward(data));
        }

        //任务开始
        public void OpenTaskEvent(string taskId)
        {
            Debug.Log("OpenTaskEvent:" + taskId);
            if (null != m_Listener)
            {
                m_Listener.SendOpenTask(taskId);
            }
        }

        //任务奖励
        public void ReceiveTaskAwardEvent(string taskId)
        {
            
            // Sends at most one claim until PlayReceiveAward resets the flag; further clicks
            // meanwhile do nothing.
            if (null != m_Listener && m_CanReceiveAward)
            {
                m_Listener.SendReceiveAward(taskId);
                m_CanReceiveAward = false;
            }
        }

        //判断游戏是否是支持宝箱的游戏
        public void ChestSupport()
        {
            if (null != m_Listener)
            {
                m_Listener.SendChestSupport();
            }
        }

        private IEnumerator PlayTaskExpired(string hintMessage)
        {
            ShowHintInfo(hintMessage);

            // The expiry hint shows for 3.4 s before the chest is hidden and the task cleared.
            yield return new WaitForSeconds(3.4f);

            //隐藏宝箱
            UpdateTaskProgress(string.Empty);
            ChestAnimator.gameObject.SetActive(false);

            // Clearing the shared task makes later clicks and ShowChestScene do nothing until new
            // task info arrives.
            TChestData.Instance.ResetTaskInfo();

            m_Listener.ReleaseBlockCount(DispatchMessage.TChannel.ch1);
        }

        public void didReceivedExpired(TTaskExpired data)
        {
            // Paired with the release at the end of PlayTaskExpired.
            m_Listener.RetainBlockCount(DispatchMessage.TChannel.ch1);

            StartCoroutine(PlayTaskExpired(data.HintMessage));
        }
    }
}
