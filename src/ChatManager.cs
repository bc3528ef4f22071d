/*
 * Drives a chat input box and per-seat chat bubbles. Enter either opens the input or sends its
 * text; sent text is stored in a shared history that the up and down arrows cycle through, then
 * raised through ChatInputEndEvent, except the command "debug.fps", which is answered locally with
 * timing figures. Incoming messages are shown by ShowChat on the system bubble or on the sending
 * seat's bubble, each with its own display time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Diagnostics;
using System.Collections.Generic;

public class ChatManager : MonoBehaviour 
{
    [Serializable]
    public class TChatEvent : UnityEngine.Events.UnityEvent<string, string>
    { }

    private string m_ChatReceiver = string.Empty;
    public TChatEvent ChatInputEndEvent;

    public ChatBubble[] UserBubbles;
    public ChatBubble SystemBubble;
    public InputField ChatInput;
    public Animator ChatInputAnimator;
    public GameObject OpenChatBtnObj;

    public float SystemTime = 5.0f;
    public float NormalTime = 3.0f;

    public bool IsInput { get; private set; }

    private bool m_IsEnable = true;
    /// <summary>
    /// Changing the value shows or hides the open-chat button; while disabled, Update ignores Enter
    /// and the history keys.
    /// </summary>
    public bool EnableChat
    {
        get { return m_IsEnable; }
        set
        {
            if (m_IsEnable != value)
            {
                m_IsEnable = value;
                OpenChatBtnObj.SetActive(m_IsEnable);
            }
        }
    }

    void Update()
    {
        if(!m_IsEnable)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return))
        {
            if (IsInput)
            {
                EndInput();
            }
            else
            {
                OnBtnOpenChatClick();
            }
        }

        if(IsInput)
        {
            // A non-empty result means an arrow key picked a history entry; it replaces the text
            // and the caret moves to the end.
            var lastWord = ChatHistoryManager.UpdateHistoryInput(ChatInput.text);
            if(!string.IsNullOrEmpty(lastWord))
            {
                ChatInput.text = lastWord;
                ChatInput.MoveTextEnd(false);
            }
        }
    }

    private void EndInput()
    {
        var word = ChatInput.text;
        // Empty text is ignored, leaving the input open and history unchanged.
        if (string.IsNullOrEmpty(word))
        {
            return;
        }

        ChatHistoryManager.AddHistory(word);
        ChatInput.text = string.Empty;
        m_ChatReceiver = string.Empty;

        // Compared case-insensitively; the command is kept in history but never passed to the
        // event.
        if(word.ToLower().Equals("debug.fps"))
        {
            // FPS comes from the current frame only, so a delta of 0.02 s shows 50; SysTime is
            // seconds since the process started.
            var fps = 1.0f/Time.deltaTime;
            var start = DateTime.Now - Process.GetCurrentProcess().StartTime;
            
            UserBubbles[0].ShowChat(
                string.Format("FPS:{0:F0}\nSysTime:{1:F3}\nRealTime:{2:F3}\nUnScaleTime:{3:F3}", 
                              fps, (float)start.TotalSeconds, Time.realtimeSinceStartup, Time.unscaledTime),
                NormalTime);
        }
        else if(ChatInputEndEvent != null)
        {
            ChatInputEndEvent.Invoke(m_ChatReceiver, word);
        }
        // Refocuses the cleared field so typing can continue right after sending.
        StartInput();
    }

    private void StartInput()
    {
        ChatInput.text = string.Empty;
        ChatInput.ActivateInputField();
        ChatInput.Select();
        ChatHistoryManager.StartInput();
    }

    public void ShowChat(GameBase.TSeatType sender, GameBase.TChatInfo info)
    {
        ChatBubble chatBubble = null;
        float stayTime = 0;
        if (info.m_Type == GameBase.TChatType.ctSystem)
        {
            chatBubble = SystemBubble;
            stayTime = SystemTime;
        }
        else
        {
            // The seat enum's integer value indexes UserBubbles directly.
            chatBubble = UserBubbles[(int)sender];
            stayTime = NormalTime;
        }

        if (chatBubble != null)
        {
            chatBubble.ShowChat(info.m_Content, stayTime);
        }
        else
        {
            UnityEngine.Debug.LogError("Show Chat Error! Sender is Null: " + sender);
        }
    }

    #region UI Events

    public void OnInputValueChanged(string value)
    {
    }

    public void OnBtnOpenChatClick()
    {
        ChatInputAnimator.SetTrigger("Open");
        IsInput = true;
        OpenChatBtnObj.SetActive(false);
        StartInput();
    }

    public void OnBtnCloseChatClick()
    {
        ChatInputAnimator.SetTrigger("Close");
        IsInput = false;
        OpenChatBtnObj.SetActive(true);
    }

    public void OnBtnSendClick()
    {
        EndInput();
    }
    #endregion

    private void Start()
    {
        ChatHistoryManager.HistoryMaxSize = 30;
    }

    private class ChatHistoryManager
    {
        /// <summary>
        /// Static, so history and index are shared by all ChatManager instances.
        /// </summary>
        private static List<string> m_HistoryWords = new List<string>();
        private static int m_HistoryIndex = -1;

        public static int HistoryMaxSize { get; set; }

        public static void StartInput()
        {
            // Placing the index one past the newest entry makes the first Up step land on the
            // newest: with 3 entries, (3 + 3 - 1) % 3 = 2.
            m_HistoryIndex = m_HistoryWords.Count;
        }

        public static string UpdateHistoryInput(string currentText)
        {
            if(m_HistoryWords.Count == 0)
            {
                return string.Empty;
            }

            if(Input.GetKeyUp(KeyCode.UpArrow))
            {
                // Unsent text not yet in history is saved first so cycling can reach it again.
                if(!string.IsNullOrEmpty(currentText) && !m_HistoryWords.Contains(currentText))
                {
                    m_HistoryWords.Add(currentText);
                }

                m_HistoryIndex = (m_HistoryIndex + m_HistoryWords.Count - 1)%m_HistoryWords.Count;
                return m_HistoryWords[m_HistoryIndex];
            }
            else if(Input.GetKeyUp(KeyCode.DownArrow))
            {
                // Wraps from the newest entry back to the oldest.
                m_HistoryIndex = (m_HistoryIndex + 1) % m_HistoryWords.Count;
                return m_HistoryWords[m_HistoryIndex];
            }

            return string.Empty;
        }

        public static void AddHistory(string words)
        {
            if (string.IsNullOrEmpty(words))
            {
                return;
            }

            // A repeated entry is moved to the end instead of duplicated, then the oldest entries
            // are dropped until there is room under HistoryMaxSize, which Start sets to 30.
            int index = m_HistoryWords.IndexOf(words);
            if (index != -1)
            {
                m_HistoryWords.RemoveAt(index);
            }
            while (m_HistoryWords.Count >= HistoryMaxSize)
            {
                m_HistoryWords.RemoveAt(0);
            }

            m_HistoryWords.Add(words);
        }
    }
}
