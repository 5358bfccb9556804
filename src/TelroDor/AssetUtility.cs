/*
 * Turns a bare asset name into a full path under Assets/GameMain. Each kind has one fixed folder
 * and extension, so callers pass only the name; for example, GetUIFormAsset("Main") gives
 * Assets/GameMain/UI/UIForms/Main.prefab.
 */
using GameFramework;

namespace TelroDor
{
    /// <summary>
    /// Builds the full asset names that the resource, UI, scene and sound components load.
    /// </summary>
    public static class AssetUtility
    {
        public static string GetUIFormAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/UI/UIForms/{0}.prefab", assetName);
        }

        public static string GetUIAtlas(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/UI/UIAtlas/{0}.png", assetName);
        }

        /// <summary>
        /// Also used for prefabs that are not players: the weapon templates in ProcedurePreload and
        /// the monster prefabs in SwarmSpawnRuler.
        /// </summary>
        public static string GetPlayerAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Prefabs/{0}.prefab", assetName);
        }

        public static string GetSceneAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Scenes/{0}.unity", assetName);
        }

        public static string GetSceneObjectAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Prefabs/SceneObjects/{0}.prefab", assetName);
        }

        public static string GetSoundAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/Sounds/{0}.mp3", assetName);
        }

        /// <summary>
        /// ProcedurePreload passes a row type's name, so TBAudio resolves to
        /// Assets/GameMain/DataTables/TBAudio.txt.
        /// </summary>
        public static string GetDataTableAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/DataTables/{0}.txt", assetName);
        }
    }
}
