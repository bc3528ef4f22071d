/*
 * Spawns a chip under a parent transform, picks its shared material by level and gives it a random
 * rotation about the vertical axis.
 */
using UnityEngine;
using System;

public class SingleChip : MonoBehaviour
{
    public Material[] m_Mats;

    public Vector3 m_Offset;
    public Vector3 m_MaxRandomOffset;
    public float m_FreeFallHeight = 0.6f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Falls back to the first material when level is out of range, for example level 5 with three
    /// materials, and returns null when no materials are set.
    /// </summary>
    private Material getChipMat(int level)
    {
        if (m_Mats != null && m_Mats.Length > 0)
        {
            if (level >= 0 && level < m_Mats.Length)
            {
                return m_Mats[level];
            }

            return m_Mats[0];
        }

        return null;
    }

    public static GameObject instance(GameObject prefab, Transform parent, int level)
    {
        if (prefab != null && parent != null)
        {
            GameObject chip = Instantiate(prefab, parent.position,
                parent.rotation) as GameObject;
            SingleChip script = chip.GetComponent<SingleChip>();

            chip.renderer.sharedMaterial = script.getChipMat(level);

            Transform tran = chip.transform;
            tran.parent = parent;
            tran.localRotation = Quaternion.identity;
            tran.localScale = Vector3.one;

            // Replaces the identity rotation set just above with a random yaw between 0 and 360
            // degrees.
            tran.localRotation = Quaternion.Euler(
                Vector3.up * 360f * UnityEngine.Random.Range(0f, 1f));
            
            return chip;
        }

        return null;
    }
}
