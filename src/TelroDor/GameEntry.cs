/*
 * Static access point to the framework's built-in components. On Start it looks each one up
 * through the framework's own GameEntry and stores it in a static property. Other code can then
 * write GameEntry.DataTable or GameEntry.Event from anywhere without holding a reference. The
 * properties are shared by every instance and stay null until that Start has run.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    public class GameEntry :MonoBehaviour
    {
        /// <summary>
        /// Private setters mean only InitBuiltinComponents assigns any of these properties.
        /// </summary>
        public static BaseComponent Base { get; private set; }

        public static ConfigComponent Config { get; private set; }

        public static DataNodeComponent DataNode { get; private set; }

        public static DataTableComponent DataTable { get; private set; }

        public static DebuggerComponent Debugger { get; private set; }

        public static DownloadComponent Download { get; private set; }

        public static EntityComponent Entity { get; private set; }

        public static EventComponent Event { get; private set; }

        public static FileSystemComponent FileSystem { get; private set; }

        public static FsmComponent Fsm { get; private set; }

        public static LocalizationComponent Localization { get; private set; }

        public static NetworkComponent Network { get; private set; }

        public static ObjectPoolComponent ObjectPool { get; private set; }

        public static ProcedureComponent Procedure { get; private set; }

        public static ResourceComponent Resource { get; private set; }

        public static SceneComponent Scene { get; private set; }

        public static SettingComponent Setting { get; private set; }

        public static SoundComponent Sound { get; private set; }

        public static UIComponent UI { get; private set; }

        public static WebRequestComponent WebRequest { get; private set; }

        public static ResourceUpdateComponent ResourceUpdate { get; private set; }

        /// <summary>
        /// Calls are qualified with UnityGameFramework.Runtime because this class is also named
        /// GameEntry. Inside the TelroDor namespace the short name would bind to this class itself.
        /// </summary>
        private static void InitBuiltinComponents()
        {
            // Each call asks the framework for one component by type. The order of these lines
            // does not matter, since no lookup reads another property.
            Base = UnityGameFramework.Runtime.GameEntry.GetComponent<BaseComponent>();
            Config = UnityGameFramework.Runtime.GameEntry.GetComponent<ConfigComponent>();
            DataNode = UnityGameFramework.Runtime.GameEntry.GetComponent<DataNodeComponent>();
            DataTable = UnityGameFramework.Runtime.GameEntry.GetComponent<DataTableComponent>();
            Debugger = UnityGameFramework.Runtime.GameEntry.GetComponent<DebuggerComponent>();
            Download = UnityGameFramework.Runtime.GameEntry.GetComponent<DownloadComponent>();
            Entity = UnityGameFramework.Runtime.GameEntry.GetComponent<EntityComponent>();
            Event = UnityGameFramework.Runtime.GameEntry.GetComponent<EventComponent>();
            FileSystem = UnityGameFramework.Runtime.GameEntry.GetComponent<FileSystemComponent>();
            Fsm = UnityGameFramework.Runtime.GameEntry.GetComponent<FsmComponent>();
            Localization = UnityGameFramework.Runtime.GameEntry.GetComponent<LocalizationComponent>();
            ObjectPool = UnityGameFramework.Runtime.GameEntry.GetComponent<ObjectPoolComponent>();
            Procedure = UnityGameFramework.Runtime.GameEntry.GetComponent<ProcedureComponent>();
            Resource = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceComponent>();
            Scene = UnityGameFramework.Runtime.GameEntry.GetComponent<SceneComponent>();
            Setting = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>();
            Sound = UnityGameFramework.Runtime.GameEntry.GetComponent<SoundComponent>();
            UI = UnityGameFramework.Runtime.GameEntry.GetComponent<UIComponent>();
            WebRequest = UnityGameFramework.Runtime.GameEntry.GetComponent<WebRequestComponent>();
            ResourceUpdate = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceUpdateComponent>();
        }

        /// <summary>
        /// Because the lookup happens in Start rather than Awake, scripts that read these
        /// properties in their own Awake can still find them null.
        /// </summary>
        private void Start()
        {
            InitBuiltinComponents();
        }
    }
}
