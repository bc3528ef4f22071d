/*
 * Awake caches the sibling Button, then each pointer entry asks AudioSourceMgr for a sound only
 * while that Button is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonEvent : MonoBehaviour,IPointerEnterHandler {
    private Button m_Button;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (m_Button != null && m_Button.interactable)
        {
            AudioSourceMgr.instance().playPointerEnter();
        }
    }

    void Awake()
    {
        // Stays null if this object has no Button, so pointer entries then stay silent.
        m_Button = GetComponent<Button>();
    }
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
