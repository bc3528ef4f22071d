/*
 * A card sprite that picks its material and mesh from serialized arrays by card number and half
 * flag. For Point it reduces values above 10 by 10.
 */
using UnityEngine;

public class ScripCardSprite : CardSpriteBase
{
    [SerializeField]
    private Mesh[] ScripMesh;
    [SerializeField]
    private Material[] ScripMaterials;

    public ScripCardSprite()
        : base()
    {
    }

    protected override void ResetCardNo()
    {
        int index = m_CardNo;
        // Numbers 0 to 20 are handled, so ScripMaterials needs at least 21 entries; any other
        // number leaves the materials unchanged.
        if (index >= 0 && index < 21 && m_CardObj != null)
        {
            MeshRenderer mr = m_CardObj.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                Material[] materias = null;
                if (mr.sharedMaterials.Length == 2)
                {
                    // A two-slot renderer gets the card's material first and ScripMaterials[0]
                    // second.
                    materias = new Material[] { ScripMaterials[m_CardNo], ScripMaterials[0] };
                }
                else
                {
                    materias = new Material[] { ScripMaterials[m_CardNo] };
                }
                mr.sharedMaterials = materias;
            }
        }
    }

    public override void ResetMeshFilter(bool isHalf)
    {
        if (!m_CardObj)
        {
            return;
        }

        MeshFilter mf = m_CardObj.GetComponent<MeshFilter>();
        if (mf == null)
        {
            return;
        }

        // Index 1 is the half mesh and 0 the full one; the base call runs after the swap.
        mf.mesh = ScripMesh[isHalf ? 1 : 0];

        base.ResetMeshFilter(isHalf);
    }

    public override int Point
    {
        get
        {
            if (Value > 10)
            {
                // Value 11 gives 1, and value 10 stays 10.
                return Value - 10;
            }
            return Value;
        }
    }

}
