// Stand-in for UnityGameFramework's UnityExtension helpers (global namespace), written for this project.
using UnityEngine;

public static class UnityExtension
{
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }

    public static void SetLocalScaleX(this Transform transform, float newValue)
    {
        Vector3 scale = transform.localScale;
        scale.x = newValue;
        transform.localScale = scale;
    }

    public static void SetLocalScaleY(this Transform transform, float newValue)
    {
        Vector3 scale = transform.localScale;
        scale.y = newValue;
        transform.localScale = scale;
    }
}
