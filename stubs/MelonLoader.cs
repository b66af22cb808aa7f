// Stand-in for MelonLoader: the mod base class, the logger and the assembly attributes the loader reads.
using System;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnLateInitializeMelon() { }
        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
        public virtual void OnFixedUpdate() { }
    }

    public static class MelonLogger
    {
        /// <summary>
        /// Writes the bare text to standard output. MelonLoader's own logger also adds a time stamp
        /// and the mod's name.
        /// </summary>
        public static void Msg(string text) => Console.WriteLine(text);
        public static void Msg(object value) => Msg(value?.ToString());
        public static void Error(string text) => Console.WriteLine("[ERROR] " + text);
        public static void Error(object value) => Error(value?.ToString());
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfo : Attribute
    {
        public Type SystemType;
        public string Name, Version, Author;
        public MelonInfo(Type type, string name, string version, string author)
        {
            SystemType = type; Name = name; Version = version; Author = author;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonGame : Attribute
    {
        public string Developer, Name;
        public MelonGame(string developer, string name) { Developer = developer; Name = name; }
    }
}
