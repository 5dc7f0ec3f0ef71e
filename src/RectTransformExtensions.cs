using UnityEngine;

/// <summary>
/// In the global namespace, so that every UI script can use it without a using line.
/// </summary>
public static class RectTransformExtensions
{
    /// <summary>
    /// The transform of a UI object, as the RectTransform it is.
    /// </summary>
    public static RectTransform AsRectTransform(this Transform transform)
    {
        return (RectTransform)transform;
    }
}
