// Stand-in for the RumbleModdingAPI library: answers from the stand-in game's state.
using System.Linq;
using Il2CppRUMBLE.Managers;
using Il2CppRUMBLE.Players;
using MelonLoader;

namespace RumbleModdingAPI
{
    public static class Calls
    {
        public static bool IsInitialized() => MelonHost.Mod != null;
        public static bool IsMapInitialized() => MelonHost.Scene != null;

        public static class Players
        {
            public static Player GetLocalPlayer() => PlayerManager.instance?.AllPlayers.FirstOrDefault();

            public static Il2CppSystem.Collections.Generic.List<Player> GetEnemyPlayers()
            {
                var enemies = new Il2CppSystem.Collections.Generic.List<Player>();
                enemies.AddRange(PlayerManager.instance?.AllPlayers.Skip(1) ?? Enumerable.Empty<Player>());
                return enemies;
            }
        }

        public static class Managers
        {
            public static PlayerManager GetPlayerManager() => PlayerManager.instance;
        }
    }
}
