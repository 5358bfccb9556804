// Stand-in for the Unity namespaces the game imports but takes no type from (UnityEngine.SceneManagement, U2D, Rendering, Serialization), written for this project.
// A namespace exists only while it holds a type, so each holds one internal placeholder class to let the game's `using` directives compile.
namespace UnityEngine.SceneManagement
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.U2D
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Rendering
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class NamespacePlaceholder
    {
    }
}
