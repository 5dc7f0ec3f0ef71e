// Stand-in for UnityEngine.RectTransformUtility (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // Conversions between screen points and UI rectangles. A null camera means a screen-space overlay:
    // screen pixels are world units on the XY plane.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }

        // The point where the view ray through screenPoint meets the rectangle's plane, in the rectangle's
        // local space; false when the ray runs along the plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
                direction = Vector3.forward;
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                direction = cam.transform.forward;
            }
            var normal = rect.forward;
            float along = Vector3.Dot(direction, normal);
            if (Mathf.Abs(along) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / along;
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
