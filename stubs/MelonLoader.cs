// Stand-in for MelonLoader, the mod loader that runs inside the game and is not served here: the
// members that the mod calls, and MelonHost, the loader's step that finds, creates and starts a
// mod. Preferences live in UserData/MelonPreferences.cfg under the working folder, in TOML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Tomlet;
using Tomlet.Models;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        public readonly Type SystemType;
        public readonly string Name, Version, Author;

        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type; Name = name; Version = version; Author = author;
        }
    }

    public abstract class MelonMod
    {
        public HarmonyLib.Harmony HarmonyInstance { get; internal set; }
        public MelonLogger.Instance LoggerInstance { get; internal set; }

        public virtual void OnInitializeMelon() { }
        public virtual void OnUpdate() { }
        public virtual void OnGUI() { }
    }

    public static class MelonHost
    {
        public static MelonMod Load(Assembly assembly)
        {
            var info = assembly.GetCustomAttribute<MelonInfoAttribute>();
            var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
            mod.HarmonyInstance = new HarmonyLib.Harmony(assembly.GetName().Name);
            mod.LoggerInstance = new MelonLogger.Instance(info.Name);
            mod.OnInitializeMelon();
            return mod;
        }
    }

    public static class MelonLogger
    {
        public class Instance
        {
            readonly string name;

            public Instance(string name) { this.name = name; }

            /// <summary>
            /// Writes only to standard output with no timestamp, whereas MelonLoader also stamps
            /// the time and writes its log file.
            /// </summary>
            public void Msg(string text) { Console.WriteLine("[" + name + "] " + text); }
            public void Warning(string text) { Console.WriteLine("[" + name + "] [WARNING] " + text); }
        }
    }

    public static class MelonPreferences
    {
        const string FilePath = "UserData/MelonPreferences.cfg";
        static TomlDocument document;
        internal static readonly List<Action> Writers = new List<Action>();

        public static MelonPreferences_Category CreateCategory(string identifier)
        {
            if (document == null)
                document = File.Exists(FilePath) ? TomlParser.ParseFile(FilePath) : TomlDocument.CreateEmpty();
            if (!document.ContainsKey(identifier)) document.PutValue(identifier, new TomlTable());
            var table = document.GetSubTable(identifier);
            table.ForceNoInline = true;
            return new MelonPreferences_Category(table);
        }

        // Writes every entry's value, then the file.
        public static void Save()
        {
            foreach (var write in Writers) write();
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, document.SerializedValue);
        }
    }

    public class MelonPreferences_Category
    {
        readonly TomlTable table;

        internal MelonPreferences_Category(TomlTable table) { this.table = table; }

        // The entry takes its saved value where the file has one.
        public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value)
        {
            var entry = new MelonPreferences_Entry<T>
            {
                Value = table.TryGetValue(identifier, out var saved) ? TomletMain.To<T>(saved) : default_value
            };
            MelonPreferences.Writers.Add(() => table.PutValue(identifier, TomletMain.ValueFrom(entry.Value)));
            return entry;
        }
    }

    public class MelonPreferences_Entry<T>
    {
        /// <summary>
        /// A plain property: setting it raises no change event, unlike MelonLoader's entries, which
        /// raise OnEntryValueChanged.
        /// </summary>
        public T Value { get; set; }
    }
}
