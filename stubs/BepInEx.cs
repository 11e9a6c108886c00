// Stand-in for the mod loader (BepInEx): the plug-in attributes, BaseUnityPlugin and an in-memory
// ConfigFile, no file on disk.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Unlike BepInEx, whose attributes keep the GUID, name, version and dependency they are
        /// given, these drop their arguments.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new ConfigFile();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, ConfigEntryBase> entries = new Dictionary<string, ConfigEntryBase>();

        /// <summary>
        /// The description is dropped and nothing is saved, and setting Value raises no
        /// SettingChanged event, unlike BepInEx's ConfigFile and ConfigEntry.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // Binding the same setting twice hands back the entry that holds its value.
            if (!entries.TryGetValue(section + "." + key, out ConfigEntryBase entry))
            {
                entry = new ConfigEntry<T> { Value = defaultValue };
                entries.Add(section + "." + key, entry);
            }
            return (ConfigEntry<T>)entry;
        }
    }

    public abstract class ConfigEntryBase
    {
        public abstract object BoxedValue { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        public override object BoxedValue
        {
            get { return Value; }
            set { Value = (T)value; }
        }
    }
}
