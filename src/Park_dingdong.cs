/*
 * Adds settings to the mod UI and acts on each fixed update according to the loaded scene. In the
 * Park it plays a bell or end sound when the player count rises or falls. In Map0 and Map1 it
 * fades the first enemy's name tag in for two seconds after their health changes. With debug
 * enabled, a Harmony postfix on structure fetch records structures spawned beside the local
 * player, and when the opponent reaches one, the players' gap at spawn is appended to
 * spawn_dist.txt. Each non-Loader scene load averages that file, and static fields carry the scene
 * name and tracking dictionaries between the patch and the update loop.
 */
using MelonLoader;
using RumbleModUI;
using UnityEngine;
using RumbleModdingAPI;
using Il2CppRUMBLE.Players.Subsystems;
using System.Collections.Generic;
using RumbleSoundsOnSceneChange;
using System.IO;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using HarmonyLib;

namespace Park_dingdong
{
    /// <summary>
    /// Setting validator that accepts input only when its length equals the length given to the
    /// constructor; for length 4, "abcd" passes while "abc" and "abcde" fail.
    /// </summary>
    public class Validation : ValidationParameters
    {
        int Length;
        public Validation(int length)
        {
            Length = length;
        }

        public override bool DoValidation(string Input)
        {
            if (Input.Length == Length)
                return true;
            else
                return false;
        }
    }


    public class QualityOfLifeMod : MelonMod
    {
        Mod Mod = new Mod();
        public int health = 0;
        public int prevhealth = 0;
        public GameObject Name;

        public static int playercount = 1;
        public static int prevplayercount = 1;
        public static List<float> distance = new List<float>();

        public Stopwatch stopwatch = new Stopwatch();
        public Stopwatch timer = new Stopwatch();
        public static bool running = false;

        // DICTIONARY FOR COLLECTING SPAWNING DATA
        public static Dictionary<GameObject, float> structures_lookup = new Dictionary<GameObject, float>();
        /// <summary>
        /// Both dictionaries are keyed by the structure's GameObject: structures_lookup holds the
        /// distance between the two players when the structure spawned, and time_lookup holds that
        /// entry's age, counted in steps of 0.1 per debug pass. Both are replaced with empty
        /// dictionaries on every scene load.
        /// </summary>
        public static Dictionary<GameObject, float> time_lookup = new Dictionary<GameObject, float>();

        public static string scenename;


        ModSetting<bool> Sound;
        ModSetting<bool> Name_tag;
        ModSetting<int> NameTag_Mode;
        ModSetting<bool> Debug_test;

        public static Il2CppSystem.Collections.Generic.List<Il2CppRUMBLE.Players.Player> Players = new Il2CppSystem.Collections.Generic.List<Il2CppRUMBLE.Players.Player>();

        public GameObject Enemy_Name;


        /// <summary>
        /// Average of spawn_dist.txt, recomputed on each non-Loader scene load; it is 0 when the
        /// file is missing or empty or has a line that cannot be parsed.
        /// </summary>
        public static float range_dist;
        public static Vector3 local_player_pos;
        public static Vector3 opponent_player_pos;
        public static float all;

        public override void OnLateInitializeMelon()
        {
            // Settings are built only once the mod UI reports that it is ready, not here.
            UI.instance.UI_Initialized += OnUIInit;
        }


