// Stand-in for MelonLoader's host side and for the game's own events: loads the mod as MelonLoader does,
// then makes scenes load, fixed updates pass and players, structures and the settings page change on command.
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using HarmonyLib;
using Il2CppRUMBLE.Managers;
using Il2CppRUMBLE.MoveSystem;
using RumbleModUI;
using UnityEngine;

namespace MelonLoader
{
    public static class MelonHost
    {
        static readonly string[] buildScenes = { "Loader", "Gym", "Park", "Map0", "Map1" };
        public static MelonMod Mod;
        public static string Scene;

        /// <summary>Starts the game anew with the mod that the assembly names in its MelonInfo.</summary>
        public static void Load(Assembly assembly)
        {
            var info = assembly.GetCustomAttribute<MelonInfo>();
            Scene = null;
            PlayerManager.instance = new PlayerManager();
            UI.instance = new UI();
            Mod = (MelonMod)Activator.CreateInstance(info.SystemType);
            string id = info.Author + "." + info.Name;
            if (!Harmony.HasAnyPatches(id))
                new Harmony(id).PatchAll(assembly);
            Mod.OnLateInitializeMelon();
            UI.instance.Initialize();
        }

        public static void LoadScene(string name)
        {
            Scene = name;
            Mod.OnSceneWasLoaded(Array.IndexOf(buildScenes, name), name);
        }

        /// <summary>Carries out one typed command; a bad one prints an error and changes nothing more.</summary>
        public static void Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float Number(int i) => float.Parse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            Vector3 At() => new Vector3(Number(2), Number(3), Number(4));
            try
            {
                switch (words.Length > 0 ? words[0] : "")
                {
                    case "": break;
                    case "scene": LoadScene(words[1]); break;
                    case "player": PlayerManager.instance.Place(words[1], At()); break;
                    case "leave": PlayerManager.instance.Leave(words[1]); break;
                    case "health": PlayerManager.instance.Get(words[1]).Data.HealthPoints = int.Parse(words[2]); break;
                    case "spawn": Structure.FetchFromPool(words[1], At()); break;
                    case "tick":
                        for (int n = words.Length > 1 ? int.Parse(words[1]) : 1; n > 0; n--)
                            Mod.OnFixedUpdate();
                        break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(Number(1))); break;
                    case "set":
                        string[] pair = line.Trim().Substring(3).Split('=', 2);
                        UI.instance.Set(pair[0].Trim(), pair[1].Trim());
                        break;
                    case "save": UI.instance.Save(); break;
                    default: throw new ArgumentException("unknown command");
                }
            }
            catch (Exception e)
            {
                MelonLogger.Error($"{line.Trim()}: {e.Message}");
            }
        }
    }
}
