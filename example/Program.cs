// The host's part: loads FoodBalancing as BepInEx and Unity would, then drives a player through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

// Loads the plug-in through its private Awake, then eats each argument, given as
// name:health:stamina, as the local player and prints the item's values afterwards. A tick and a
// HUD refresh follow, and then a 50-point hit whose loss is printed.
FoodBalancing.Plugin plugin = new FoodBalancing.Plugin();
typeof(FoodBalancing.Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);

Player player = new Player();
player.Awake();
Player.m_localPlayer = player;

foreach (string arg in args)
{
    // An argument with fewer than three parts throws, and numbers parse with the invariant
    // culture, so 9.8 reads the same in any locale.
    string[] parts = arg.Split(':');
    ItemDrop.ItemData item = new ItemDrop.ItemData();
    item.m_shared.m_name = parts[0];
    item.m_shared.m_food = float.Parse(parts[1], CultureInfo.InvariantCulture);
    item.m_shared.m_foodStamina = float.Parse(parts[2], CultureInfo.InvariantCulture);
    player.ConsumeItem(item);
    Console.WriteLine($"{item.m_shared.m_name}: health {item.m_shared.m_food}, stamina {item.m_shared.m_foodStamina}, burn time {item.m_shared.m_foodBurnTime}");
}

player.FixedUpdate();
new Hud().UpdateStatusEffects(new List<StatusEffect>());

float before = player.m_health;
player.ApplyDamage(new HitData { m_damage = 50f });
Console.WriteLine($"Hit for 50: took {before - player.m_health}, health left {player.m_health}");
