/*
 * Holds help and close button references for a guide panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideSprite : MonoBehaviour {
    public Button HelpButton;
    public Button CloseButton;
}
