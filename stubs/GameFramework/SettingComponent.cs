// Stand-in for UnityGameFramework's setting component, written for this project: key/value settings kept in Engine.SaveFolder/settings.json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class SettingComponent : GameFrameworkComponent
    {
        private Dictionary<string, string> m_Settings = new Dictionary<string, string>();

        internal static string FilePath
        {
            get
            {
                return string.IsNullOrEmpty(Engine.SaveFolder) ? null : Path.Combine(Engine.SaveFolder, "settings.json");
            }
        }

        internal IReadOnlyDictionary<string, string> All
        {
            get
            {
                return m_Settings;
            }
        }

        internal override void Awake()
        {
            base.Awake();
            string path = FilePath;
            if (path != null && File.Exists(path))
            {
                m_Settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Writes nothing when Engine.SaveFolder is empty, so the settings then last only for the
        /// session, while Game Framework's setting component always persists them.
        /// </summary>
        public void Save()
        {
            string path = FilePath;
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Engine.SaveFolder);
            File.WriteAllText(path, JsonConvert.SerializeObject(m_Settings, Formatting.Indented));
        }

        public bool GetBool(string settingName, bool defaultValue)
        {
            string value;
            bool result;
            return m_Settings.TryGetValue(settingName, out value) && bool.TryParse(value, out result) ? result : defaultValue;
        }

        public void SetBool(string settingName, bool value)
        {
            m_Settings[settingName] = value ? "True" : "False";
        }

        public int GetInt(string settingName, int defaultValue)
        {
            string value;
            int result;
            return m_Settings.TryGetValue(settingName, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public void SetInt(string settingName, int value)
        {
            m_Settings[settingName] = value.ToString(CultureInfo.InvariantCulture);
        }

        public float GetFloat(string settingName, float defaultValue)
        {
            string value;
            float result;
            return m_Settings.TryGetValue(settingName, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public void SetFloat(string settingName, float value)
        {
            m_Settings[settingName] = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public string GetString(string settingName, string defaultValue)
        {
            string value;
            return m_Settings.TryGetValue(settingName, out value) ? value : defaultValue;
        }

        public void SetString(string settingName, string value)
        {
            m_Settings[settingName] = value;
        }
    }
}
