/*
 * Shows the build-version text, loaded from a text resource, when a button is pressed, and hides
 * it again after ten seconds. Each press restarts that ten-second period.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BuildVersionInfo : MonoBehaviour
{
    private const float csVisibleTime = 10.0f;
    private const string csBuildVersionInfoName = "BuildVersionInfo";
    public Text TextInfo;
    private int m_Id;

    void Awake()
    {
        TextAsset buildVersionInfo = Resources.Load<TextAsset>(csBuildVersionInfoName);
        // If the resource is missing, the text is left empty.
        TextInfo.text = buildVersionInfo != null ? buildVersionInfo.text : string.Empty;
        TextInfo.gameObject.SetActive(false);
    }

    IEnumerator doHiding (int id)
    {
        yield return new WaitForSeconds(csVisibleTime);
        // Only the coroutine started by the latest click hides the text; earlier ones see an older
        // id and do nothing.
        if (id == m_Id)
        {
            TextInfo.gameObject.SetActive(false);
        }
        yield break;
    }

	public void OnButtonShowClicked()
	{
        TextInfo.gameObject.SetActive(true);
        // The counter wraps to 0 before it can overflow.
        if (m_Id < int.MaxValue - 1)
        {
            ++m_Id;
        }
        else
        {
            m_Id = 0;
        }
		StartCoroutine(doHiding(m_Id));
	}
}
