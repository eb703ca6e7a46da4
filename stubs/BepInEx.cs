// Stand-in for BepInEx, the host that loads the plug-in: its attributes, BaseUnityPlugin and a read-only config file.
using System;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
        }
    }

    public class BepInProcess : Attribute
    {
        public BepInProcess(string processName)
        {
        }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            string guid = ((BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))).GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigFile
    {
        private readonly string[] m_lines;

        public ConfigFile(string path)
        {
            m_lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>
        /// This stub only reads the file and never writes it, and a missing file leaves every
        /// default; BepInEx's ConfigFile also saves each bound entry, with its default and
        /// description, to the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            string current = null;
            foreach (string raw in m_lines)
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("["))
                {
                    current = line.Trim('[', ']');
                }
                else if (!line.StartsWith("#") && equals > 0 && current == section && line.Substring(0, equals).Trim() == key)
                {
                    entry.Value = (T)Convert.ChangeType(line.Substring(equals + 1).Trim(), typeof(T), CultureInfo.InvariantCulture);
                }
            }
            return entry;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
    }
}
