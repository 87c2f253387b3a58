/*
 * Chooses an ending id from three story flags and three faction reputations, with the order of
 * checks setting precedence. It then looks the ending up in ContentManager, stores its name and
 * epilogue, sets a story flag and raises an event.
 */
using System;
using UnityEngine;

/// <summary>
/// Resolves which ending the player earned based on story flags and faction reputation.
/// </summary>
public class EndingSystem : MonoBehaviour
{
    public static EndingSystem Instance { get; private set; }
    public string DeterminedEnding;
    public string Epilogue;

    public event Action<string, string> OnEndingDetermined;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    public void DetermineEnding()
    {
        var cm = ContentManager.Instance;
        var sm = StoryManager.Instance;
        var fs = FactionSystem.Instance;
        if (cm == null) return;

        // Standing needs reputation of 30 or more. Without a FactionSystem every standing is
        // false.
        bool heroStanding = fs != null && fs.GetReputation("kingdom") >= 30;
        bool brotherhoodStanding = fs != null && fs.GetReputation("shadow_brotherhood") >= 30;
        bool orderStanding = fs != null && fs.GetReputation("order_light") >= 30;
        bool truthFound = sm != null && sm.HasFlag("wizard_exposed");
        bool relicFound = sm != null && sm.HasFlag("relic_found");
        bool clanParleyed = sm != null && sm.HasFlag("clan_parley");

        string endingId;
        // Example: relic found and clan parley done but wizard not exposed, with brotherhood
        // reputation 30, gives "betrayer", because that check comes before "forgotten_kingdom".
        if (truthFound && relicFound && clanParleyed) endingId = "hidden_truth";
        else if (brotherhoodStanding) endingId = "betrayer";
        else if (orderStanding) endingId = "sacrifice";
        else if (relicFound && clanParleyed) endingId = "forgotten_kingdom";
        else if (heroStanding) endingId = "hero";
        else endingId = "hero";

        var def = cm.GetEnding(endingId);
        // An id missing from endings.json leaves the stored fields unchanged and raises no flag or
        // event.
        if (def != null)
        {
            DeterminedEnding = def.name;
            Epilogue = def.epilogue;
            // The flag is set before listeners hear the event.
            if (sm != null) sm.SetFlag("ending_determined");
            OnEndingDetermined?.Invoke(def.name, def.epilogue);
        }
    }
}
