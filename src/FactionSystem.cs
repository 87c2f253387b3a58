/*
 * Keeps runtime state for each faction, seeded from ContentManager's faction list: reputation,
 * hostility and completed quests. Any reputation change raises an event. Hostility flips only at
 * the plus or minus 50 thresholds and raises its own event when it changes. Completing a faction
 * quest adds 20 reputation and hands each listed reward item to EquipmentSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks faction relationships and hostility: reputation, unique quests,
/// and rewards earned depending on the faction you worked with.
/// </summary>
public class FactionSystem : MonoBehaviour
{
    public static FactionSystem Instance { get; private set; }

    public class FactionState
    {
        public FactionDef def;
        public int reputation;
        public bool hostile;
        public List<string> completedQuests = new List<string>();
    }

    public Dictionary<string, FactionState> Factions = new Dictionary<string, FactionState>();

    public event Action<string, int> OnReputationChanged;
    public event Action<string, bool> OnHostilityChanged;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        // Only factions loaded before this Awake get state, and calls with any other id are
        // ignored.
        var cm = ContentManager.Instance;
        if (cm)
            foreach (var f in cm.Factions)
                Factions[f.id] = new FactionState { def = f, reputation = f.reputation, hostile = f.relationship == "Hostile" };
    }

    public void ModifyReputation(string factionId, int delta)
    {
        if (!Factions.ContainsKey(factionId)) return;
        var st = Factions[factionId];
        // Reputation is not clamped.
        st.reputation += delta;
        // Raised on every call, even when delta is 0, and before hostility is updated.
        OnReputationChanged?.Invoke(factionId, st.reputation);
        var wasHostile = st.hostile;
        // Between -50 and 50 the previous state is kept. For example, a faction at -60 is hostile,
        // and after +30 it is at -30 and still hostile.
        if (st.reputation <= -50) st.hostile = true;
        if (st.reputation >= 50) st.hostile = false;
        if (wasHostile != st.hostile) OnHostilityChanged?.Invoke(factionId, st.hostile);
    }

    /// <summary>
    /// An unknown faction reads as 0.
    /// </summary>
    public int GetReputation(string factionId) => Factions.ContainsKey(factionId) ? Factions[factionId].reputation : 0;
    public bool IsHostile(string factionId) => Factions.ContainsKey(factionId) && Factions[factionId].hostile;

    /// <summary>Complete a faction's UNIQUE_QUEST. Effect depends on who you help.</summary>
    public void CompleteFactionQuest(string factionId, string questId)
    {
        if (!Factions.ContainsKey(factionId)) return;
        var st = Factions[factionId];
        // This check only prevents duplicate list entries. Repeat calls still add reputation and
        // grant rewards again.
        if (!st.completedQuests.Contains(questId)) st.completedQuests.Add(questId);
        ModifyReputation(factionId, 20);
        // Grant faction rewards
        foreach (var r in st.def.rewards)
            EquipmentSystem.Instance?.AddItem(r);
    }
}
