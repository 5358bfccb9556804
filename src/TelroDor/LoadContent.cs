/*
 * Carries an async icon load's target Image, cache name and scale.
 */
namespace TelroDor
{
    public class LoadContent
    {
        public UnityEngine.UI.Image Node;
        public string Name;

        public UnityEngine.Vector3 Double = new UnityEngine.Vector3(1f, 1f, 1f);
    }
}
