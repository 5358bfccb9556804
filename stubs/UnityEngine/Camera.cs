// Stand-in for UnityEngine's Camera (Unity engine), written for this project: an orthographic camera over a fixed 1080x1920 screen, no rendering.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal const float ScreenWidth = 1080f;
        internal const float ScreenHeight = 1920f;

        // Half the visible height in world units (settable from an asset file).
        internal float orthographicSize = 9.6f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        foreach (Component c in go.components)
                        {
                            if (c is Camera cam && cam.enabled && !cam.destroyed)
                            {
                                return cam;
                            }
                        }
                    }
                }
                return null;
            }
        }

        float HalfWidth
        {
            get { return orthographicSize * ScreenWidth / ScreenHeight; }
        }

        // Viewport (0..1, 0..1, distance) -> world.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (position.x - 0.5f) * 2f * HalfWidth,
                c.y + (position.y - 0.5f) * 2f * orthographicSize,
                c.z + position.z);
        }

        // World -> screen pixels (origin bottom-left), z = distance from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (position.x - c.x) / (2f * HalfWidth) * ScreenWidth + ScreenWidth / 2f,
                (position.y - c.y) / (2f * orthographicSize) * ScreenHeight + ScreenHeight / 2f,
                position.z - c.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector2 screen, float worldZ)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (screen.x - ScreenWidth / 2f) / ScreenWidth * 2f * HalfWidth,
                c.y + (screen.y - ScreenHeight / 2f) / ScreenHeight * 2f * orthographicSize,
                worldZ);
        }
    }
}
