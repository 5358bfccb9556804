// Stand-in for the Game Framework namespaces the game imports but takes no type from (GameFramework.UI, GameFramework.Entity, GameFramework.Localization), written for this project.
// A namespace exists only while it holds a type, so each holds one internal placeholder class to let the game's `using` directives compile.
namespace GameFramework.UI
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace GameFramework.Entity
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace GameFramework.Localization
{
    internal static class NamespacePlaceholder
    {
    }
}