        [HarmonyPatch(typeof(Il2CppRUMBLE.MoveSystem.Structure), "OnFetchFromPool")]
        public static class StructureRespawn
        {
            /// <summary>
            /// Runs after each Structure.OnFetchFromPool, but only in Map0 or Map1 while an enemy
            /// exists. A pooled object that is fetched again reuses its key, so its earlier entry
            /// is overwritten and its age restarts at 0.
            /// </summary>
            static void Postfix(ref Il2CppRUMBLE.MoveSystem.Structure __instance)
            {
                string name = __instance.processableComponent.gameObject.name;
                GameObject go = __instance.processableComponent.gameObject;

                if (scenename == "Map1" || scenename == "Map0")
                {
                    if (Calls.Players.GetEnemyPlayers().Count != 0)
                    {
                        if (name == "Pillar" || name == "Disc" || name == "Wall" || name == "RockCube" || name == "Ball")
                        {


                            // Distance between Structure and player
                            local_player_pos = Calls.Players.GetLocalPlayer().Controller.gameObject.transform.GetChild(1).position;
                            // Like the local position above, this is taken from child index 1 of
                            // the controller; only the first enemy is considered.
                            opponent_player_pos = Calls.Players.GetEnemyPlayers()[0].Controller.gameObject.transform.GetChild(1).position;
                            

                            
                            if (go != null && go.transform != null) 
                            {
                                float dist_player = Vector3.Distance(local_player_pos, go.transform.position);
                                float dist_opponent = Vector3.Distance(opponent_player_pos, go.transform.position);

                                // Only structures spawned within 3 units of the local player and
                                // more than 3 units from the opponent are tracked; distances of
                                // 1.5 and 8 qualify, while 1.5 and 2.5 do not. The stored value is
                                // the gap between the two players, not the distance to the
                                // structure.
                                if (dist_player < 3.0f && dist_opponent > 3.0f)
                                {

                                    structures_lookup[go] = Vector3.Distance(local_player_pos, opponent_player_pos);
                                    time_lookup[go] = 0;

                                }
                            }
                            else
                            {
                                MelonLogger.Msg("Smh went wrong please talk to the developer, 2");
                            }
                        }
                    }
                }
            }
        }
        public static List<float> ReadFile(string filePath)
        {
            List<float> numbers = new List<float>();

            try
            {
                // Blank lines are skipped and commas become dots, so "3,5" parses as 3.5. A line
                // that still fails throws, and the catch discards the whole list, so one bad line
                // gives an empty result.
                numbers = File.ReadAllLines(filePath)
                              .Where(line => !string.IsNullOrWhiteSpace(line))
                              .Select(line => float.TryParse(line.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out float number) 
                              ? number 
                              : throw new FormatException($"Unable to parse '{line}' as a Float."))
                              .ToList();
            }
            catch (Exception ex)
            {
                MelonLogger.Error(ex);
                MelonLogger.Msg("Please talk to the Developer. Something went wrong!");
                numbers = new List<float>();
            }

            return numbers;
        }
        public static float ReadAverage(string filePath)
        {
            List<float> mylist = ReadFile(filePath);
            // Lines of 2, 4 and 9 sum to 15, giving an average of 5. The result is also left in
            // the static field all; an empty list returns 0 and leaves all unchanged.
            if (mylist.Count != 0)
            {
                all = 0;
                foreach (var item in mylist)
                {
                    all += item;
                }
                all = all / mylist.Count;
                return all;
            }
            else
            {
                return 0;
            }
        }
        public void OnUIInit()
        {
            try
            {
                Mod.ModName = BuildInfo.ModName;
                Mod.ModVersion = BuildInfo.ModVersion;
                // The settings get order numbers 1 to 4, GetFromFile runs only after all four are
                // added, and the mod is handed to the UI last.
                Mod.SetFolder("QOL");
                Mod.AddDescription("Description", "", BuildInfo.Description, new Tags { IsSummary = true });
                Sound = Mod.AddToList("Sound", true, 1, "Ring if player joins park and also give output if player leaves.", new Tags { } );
                Name_tag = Mod.AddToList("Name Tag", true, 2, "Shows the nametag of the opponent in matches if the player got hit.", new Tags { });
                NameTag_Mode = Mod.AddToList("Name tag Setting", 3, "0 = Above Head\n1 = On Hand\n3 = Custom, ps it only works for above head will fix in future", new Tags { });
                Debug_test = Mod.AddToList("Debug test", true, 4, "A new Debug mode for generating a pie chart this is unfinished and may malfunction.", new Tags { });

                Mod.GetFromFile();
                Mod.ModSaved += Save;
                UI.instance.AddMod(Mod);

                MelonLogger.Msg("Added Mod");
            }
            catch (Exception e)
            {
                MelonLogger.Msg("Smh went wrong please talk to the developer, 2");
                MelonLogger.Msg(e);
            }
        }
        void Save()
        {
            MelonLogger.Msg("Succesfully Saved");
        }

        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        { 
            // Stored statically so that the structure patch and OnFixedUpdate can branch on the
            // current scene.
            scenename = sceneName;

            running = false;
            // Start does not clear the elapsed time; HandleNameTag_head restarts or resets the
            // stopwatch itself.
            stopwatch.Start();
            // The player count of an earlier Park is no guide to the next one.
            prevplayercount = 1;
          
            if (scenename != "Loader")
            {

                // The path is relative to the process working directory and is the same file that
                // HandleDebugMode appends to.
                if (File.Exists("UserData\\QOL\\spawn_dist.txt"))
                {
                    range_dist = ReadAverage("UserData\\QOL\\spawn_dist.txt");
                }
                else
                {
                    MelonLogger.Error("File not found: UserData\\QOL\\spawn_dist.txt");
                    range_dist = 0;
                }

                float[] values = {0f, 2f, 6.1f, 8f, 15f, 11f};


                // Find the value in the array that is closest to range_dist
                float closestValue = values.OrderBy(n => Math.Abs(n - range_dist)).First();

                // Get the index of the closestValue in the array
                int index = Array.IndexOf(values, closestValue);
                


                MelonLogger.Msg(range_dist.ToString() + " / " + closestValue.ToString() + " / " + index.ToString());
            }

            // Clearing the old entries keeps objects from the previous scene out of the debug
            // pass.
            structures_lookup = new Dictionary<GameObject, float>();
            time_lookup = new Dictionary<GameObject, float>();
        }

        public override void OnFixedUpdate()
        {
            
            if (!string.IsNullOrEmpty(scenename))
            {
                // Nothing runs until both the API and the map report that they are ready.
                if (Calls.IsInitialized() && Calls.IsMapInitialized())
                {
                    switch (scenename)
                    {
                        case "Map0":
                        case "Map1":
                            HandleDebugMode();
                            HandleNameTag_main();
                            break;
                        case "Park":
                            HandleSound();
                            break;

                        default:

                            break;
                    }

                }
            }        
        }


