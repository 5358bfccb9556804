// Stand-in for UnityGameFramework's entity component, written for this project: the game creates no entities, so there is never anything to hide.
namespace UnityGameFramework.Runtime
{
    public sealed class EntityComponent : GameFrameworkComponent
    {
        public void HideAllLoadedEntities()
        {
        }

        public void HideAllLoadingEntities()
        {
        }
    }
}
