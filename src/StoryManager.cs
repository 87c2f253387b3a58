/*
 * Holds the story's world state: chapter and act, a set of string flags, village safety from 0 to
 * 100, and village status flags. Methods here change that state and raise events for listeners.
 * SaveSystem writes these public fields directly, which raises none of these events.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryManager : MonoBehaviour
{
    public static StoryManager Instance { get; private set; }

    public int CurrentChapter = 1;
    public int CurrentAct = 1;
    public HashSet<string> ActiveFlags = new HashSet<string>();
    public int VillageSafety = 50;
    public bool VillageGrows;
    public bool VillageDestroyed;
    public bool EvilAwakened;

    public event System.Action<int> OnChapterChanged;
    public event System.Action<string> OnFlagSet;
    public event System.Action OnWorldStateChanged;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    public void SetFlag(string flag)
    {
        // HashSet.Add returns false for a flag already present, so both events fire only the first
        // time a flag is set.
        if (ActiveFlags.Add(flag))
        {
            OnFlagSet?.Invoke(flag);
            OnWorldStateChanged?.Invoke();
        }
    }

    public bool HasFlag(string flag) => ActiveFlags.Contains(flag);

    public void AdvanceChapter()
    {
        CurrentChapter++;
        // Chapters 1–6 are act 1, 7–11 act 2, 12–15 act 3 and 16 onward act 4. Moving from chapter
        // 11 to 12 sets act 3.
        if (CurrentChapter >= 16) CurrentAct = 4;
        else if (CurrentChapter >= 12) CurrentAct = 3;
        else if (CurrentChapter >= 7) CurrentAct = 2;
        else CurrentAct = 1;
        OnChapterChanged?.Invoke(CurrentChapter);
    }

    public void ModifyVillageSafety(int delta)
    {
        // Example: safety 10 with delta -25 clamps to 0 and marks the village destroyed. Nothing
        // here clears VillageDestroyed, and either branch raises OnWorldStateChanged exactly once.
        VillageSafety = Mathf.Clamp(VillageSafety + delta, 0, 100);
        if (VillageSafety <= 0 && !VillageDestroyed)
        {
            VillageDestroyed = true;
            OnWorldStateChanged?.Invoke();
        }
        else OnWorldStateChanged?.Invoke();
    }

    public void GrowVillage()
    {
        VillageGrows = true;
        // Growth adds 20 up to the cap, so 90 becomes 100. It does not clear VillageDestroyed.
        VillageSafety = Mathf.Clamp(VillageSafety + 20, 0, 100);
        OnWorldStateChanged?.Invoke();
    }
}
