// Stand-in for Valheim's game classes: only the members FoodBalancing patches or reads, and what its host needs to drive them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public string m_name;
    public Sprite m_icon;
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name;
            public float m_food;
            public float m_foodStamina;
            public float m_foodBurnTime;
        }
    }
}

public class HitData
{
    public float m_damage;

    public void ApplyModifier(float multiplier)
    {
        m_damage *= multiplier;
    }
}

public class Character : MonoBehaviour
{
    public float m_health = 100f;

    public void ApplyDamage(HitData hit)
    {
        m_health -= hit.m_damage;
    }
}

public class Player : Character
{
    public static Player m_localPlayer;

    public List<Food> m_foods = new List<Food>();

    public class Food
    {
        public ItemDrop.ItemData m_item;
    }

    /// <summary>
    /// Awake and FixedUpdate are empty here, whereas Valheim's Player does its setup and per-tick
    /// work in them.
    /// </summary>
    public void Awake()
    {
    }

    public void FixedUpdate()
    {
    }

    public void ConsumeItem(ItemDrop.ItemData item)
    {
        m_foods.Add(new Food { m_item = item });
    }
}

public class Hud : MonoBehaviour
{
    public void UpdateStatusEffects(List<StatusEffect> statusEffects)
    {
        foreach (StatusEffect statusEffect in statusEffects)
        {
            Console.WriteLine("HUD: " + statusEffect.m_name + " (" + statusEffect.m_icon.name + ")");
        }
    }
}
