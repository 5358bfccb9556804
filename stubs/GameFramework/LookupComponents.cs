// Stand-in for UnityGameFramework's components that the game only looks up (config, data node, debugger, download, file system, fsm, localization, network, object pool, resource update, web request), written for this project.
namespace UnityGameFramework.Runtime
{
    public sealed class ConfigComponent : GameFrameworkComponent
    {
    }

    public sealed class DataNodeComponent : GameFrameworkComponent
    {
    }

    public sealed class DebuggerComponent : GameFrameworkComponent
    {
    }

    public sealed class DownloadComponent : GameFrameworkComponent
    {
    }

    public sealed class FileSystemComponent : GameFrameworkComponent
    {
    }

    public sealed class FsmComponent : GameFrameworkComponent
    {
    }

    public sealed class LocalizationComponent : GameFrameworkComponent
    {
    }

    public sealed class NetworkComponent : GameFrameworkComponent
    {
    }

    public sealed class ObjectPoolComponent : GameFrameworkComponent
    {
    }

    public sealed class ResourceUpdateComponent : GameFrameworkComponent
    {
    }

    public sealed class WebRequestComponent : GameFrameworkComponent
    {
    }
}
