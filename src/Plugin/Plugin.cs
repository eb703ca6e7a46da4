/*
 * Rebalances food and grants combat buffs based on what a player has eaten, with settings read
 * from the plugin config. Awake loads two fork icons from an embedded asset bundle, binds the
 * settings and applies every Harmony patch only when the mod is enabled. The ConsumeItem prefix
 * records first-seen foods, sets their burn time and scales the stats of balanced foods. The
 * FixedUpdate postfix classifies a player's active foods into a buff string stored in
 * PlayersBuffs. The HUD and ApplyDamage prefixes read that string to show an icon and to dodge or
 * reduce damage.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;
using System.Linq;
using BepInEx.Logging;

namespace FoodBalancing
{
    [BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
    [BepInProcess("valheim.exe")]
    public class Plugin : BaseUnityPlugin
    {
        internal const string PLUGIN_NAME = "FoodBalancing";
        internal const string PLUGIN_VERSION = "0.1";
        internal const string PLUGIN_GUID = "Telvitia.FoodBalancing";

        public static float speedModifier = 5f;


        /// <summary>
        /// Multipliers applied to the health and stamina of grey (balanced) foods when such an item
        /// is first recorded in ConsumeItem.
        /// </summary>
        private static ConfigEntry<float> GreyFoodHealth;
        private static ConfigEntry<float> GreyFoodStamina;

        /// <summary>
        /// DamageReduction is a fraction of damage removed under the Health buff. DodgeChance is a
        /// whole percentage under the Stamina buff.
        /// </summary>
        private static ConfigEntry<float> DamageReduction;
        private static ConfigEntry<int> DodgeChance;

        /// <summary>
        /// Read only in Awake, so whether the patches are applied is decided once at startup.
        /// </summary>
        private static ConfigEntry<bool> enabledMod;

        readonly Harmony har = new Harmony(PLUGIN_GUID);

        /// <summary>
        /// Per player, the items whose burn time and stats this plugin has already changed. A
        /// player's list is created on their first ConsumeItem call.
        /// </summary>
        private static Dictionary<Player, List<ItemDrop.ItemData>> PlayersEatenFood;

        /// <summary>
        /// Holds "Balanced", "Health" or "Stamina" for each player. It is seeded in the Player
        /// Awake patch and overwritten every FixedUpdate.
        /// </summary>
        private static Dictionary<Player, string> PlayersBuffs;
        
        public static Sprite yellowFork;
        public static Sprite RedFork;
        /// <summary>
        /// These effects are created once and shared. They are only added to the HUD's status list
        /// for display, never applied to a player.
        /// </summary>
        public static StatusEffect effectStamina = (ScriptableObject.CreateInstance(typeof(StatusEffect)) as StatusEffect);
        public static StatusEffect effectHealth = (ScriptableObject.CreateInstance(typeof(StatusEffect)) as StatusEffect);


        void Awake()
        {
            // The sprites must be loaded here, before they are assigned as the icons of the two
            // shared effects below.
            AssetBundle forkBundle = GetAssetBundle("fork icon");
            yellowFork = forkBundle.LoadAsset<Sprite>("Yellow Fork");
            RedFork = forkBundle.LoadAsset<Sprite>("Red Fork");

            PlayersEatenFood = new Dictionary<Player, List<ItemDrop.ItemData>>();
            PlayersBuffs = new Dictionary<Player, string>();


            effectStamina.m_name = "Stamina Buff";
            effectStamina.m_icon = yellowFork;

            effectHealth.m_name = "Health Buff";
            effectHealth.m_icon = RedFork;

            GreyFoodHealth = Config.Bind("Balanced food", "Health of grey food", 1.2f, "Multiplier to the Health value of balanced food");

            GreyFoodStamina = Config.Bind("Balanced food", "Stamina of grey food", 1.2f, "Multiplier to the Stamina value of balanced food");

            DodgeChance = Config.Bind("Stamina Buffs", "DodgeChance", 30, "The dodge chance of a player if he has the stamina buff. 1 = 1% | 90 = 90%");

            DamageReduction = Config.Bind("Health Buffs", "Damage Reduction", 0.3f, "The Damage Reduction determins wich percentage of the damage is negated. 0.1 = 10% | 0.5 = 50%");

            enabledMod = Config.Bind("Activation", "enabled", true, "Should this plugin be enabled");
            if (enabledMod.Value)
            {
                har.PatchAll();
            }

        }

        public static AssetBundle GetAssetBundle(string filename)
        {
            Assembly execAssembly = Assembly.GetExecutingAssembly();

            // Single throws if no embedded resource name, or more than one, ends with the given
            // filename.
            string resourceName = execAssembly.GetManifestResourceNames().Single(str => str.EndsWith(filename));

            // The stream is disposed once LoadFromStream returns.
            using (Stream stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }
        }


        /// <summary>
        /// Counts red (health) and yellow (stamina) foods among the active foods and ignores grey
        /// and null entries. Two red and one yellow gives "Health"; one of each colour gives
        /// "Balanced".
        /// </summary>
        public static string currentEffect(List<Player.Food> inhaledFood)
        {
            int StaminaCounter = 0;
            int HealthCounter = 0;
            foreach (Player.Food item in inhaledFood)
            {
                switch (whichForkColour(item))
                {
                    case 0:
                        HealthCounter += 1;
                        break;

                    case 1:
                        StaminaCounter += 1;
                        break;

                    default:
                        break;
                }
            }
            // Health is checked first, so it wins if both counters reach two.
            if(HealthCounter >= 2) {
                return "Health";
            }
            if(StaminaCounter >= 2) {
                return "Stamina";
            }

            return "Balanced";
        }


        /// <summary>
        /// A food is red when its health, reduced by 10%, still exceeds its stamina: health 40 and
        /// stamina 30 gives 36 &gt; 30, so 0. Yellow is the mirror test: health 20 and stamina 30
        /// gives 27 &gt; 20, so 1. Equal values of 30 and 30 fail both tests (27 &gt; 30), so 2
        /// (grey).
        /// </summary>
        public static int whichForkColour(Player.Food foodItem)
        {
            if (foodItem == null)
            {
                return -1;
            } else if ((foodItem.m_item.m_shared.m_food - foodItem.m_item.m_shared.m_food * 0.1f) > foodItem.m_item.m_shared.m_foodStamina)
            {
                return 0;

            } else if((foodItem.m_item.m_shared.m_foodStamina - foodItem.m_item.m_shared.m_foodStamina * 0.1f) > foodItem.m_item.m_shared.m_food)
            {
                return 1;

            } else
            {
                return 2;
            }
        }

        [HarmonyPatch(typeof(Player), "Awake")]
        class CreateDictionaryEntry
        {
            private static void Prefix(Player __instance)
            {
                // Seeds each player with "Balanced" so the indexer reads in the HUD patch find a
                // key.
                PlayersBuffs.Add(__instance, "Balanced");
            }
        }

        [HarmonyPatch(typeof(Hud), "UpdateStatusEffects")]
        class New_SE_Effects
        {
            private static void Prefix(Hud __instance, List<StatusEffect> statusEffects)
            {

                // Only the local player's buff is shown. This relies on the entry added by the
                // Player Awake patch.
                Player localPlayer = Player.m_localPlayer;

                if (PlayersBuffs[localPlayer] != "Balanced")
                {
                    if (PlayersBuffs[localPlayer] == "Health")
                    {
                        statusEffects.Add(effectHealth);
                    }

                    if (PlayersBuffs[localPlayer] == "Stamina")
                    {
                        statusEffects.Add(effectStamina);
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Character), "ApplyDamage")]
        class ApplyBuffsToDamage
        {
            /// <summary>
            /// ApplyModifier(0) cancels the whole hit. With DamageReduction at 0.3, the Health
            /// branch scales damage by 0.7.
            /// </summary>
            private static void Prefix(Player __instance, ref HitData hit)
            {
                if (PlayersBuffs.ContainsKey(__instance))
                {
                    if (PlayersBuffs[__instance] == "Stamina")
                    {
                        // The integer Range excludes its maximum and yields 0 to 99. With
                        // DodgeChance at 30, the values 0 to 29 dodge, giving a 30% chance.
                        if (UnityEngine.Random.Range(0, 100) < DodgeChance.Value)
                        {
                            hit.ApplyModifier(0);
                        }
                    }
                    else if (PlayersBuffs[__instance] == "Health")
                    {
                        hit.ApplyModifier(1 - DamageReduction.Value);
                    }
                }
                        
            }
        }

        [HarmonyPatch(typeof(Player), "FixedUpdate")]
        class whichBuff
        {
            private static void Postfix(Player __instance)
            {
                // The buff is recomputed on every physics tick, so it follows foods as they expire
                // or are added.
                String currentBuff =  currentEffect(__instance.m_foods);


                switch (currentBuff)
                {
                    case "Health":
                        PlayersBuffs[__instance] = currentBuff;
                        break;

                    case "Stamina":
                        PlayersBuffs[__instance] = currentBuff;
                        break;

                    default:
                        PlayersBuffs[__instance] = "Balanced";
                        break;
                }
                
            }
        }


        [HarmonyPatch(typeof(Player), "ConsumeItem")]
        class SE_BalanceEffect_To_Each_Item
        {
            private static void Prefix(Player __instance, ItemDrop.ItemData item)
            {
                

                // Dictionary.Add throws ArgumentException when the player already has a list.
                // Catching it means the list is created only on the first call.
                try
                {
                    PlayersEatenFood.Add(__instance, new List<ItemDrop.ItemData>());
                } catch(ArgumentException)
                {

                }
                

                // Only items that restore health are treated as food.
                if (item.m_shared.m_food > 0)
                {
                    

                    

                    bool alreadyEaten = false;


                    // A food with the same name that is currently active counts as already eaten.
                    foreach (var inhaledFoodItems in __instance.m_foods)
                    {
                        if (inhaledFoodItems.m_item.m_shared.m_name == item.m_shared.m_name)
                        {
                            alreadyEaten = true;
                        }
                    }

                    if (!alreadyEaten)
                    {
                        // Records from every player are searched, so an item name already changed
                        // for anyone is not changed again.
                        foreach (var eatenFoodItem in PlayersEatenFood.Values.SelectMany(eatenFood => eatenFood))
                        {
                            if (eatenFoodItem != null)
                            {
                                if (eatenFoodItem.m_shared.m_name == item.m_shared.m_name)
                                {
                                    alreadyEaten = true;
                                }
                            }
                        }
                    }


                    if (!alreadyEaten)
                    {
                        PlayersEatenFood[__instance].Add(item);
                        // Every newly recorded food gets a burn time of 10.
                        item.m_shared.m_foodBurnTime = 10f;

                        // This mirrors the colour tests in whichForkColour. Red foods skip this
                        // block and yellow foods return early, so only grey foods are scaled. For
                        // example, 30 and 30 at 1.2 become 36 and 36.
                        if (!((item.m_shared.m_food - item.m_shared.m_food * 0.1f) > item.m_shared.m_foodStamina))
                        {

                            if ((item.m_shared.m_food < (item.m_shared.m_foodStamina - item.m_shared.m_foodStamina * 0.1f)))
                            {
                                return;
                            }

                            item.m_shared.m_food *= GreyFoodHealth.Value;
                            item.m_shared.m_foodStamina *= GreyFoodStamina.Value;
                        }


                    }
                            

                }

            }
        }

    }
}
