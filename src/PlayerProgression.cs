/*
 * Tracks level, experience, unspent points and two groups of upgradeable numbers, stats and
 * skills. GainXP turns experience into levels and points. AssignSkillPoint spends one point on an
 * entry named by string. The derived bonus and ability properties at the end are what other
 * systems read, for example EquipmentSystem's damage and defence totals.
 */
using UnityEngine;

public class PlayerProgression : MonoBehaviour
{
    public static PlayerProgression Instance { get; private set; }

    public Stats stats = new Stats();
    public Skills skills = new Skills();
    public int level = 1;
    public int xp = 0;
    public int xpToNext = 100;
    public int skillPoints = 0;

    public event System.Action OnLevelUp;
    public event System.Action OnStatsChanged;

    /// <summary>
    /// Serializable lets Unity show and store these nested objects as part of the component.
    /// </summary>
    [System.Serializable]
    public class Stats
    {
        public int strength = 5;
        public int agility = 5;
        public int intelligence = 5;
        public int endurance = 5;
        public int charisma = 5;
    }

    [System.Serializable]
    public class Skills
    {
        public int swordsmanship = 1;
        public int archery = 1;
        public int magic = 1;
        public int stealth = 1;
        public int lockpicking = 1;
        public int crafting = 1;
    }

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    public void GainXP(int amount)
    {
        xp += amount;
        // The loop lets one large gain cross several levels, with OnLevelUp fired once per level.
        // Example: xp 0, gain 250, xpToNext 100 gives xp 150 at level 2 with threshold 140, then
        // xp 10 at level 3 with threshold 196.
        while (xp >= xpToNext)
        {
            xp -= xpToNext;
            level++;
            skillPoints += 2;
            // The int cast truncates, so 196 * 1.4 = 274.4 becomes 274.
            xpToNext = (int)(xpToNext * 1.4f);
            OnLevelUp?.Invoke();
        }
        OnStatsChanged?.Invoke();
    }

    public void AssignSkillPoint(string statOrSkill)
    {
        // With no points nothing changes. An unrecognised name returns before the decrement, so no
        // point is spent and no event fires.
        if (skillPoints <= 0) return;
        switch (statOrSkill)
        {
            case "strength": stats.strength++; break;
            case "agility": stats.agility++; break;
            case "intelligence": stats.intelligence++; break;
            case "endurance": stats.endurance++; break;
            case "charisma": stats.charisma++; break;
            case "swordsmanship": skills.swordsmanship++; break;
            case "archery": skills.archery++; break;
            case "magic": skills.magic++; break;
            case "stealth": skills.stealth++; break;
            case "lockpicking": skills.lockpicking++; break;
            case "crafting": skills.crafting++; break;
            default: return;
        }
        skillPoints--;
        OnStatsChanged?.Invoke();
    }

    /// <summary>
    /// With default values this gives a damage bonus of 6 and a defence bonus of 5.
    /// </summary>
    public int DamageBonus => stats.strength + skills.swordsmanship;
    public int DefenseBonus => stats.endurance;
    /// <summary>
    /// Skills start at 1, so each ability needs two points spent on it.
    /// </summary>
    public bool CanStealth => skills.stealth >= 3;
    public bool CanLockpick => skills.lockpicking >= 3;
    public bool CanMagic => skills.magic >= 3;
}
