/*
 * Transform helpers that destroy either the direct children or a whole subtree, and a GameObject
 * helper that sets one layer on an object and all of its descendants.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static void DestroyChildren(this Transform component)
    {
        foreach (Transform child in component)
        {
            Object.Destroy(child.gameObject);
        }
    }

    public static void DestroyAllChildren(this Transform component)
    {
        foreach (Transform child in component)
        {
            // Depth-first: descendants are queued for destruction before their parent.
            child.DestroyAllChildren();
            Object.Destroy(child.gameObject);
        }
    }

    public static void SetLayerRecursively(this GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }
}
