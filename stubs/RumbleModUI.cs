// Stand-in for the RumbleModUI library: a settings page printed as text, its values kept in a plain text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RumbleModUI
{
    public class UI
    {
        public static UI instance = new UI();
        public event Action UI_Initialized;
        readonly List<Mod> mods = new List<Mod>();

        /// <summary>The UI is ready: tells every mod that waits for it.</summary>
        public void Initialize() => UI_Initialized?.Invoke();

        public void AddMod(Mod mod)
        {
            mods.Add(mod);
            Console.WriteLine($"== {mod.ModName} {mod.ModVersion} ==\n{mod.Summary}");
            foreach (var setting in mod.Settings)
                Console.WriteLine($"{setting.Name} = {setting.Current}: {setting.Description}");
        }

        /// <summary>Changes a setting on the page; it takes effect when the page is saved.</summary>
        public void Set(string name, string value) =>
            (mods.SelectMany(m => m.Settings).FirstOrDefault(s => s.Name == name)
                ?? throw new ArgumentException("no setting " + name)).Set(value);

        public void Save() => mods.ForEach(m => m.Save());
    }

    public class Tags { public bool IsSummary; }

    public abstract class ValidationParameters
    {
        public abstract bool DoValidation(string Input);
    }

    public abstract class ModSetting
    {
        public string Name, Description;
        public abstract object Current { get; }
        public abstract void Set(string value);
        public abstract void Keep();
    }

    public class ModSetting<T> : ModSetting
    {
        public T Value, SavedValue;
        public override object Current => Value;
        public override void Set(string value) => Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        public override void Keep() => SavedValue = Value;
    }

    public class Mod
    {
        public string ModName, ModVersion, Summary;
        public readonly List<ModSetting> Settings = new List<ModSetting>();
        public event Action ModSaved;
        string folder = "";

        string FilePath => Path.Combine("UserData", folder, ModName + ".txt");

        public void SetFolder(string name) => folder = name;

        public void AddDescription(string name, string value, string description, Tags tags)
        {
            if (tags.IsSummary)
                Summary = description;
        }

        public ModSetting<bool> AddToList(string name, bool value, int linkGroup, string description, Tags tags) =>
            Add(name, value, description);

        public ModSetting<int> AddToList(string name, int value, string description, Tags tags) =>
            Add(name, value, description);

        ModSetting<T> Add<T>(string name, T value, string description)
        {
            var setting = new ModSetting<T> { Name = name, Description = description, Value = value, SavedValue = value };
            Settings.Add(setting);
            return setting;
        }

        /// <summary>Reads the saved values, one "name=value" a line; without a file the defaults stay.</summary>
        public void GetFromFile()
        {
            if (!File.Exists(FilePath))
                return;
            foreach (var pair in File.ReadAllLines(FilePath).Select(line => line.Split('=', 2)))
            {
                var setting = Settings.FirstOrDefault(s => s.Name == pair[0]);
                setting?.Set(pair[1]);
                setting?.Keep();
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Settings.Select(s => s.Name + "=" + s.Current));
            Settings.ForEach(s => s.Keep());
            ModSaved?.Invoke();
        }
    }
}
