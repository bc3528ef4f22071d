// Stand-in of the Xffect effect package's XffectComponent: nothing is drawn; Active/SetScale are recorded in UnityRuntime.Log.
using UnityEngine;

public class XffectComponent : MonoBehaviour
{
    public float Scale = 1f;

    public void Active()
    {
        gameObject.SetActive(true);
        UnityRuntime.Log("Xffect " + gameObject.name + ": active");
    }

    public void DeActive()
    {
        gameObject.SetActive(false);
    }

    public void SetScale(Vector2 scale, string eflName)
    {
        // Only the named part would be stretched; nothing to draw here.
    }
}
