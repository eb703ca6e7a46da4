/*
 * Checks the plug-in inside the test process. Helpers build items, spawn a ticked local player,
 * read what the HUD was handed and measure a 50-point hit. The cases pin down fork colours, effect
 * choice, the health buff's damage cut and how grey food changes on eating.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FoodBalancing;
using HarmonyLib;
using Xunit;

// The plug-in is loaded once for this process, with the default settings.
public class PluginTests
{
    static PluginTests()
    {
        // Awake is private, so reflection invokes it on a throwaway instance; because it sits in
        // the static constructor, it runs once, before any case here.
        typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new Plugin(), null);
    }

    static ItemDrop.ItemData Item(string name, float health, float stamina)
    {
        ItemDrop.ItemData item = new ItemDrop.ItemData();
        item.m_shared.m_name = name;
        item.m_shared.m_food = health;
        item.m_shared.m_foodStamina = stamina;
        return item;
    }

    static Player Spawn(params ItemDrop.ItemData[] foods)
    {
        Player player = new Player();
        player.Awake();
        Player.m_localPlayer = player;
        foreach (ItemDrop.ItemData food in foods)
        {
            player.ConsumeItem(food);
        }
        // One tick after eating, since the stomach's buff is expected on the HUD only after
        // FixedUpdate.
        player.FixedUpdate();
        return player;
    }

    static List<StatusEffect> Hud()
    {
        List<StatusEffect> statusEffects = new List<StatusEffect>();
        // The list starts empty, so anything returned was added during this call.
        new Hud().UpdateStatusEffects(statusEffects);
        return statusEffects;
    }

    /// <summary>
    /// Returns the health lost to a 50-point hit; 35 means the 30 percent cut expected from the
    /// health buff.
    /// </summary>
    static float Taken(Character character)
    {
        float before = character.m_health;
        character.ApplyDamage(new HitData { m_damage = 50f });
        return before - character.m_health;
    }

    [Fact]
    public void LoadNamesTheEffectsWithTheBundlesIconsAndPatches()
    {
        Assert.Equal(("Health Buff", "Red Fork"), (Plugin.effectHealth.m_name, Plugin.effectHealth.m_icon.name));
        Assert.Equal(("Stamina Buff", "Yellow Fork"), (Plugin.effectStamina.m_name, Plugin.effectStamina.m_icon.name));
        Assert.True(Harmony.HasAnyPatches("Telvitia.FoodBalancing"));
    }

    /// <summary>
    /// Expected: 11/9.8 is red (0) and 9.8/11 is yellow (1), while 10/9 and 9/10, where the smaller
    /// is exactly 90 percent of the larger, stay grey (2); null gives -1.
    /// </summary>
    [Theory]
    [InlineData(11f, 9.8f, 0)]
    [InlineData(10f, 9f, 2)]
    [InlineData(9f, 10f, 2)]
    [InlineData(9.8f, 11f, 1)]
    public void FoodColourKeepsATenPercentMargin(float health, float stamina, int colour)
    {
        Assert.Equal(colour, Plugin.whichForkColour(new Player.Food { m_item = Item("food", health, stamina) }));
        Assert.Equal(-1, Plugin.whichForkColour(null));
    }

    [Theory]
    [InlineData("Health", 2, 0, 1)]
    [InlineData("Stamina", 1, 2, 1)]
    [InlineData("Health", 2, 2, 0)]
    [InlineData("Balanced", 1, 1, 3)]
    public void CurrentEffectNeedsTwoOfAColour(string effect, int red, int yellow, int grey)
    {
        List<Player.Food> foods = new List<Player.Food>();
        for (int i = 0; i < red + yellow + grey; i++)
        {
            // The first foods are red at 30/10, the next are yellow at 10/30 and the rest are grey
            // at 10/10; a two-two tie is expected to give Health, and one of each with three greys
            // Balanced.
            foods.Add(new Player.Food { m_item = i < red ? Item("red", 30, 10) : i < red + yellow ? Item("yellow", 10, 30) : Item("grey", 10, 10) });
        }
        Assert.Equal(effect, Plugin.currentEffect(foods));
    }

    [Fact]
    public void BuffFollowsTheStomachAfterEachTick()
    {
        Player player = new Player();
        player.Awake();
        Player.m_localPlayer = player;
        Assert.Empty(Hud());
        player.ConsumeItem(Item("Honey", 8, 35));
        player.ConsumeItem(Item("Berries", 5, 20));
        // Eating alone leaves the HUD empty; the buff shows after a tick and goes with the next
        // tick once the stomach is cleared.
        Assert.Empty(Hud());
        player.FixedUpdate();
        Assert.Equal(new[] { Plugin.effectStamina }, Hud());
        player.m_foods.Clear();
        player.FixedUpdate();
        Assert.Empty(Hud());
    }

    [Fact]
    public void HudShowsTheLocalPlayersBuff()
    {
        Spawn(Item("Cooked meat", 30, 10), Item("Neck tail", 25, 8));
        Assert.Equal(new[] { Plugin.effectHealth }, Hud());
        Spawn();
        Assert.Empty(Hud());
    }

    [Fact]
    public void HealthBuffCutsDamageOnlyOnThatPlayer()
    {
        // Cooked meat and neck tail are both red; an empty stomach and a plain Character take the
        // full hit.
        Assert.Equal(35f, Taken(Spawn(Item("Cooked meat", 30, 10), Item("Neck tail", 25, 8))), 3);
        Assert.Equal(50f, Taken(Spawn()));
        Assert.Equal(50f, Taken(new Character()));
    }

    [Fact]
    public void GreyFoodIsStrongerWhenFirstEaten()
    {
        ItemDrop.ItemData soup = Item("Soup", 15, 15);
        Spawn(soup);
        Spawn(soup);
        // Eaten by two fresh players, the same soup is expected at 18, raised by a fifth once
        // rather than again to 21.6, with a burn time of 10.
        Assert.Equal((18f, 18f, 10f), (soup.m_shared.m_food, soup.m_shared.m_foodStamina, soup.m_shared.m_foodBurnTime));
    }

    [Fact]
    public void GreyFoodRules()
    {
        Player player = Spawn();
        // Put in the stomach directly, so the soup eaten next meets one already there and must
        // stay 15/15.
        player.m_foods.Add(new Player.Food { m_item = Item("Soup", 15, 15) });
        ItemDrop.ItemData inStomach = Item("Soup", 15, 15);
        player.ConsumeItem(inStomach);
        player.m_foods.Clear();
        player.ConsumeItem(Item("Stew", 20, 20));
        player.m_foods.Clear();
        // Stew was eaten once already, so this second stew must stay 20/20 even on an empty
        // stomach.
        ItemDrop.ItemData eatenBefore = Item("Stew", 20, 20);
        player.ConsumeItem(eatenBefore);
        // Red jerky and yellow blueberries keep their values but get burn time 10; mead at 0/0
        // keeps burn time 0.
        ItemDrop.ItemData jerky = Item("Boar jerky", 30, 10), blueberries = Item("Blueberries", 8, 35), mead = Item("Mead", 0, 0);
        player.ConsumeItem(jerky);
        player.ConsumeItem(blueberries);
        player.ConsumeItem(mead);
        Assert.Equal((15f, 15f), (inStomach.m_shared.m_food, inStomach.m_shared.m_foodStamina));
        Assert.Equal((20f, 20f), (eatenBefore.m_shared.m_food, eatenBefore.m_shared.m_foodStamina));
        Assert.Equal((30f, 10f, 10f), (jerky.m_shared.m_food, jerky.m_shared.m_foodStamina, jerky.m_shared.m_foodBurnTime));
        Assert.Equal((8f, 35f, 10f), (blueberries.m_shared.m_food, blueberries.m_shared.m_foodStamina, blueberries.m_shared.m_foodBurnTime));
        Assert.Equal(0f, mead.m_shared.m_foodBurnTime);
    }
}
