// Stand-in for the game's Il2Cpp types: players, their health and name tags, and pooled structures.
using MelonLoader;
using UnityEngine;

namespace Il2CppSystem.Collections.Generic
{
    /// <summary>
    /// This list derives from the managed System List&lt;T&gt;, so Find, Skip and AddRange work on
    /// it directly. The real Il2CppSystem list is a generated wrapper over an Il2Cpp object and
    /// does not derive from it.
    /// </summary>
    public class List<T> : System.Collections.Generic.List<T> { }
}

namespace Il2CppRUMBLE.Players
{
    public class PlayerData { public int HealthPoints = 20; }

    public class PlayerController : Component { }

    public class Player
    {
        public PlayerController Controller;
        public PlayerData Data = new PlayerData();
        public string Name;

        // The controller's object has ten children: child 1 stands where the player stands, child 9 holds the name tag.
        public Player(string name)
        {
            Name = name;
            var go = new GameObject(name);
            Controller = go.AddComponent(new PlayerController());
            for (int i = 0; i < 10; i++)
                go.transform.children.Add(new GameObject(name + " " + i).transform);
            go.transform.GetChild(9).gameObject.AddComponent(new Subsystems.PlayerNameTag { Owner = name });
        }

        public Vector3 Position
        {
            set { Controller.transform.position = value; Controller.transform.GetChild(1).position = value; }
        }
    }
}

namespace Il2CppRUMBLE.Players.Subsystems
{
    public class PlayerNameTag : Component
    {
        public string Owner;
        public void FadePlayerNameTag(bool show) => MelonLogger.Msg(Owner + "'s name tag " + (show ? "shown" : "hidden"));
    }
}

namespace Il2CppRUMBLE.Managers
{
    using Il2CppRUMBLE.Players;

    public class PlayerManager
    {
        public static PlayerManager instance;
        public Il2CppSystem.Collections.Generic.List<Player> AllPlayers = new Il2CppSystem.Collections.Generic.List<Player>();

        public Player Get(string name) =>
            AllPlayers.Find(p => p.Name == name) ?? throw new System.ArgumentException("no player " + name);

        /// <summary>Joins a new player, or moves one who is already there.</summary>
        public void Place(string name, Vector3 position)
        {
            var player = AllPlayers.Find(p => p.Name == name);
            if (player == null)
                AllPlayers.Add(player = new Player(name));
            player.Position = position;
        }

        public void Leave(string name) => AllPlayers.Remove(Get(name));
    }
}

namespace Il2CppRUMBLE.MoveSystem
{
    using System.Runtime.CompilerServices;

    public class Structure : Component
    {
        public Component processableComponent;

        public static void FetchFromPool(string kind, Vector3 position)
        {
            var go = new GameObject(kind);
            go.transform.position = position;
            var structure = go.AddComponent(new Structure());
            structure.processableComponent = go.AddComponent(new Component());
            structure.OnFetchFromPool();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnFetchFromPool() { }
    }
}
