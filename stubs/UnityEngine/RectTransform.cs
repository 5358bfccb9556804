// Stand-in for UnityEngine's RectTransform and RectTransformUtility (Unity engine), written for this project: anchoredPosition is the local position.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 _sizeDelta;

        internal RectTransform()
        {
        }

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            if (other is RectTransform r)
            {
                _sizeDelta = r._sizeDelta;
            }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        /// <summary>
        /// sizeDelta is only stored (and copied by CopyLocalFrom); no rect or layout reads it here,
        /// whereas in Unity it sets the rect's size relative to its anchors.
        /// </summary>
        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }
    }

    public static class RectTransformUtility
    {
        // Screen pixel -> world point seen by cam (no camera: screen pixels are world units) -> the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            float z = rect.position.z;
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(screenPoint, z);
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            // This stub always returns true; Unity returns false when the screen point's ray
            // misses the rectangle's plane.
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
    }
}