        private void HandleDebugMode()
        {
            if (Debug_test.SavedValue && Calls.Players.GetEnemyPlayers()?.Count > 0) 
            {
                try
                {
                    opponent_player_pos = Calls.Players.GetEnemyPlayers()[0]?.Controller?.gameObject?.transform.GetChild(1)?.position ?? Vector3.zero;
                }
                catch (Exception ex)
                {
                    MelonLogger.Error("Failed to get opponent position: " + ex.Message);
                    opponent_player_pos = Vector3.zero;
                }

                // Iterating over snapshots lets entries be removed inside the loop. kvp.Value is
                // the snapshot value from before the increment, so an entry is dropped on the pass
                // after its counter reaches 70, roughly 700 passes after it spawned.
                foreach (var kvp in time_lookup.ToList())
                {
                    time_lookup[kvp.Key] += 0.1f;
                    if (kvp.Value >= 70f)
                    {
                        structures_lookup.Remove(kvp.Key);
                        time_lookup.Remove(kvp.Key);
                    }
                }

                foreach (var kvp in structures_lookup.ToList())
                {

                    // When the opponent comes within 2 units of a tracked structure, its stored
                    // player gap is logged and appended as one line for ReadFile to average on a
                    // later scene load, and the structure stops being tracked. The interpolation
                    // uses the current culture and may write a decimal comma, which ReadFile's
                    // comma replacement reads back.
                    if (Vector3.Distance(opponent_player_pos, kvp.Key.transform.position) < 2.0f)
                    {
                        MelonLogger.Msg(kvp.Value);
                        File.AppendAllText("UserData\\QOL\\spawn_dist.txt", $"{kvp.Value}\n");

                        time_lookup.Remove(kvp.Key);
                        structures_lookup.Remove(kvp.Key);
                    }
                }
            }
            
        }

        public void HandleNameTag_main() 
        {
            if (Calls.Players.GetEnemyPlayers()?.Count > 0 && Name_tag.SavedValue)
            {
                // Mode 0, and any value other than 1 and 3, shows the tag above the head; mode 3
                // does nothing.
                switch (NameTag_Mode.SavedValue)
                {
                    case 0: 
                        HandleNameTag_head();

                        break;
                    case 1:
                        HandleNameTag_hand();
                        break;
                    case 3:
                        break;
                    default:
                        HandleNameTag_head();
                        break;

                   
                }
            }
        }
        private void HandleNameTag_head() 
        {
            Il2CppRUMBLE.Players.Player EnemyPlayer1 = Calls.Players.GetEnemyPlayers()[0];

            health = EnemyPlayer1.Data?.HealthPoints ?? 0;

            // Any health change fades the tag in and restarts the two second window, including the
            // first comparison against prevhealth's initial 0. A second hit at 1.5 seconds
            // restarts the window again, so the tag stays until 2 seconds after the last change.
            if (health != prevhealth)
            {
                prevhealth = health;
                stopwatch.Restart();
                // The name tag component is looked up on the controller's child at index 9; any
                // missing link along the way skips the fade.
                EnemyPlayer1.Controller?.gameObject?.transform.GetChild(9)?.GetComponent<PlayerNameTag>()?.FadePlayerNameTag(true);

            }
            // Reset stops the stopwatch at zero, so the fade-out fires once and stays off until
            // the next health change restarts the stopwatch.
            if (stopwatch.Elapsed.TotalSeconds >= 2)
            {
                prevhealth = health;
                stopwatch.Reset();
                EnemyPlayer1.Controller?.gameObject?.transform.GetChild(9)?.GetComponent<PlayerNameTag>()?.FadePlayerNameTag(false);

            }
        }
        public void HandleNameTag_hand()
        {
            

            try
            {
                MelonLogger.Msg("Not working for f sake");
                
            }
            catch (Exception e)
            {
                MelonLogger.Msg(e);
            }

        }

        /// <summary>
        /// Compares the player count with the count from the previous step. A rise plays the bell
        /// and a drop plays the end sound. The stored count is 1 after each scene load, and a
        /// missing manager counts as zero players.
        /// </summary>
        private void HandleSound()
        {
            if (Sound.SavedValue)
            {
                
                Players = Calls.Managers.GetPlayerManager()?.AllPlayers ?? new Il2CppSystem.Collections.Generic.List<Il2CppRUMBLE.Players.Player>();
                playercount = Players.Count;
                if (playercount > prevplayercount)
                {
                    AdditionalSounds.PlaySound("\\QOL\\bell.mp3");
                }
                else if (playercount < prevplayercount)
                {
                    AdditionalSounds.PlaySound("\\QOL\\end.mp3");
                }

                // The count is stored only while sound is enabled, so re-enabling it compares
                // against the count from the last time it ran in this scene.
                prevplayercount = playercount;
            }
        }
    }
}
