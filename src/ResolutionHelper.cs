/*
 * Watches the screen size by polling CheckRate times per second and raises ResolutionChanged when
 * the width or height differs from the last recorded value. Current points to the most recently
 * awakened instance. SetResolution and the FullScreen setter raise the event themselves rather
 * than waiting for the poll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ResolutionHelper : MonoBehaviour {
    public static ResolutionHelper Current
    {
        get;
        private set;
    }
    public UnityEvent ResolutionChanged;
    public float CheckRate = 1;
    private Resolution m_lastResolution;
    void Awake()
    {
        ResolutionHelper.Current = this;
    }
    /// <summary>
    /// Records the size at enable so only later changes count.
    /// </summary>
    void OnEnable()
    {
        m_lastResolution.width = Screen.width;
        m_lastResolution.height = Screen.height;
        this.StartCoroutine(CheckResolutionChange());
    }
    IEnumerator CheckResolutionChange()
    {
        while (true)
        {
            // The wait is 1 / CheckRate seconds, so 1 means every second and 4 means every 0.25 s.
            yield return new WaitForSeconds(1f / CheckRate);
            if (this.m_lastResolution.width != Screen.width || this.m_lastResolution.height != Screen.height)
            {
                this.ResolutionChange();
            }
        }
    }

    void ResolutionChange()
    {
        // Stores the new size before invoking so the poll does not report the same change again.
        m_lastResolution.width = Screen.width;
        m_lastResolution.height = Screen.height;
        this.ResolutionChanged.Invoke();
    }
    /// <summary>
    /// Waits one frame because Screen.SetResolution takes effect after the current frame, so
    /// Screen.width and Screen.height would still show the old size.
    /// </summary>
    private IEnumerator ResolutionChangeAfterFrame()
    {
        yield return null;
        this.ResolutionChange();
    }
    public void SetResolution(int width,int height)
    {
        Screen.SetResolution(width, height, Screen.fullScreen, Screen.currentResolution.refreshRate);
        this.StartCoroutine(ResolutionChangeAfterFrame());
    }
    public bool FullScreen
    {
        get
        {
            return Screen.fullScreen;
        }
        // Raises the event immediately after setting, not after a frame.
        set
        {
            Screen.fullScreen = value;
            this.ResolutionChange();
        }
    }
}
