/*
 * Every frame, in the editor as well as in play, stretches the effect's "line" part to the
 * distance between the effect and Target and turns the effect to face Target, so the chain spans
 * both objects.
 */
using UnityEngine;



[ExecuteInEditMode]
public class XftMagicChainDemo : MonoBehaviour
{
    public XffectComponent MagicChain;
    public Transform Target;

    void Update ()
    {
        // Dynamically Link Setting
        float dis = (Target.transform.position - MagicChain.transform.position).magnitude;
        Vector2 v=new Vector2(1,dis);
        MagicChain.SetScale(v, "line");
        Vector3 dir=Target.transform.position - MagicChain.transform.position;
        MagicChain.transform.rotation=Quaternion.LookRotation(dir,Vector3.up);

    }

    void OnGUI ()
    {
              GUI.Label(new Rect(150,0,350,25),"move around Sphere2 in the editor to see how it works!");     
        
    }
}
