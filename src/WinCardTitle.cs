/*
 * Writes a title into the normal text or into both special texts. It sets the Animator's Index
 * parameter to 1 for normal, -1 for special and 0 on reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinCardTitle : MonoBehaviour
{
    public Text normalHuaYang;
    public Text specialHuaYang0;
    public Text specialHuaYang1;

    private Animator m_Animator;

    void Start()
    {
        // Assigned only here, so UpdateHuaYang and ResetAnimator need Start to have run.
        m_Animator = GetComponent<Animator>();
    }

    void Update()
    {

    }

    public void UpdateHuaYang(string value, bool isNormalHuaYang)
    {
        if (isNormalHuaYang)
        {
            normalHuaYang.text = value;
        }
        else
        {
            specialHuaYang0.text = value;
            specialHuaYang1.text = value;
        }
        m_Animator.SetInteger("Index", isNormalHuaYang ? 1 : -1);
    }

    public void ResetAnimator()
    {
        m_Animator.SetInteger("Index", 0);
    }
}
