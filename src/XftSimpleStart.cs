/*
 * On each press of the primary mouse button, clones the assigned effect's object at the world
 * origin and calls Active on the clone.
 */
using UnityEngine;

public class XftSimpleStart : MonoBehaviour
{
    public XffectComponent YourEffect;
    void Update ()
    {
        if(Input.GetMouseButtonDown(0))
        {   // if mouse button is down, new instance
            var effect=Instantiate(YourEffect.gameObject,Vector3.zero,Quaternion.identity) as GameObject;
            var c=effect.GetComponent<XffectComponent>();
            c.Active();
        }
    }

    void OnGUI ()
    {
        GUI.Label(new Rect(150,0,350,25),"just click mouse button to instantiate a new Effect!");

    }
}
