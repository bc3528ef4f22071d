/*
 * Turns and moves a direction marker to one of a few preset poses chosen by a 1-based number.
 */
using UnityEngine;
using System.Collections.Generic;

public class BumpDirection : MonoBehaviour
{
    public List<float> m_RotationZ =new List<float> ();
    public List<Vector3> m_Postion = new List<Vector3>();

    public Transform BumpDirectionObject;

    public BumpDirection()
    {
        List<float> rotateZ = new List<float>();
        rotateZ.Add(0);
        rotateZ.Add(-45);
        rotateZ.Add(-90);
        // Defaults of 0, -45 and -90 degrees; values serialized in the scene are loaded after the
        // constructor and take their place.
        m_RotationZ = rotateZ;
    }

    void Start()
    {

    }

    void Update()
    {
    }

    public void ResetOppDirection(int value)
    {
        // Value 2 gives -45 degrees and m_Postion[1]; value must be at least 1 and within both
        // lists.
        BumpDirectionObject.localRotation = Quaternion.Euler(0, 0, m_RotationZ[value - 1]);
        BumpDirectionObject.localPosition = m_Postion[value - 1];
    }
}
