/*
 * Reads story content from JSON files in a "content" folder under StreamingAssets once, when the
 * singleton wakes, and holds it in public lists that other components search by id. JsonUtility
 * parses each file into a wrapper whose array field holds raw records. Each record is then copied
 * into a Def class, which flattens nested parts such as the quest reward. A missing folder stops
 * loading before Loaded is set, while a missing or unparsable file only leaves its own list empty.
 * DialogueSystem and FactionSystem read Instance in their own Awake, so this component must wake
 * first or they seed nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads all story content from the JSON files in StreamingAssets/content/.
/// </summary>
public class ContentManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. A later ContentManager destroys its own GameObject instead of replacing this
    /// one.
    /// </summary>
    public static ContentManager Instance { get; private set; }

    // Core data
    public string Title;
    public string Premise;
    /// <summary>
    /// These lists are only appended to and never cleared, so their contents come from the single
    /// LoadAll call in Awake.
    /// </summary>
    public List<StoryAct> Acts = new List<StoryAct>();
    public List<string> StoryFlags = new List<string>();
    public List<LoreEntry> Lore = new List<LoreEntry>();

    public List<CharacterDef> Characters = new List<CharacterDef>();
    public List<QuestDef> Quests = new List<QuestDef>();
    public List<ItemDef> Items = new List<ItemDef>();
    public List<LocationDef> Locations = new List<LocationDef>();
    public List<FactionDef> Factions = new List<FactionDef>();
    public List<EndingDef> Endings = new List<EndingDef>();

    /// <summary>
    /// Stays false only when the content folder is missing. It turns true even if every file failed
    /// to load.
    /// </summary>
    public bool Loaded { get; private set; }

    void Awake()
    {
        // The duplicate check runs before Instance is assigned, so the first loaded content stays
        // in use.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        LoadAll();
    }

    void LoadAll()
    {
        string dir = Path.Combine(Application.streamingAssetsPath, "content");
        // Returning here skips every file and leaves Loaded false.
        if (!Directory.Exists(dir)) { Debug.LogWarning($"ContentManager: content dir not found at {dir}"); return; }

        // story.json holds title, premise and three arrays. Each array is skipped when null, so a
        // story file without lore still loads its acts and flags.
        var story = Load<StoryData>(dir, "story.json");
        if (story != null)
        {
            Title = story.title; Premise = story.premise;
            if (story.acts != null) foreach (var a in story.acts) Acts.Add(new StoryAct(a.id, a.name, a.summary));
            if (story.flags != null) foreach (var f in story.flags) StoryFlags.Add(f);
            if (story.lore != null) foreach (var l in story.lore) Lore.Add(new LoreEntry(l.id, l.title, l.text));
        }

        var chars = Load<CharacterData>(dir, "characters.json");
        // The null-conditional covers both a failed file (null wrapper) and a wrapper whose array
        // is null, leaving Characters empty in either case.
        if (chars?.characters != null) foreach (var c in chars.characters) Characters.Add(new CharacterDef(c));

        var quests = Load<QuestData>(dir, "quests.json");
        if (quests?.quests != null) foreach (var q in quests.quests) Quests.Add(new QuestDef(q));

        var items = Load<ItemData>(dir, "items.json");
        if (items?.items != null) foreach (var i in items.items) Items.Add(new ItemDef(i));

        var locs = Load<LocationData>(dir, "locations.json");
        if (locs?.locations != null) foreach (var l in locs.locations) Locations.Add(new LocationDef(l));

        var facs = Load<FactionData>(dir, "factions.json");
        if (facs?.factions != null) foreach (var f in facs.factions) Factions.Add(new FactionDef(f));

        var eds = Load<EndingData>(dir, "endings.json");
        if (eds?.endings != null) foreach (var e in eds.endings) Endings.Add(new EndingDef(e));

        // Reached whenever the folder exists, however many files were absent.
        Loaded = true;
        Debug.Log($"ContentManager: loaded {Characters.Count} characters, {Quests.Count} quests, {Items.Count} items, {Locations.Count} locations, {Factions.Count} factions, {Endings.Count} endings");
    }

    /// <summary>
    /// Returns null without logging when the file does not exist. A read or parse exception is
    /// caught, logged as a warning and also turned into null, so callers only ever need a null
    /// check.
    /// </summary>
    T Load<T>(string dir, string file) where T : class
    {
        try
        {
            string path = Path.Combine(dir, file);
            if (!File.Exists(path)) return null;
            var str = File.ReadAllText(path);
            return JsonUtility.FromJson<T>(str);
        }
        catch (Exception e) { Debug.LogWarning($"ContentManager: failed to load {file}: {e.Message}"); return null; }
    }

    /// <summary>
    /// Each lookup is a linear scan that returns the first entry whose id equals the argument, or
    /// null when none does.
    /// </summary>
    public CharacterDef GetCharacter(string id) => Characters.Find(c => c.id == id);
    public QuestDef GetQuest(string id) => Quests.Find(q => q.id == id);
    public ItemDef GetItem(string id) => Items.Find(i => i.id == id);
    public LocationDef GetLocation(string id) => Locations.Find(l => l.id == id);
    public FactionDef GetFaction(string id) => Factions.Find(f => f.id == id);
    public EndingDef GetEnding(string id) => Endings.Find(e => e.id == id);
}

/// <summary>
/// The parameterless constructors let these types be created by serializers; the others copy fields
/// from the raw JSON records.
/// </summary>
[Serializable] public class StoryAct { public int id; public string name; public string summary; public StoryAct() { } public StoryAct(int i, string n, string s) { id = i; name = n; summary = s; } }
[Serializable] public class LoreEntry { public string id; public string title; public string text; public LoreEntry() { } public LoreEntry(string i, string t, string x) { id = i; title = t; text = x; } }

[Serializable] public class CharacterDef {
    public string id; public string name; public string personality; public string history; public string motivation; public string secret; public int opinionStart;
    /// <summary>
    /// opinionStart comes from the snake_case JSON key opinion_start and seeds DialogueSystem's
    /// opinion for this character.
    /// </summary>
    public CharacterDef() { } public CharacterDef(Chars c) { id = c.id; name = c.name; personality = c.personality; history = c.history; motivation = c.motivation; secret = c.secret; opinionStart = c.opinion_start; }
}

[Serializable] public class QuestDef {
    public string id; public string type; public string title; public List<string> objectives; public List<string> optional; public List<QuestSolution> solutions; public List<string> flags;
    /// <summary>
    /// reward holds the xp value of the nested reward object, and stays 0 when the quest has none.
    /// </summary>
    public string giver; public int reward; public string rewardXp; public string next;
    /// <summary>
    /// Every list starts empty rather than null, so callers can iterate without checks.
    /// </summary>
    public QuestDef() { objectives = new(); optional = new(); solutions = new(); flags = new(); }
    /// <summary>
    /// Arrays are copied into new lists, so editing a QuestDef's lists never changes the parsed
    /// record. A null array leaves its list empty.
    /// </summary>
    public QuestDef(Quests q) { id = q.id; type = q.type; title = q.title; giver = q.giver; next = q.next; objectives = new List<string>(); optional = new List<string>(); solutions = new List<QuestSolution>(); flags = new List<string>();
        if (q.objectives != null) objectives.AddRange(q.objectives);
        if (q.optional != null) optional.AddRange(q.optional);
        if (q.solutions != null) foreach (var s in q.solutions) solutions.Add(new QuestSolution(s.id, s.outcome));
        if (q.flags != null) flags.AddRange(q.flags);
        // For example, a quest with "reward": {"xp": 150} ends with reward equal to 150.
        if (q.reward != null) reward = q.reward.xp;
    }
}
[Serializable] public class QuestSolution { public string id; public string outcome; public QuestSolution() { } public QuestSolution(string i, string o) { id = i; outcome = o; } }

[Serializable] public class ItemDef {
    public string id; public string type; public string name; public string slot; public int damage; public int defense; public int heal; public int mana; public bool magical;
    public string description; public string skill; public string usedFor;
    public ItemDef() { }
    public ItemDef(Items i) { id = i.id; type = i.type; name = i.name; slot = i.slot; damage = i.damage; defense = i.defense; heal = i.heal; mana = i.mana; magical = i.magical; description = i.description; skill = i.skill; usedFor = i.usedFor; }
}

[Serializable] public class LocationDef {
    public string id; public string name; public string description; public int unlockedAtChapter; public List<string> features;
    public LocationDef() { features = new(); }
    /// <summary>
    /// features gets the same copy-or-empty treatment as the quest lists.
    /// </summary>
    public LocationDef(Locations l) { id = l.id; name = l.name; description = l.description; unlockedAtChapter = l.unlockedAtChapter; features = new List<string>(); if (l.features != null) features.AddRange(l.features); }
}

[Serializable] public class FactionDef {
    public string id; public string name; public string leader; public string history; public string relationship; public int reputation; public List<string> rewards; public string uniqueQuest;
    public FactionDef() { rewards = new(); }
    /// <summary>
    /// reputation is the starting value FactionSystem copies. A relationship of exactly "Hostile"
    /// makes FactionSystem start the faction as hostile.
    /// </summary>
    public FactionDef(Factions f) { id = f.id; name = f.name; leader = f.leader; history = f.history; relationship = f.relationship; reputation = f.reputation; uniqueQuest = f.uniqueQuest; rewards = new List<string>(); if (f.rewards != null) rewards.AddRange(f.rewards); }
}

[Serializable] public class EndingDef { public string id; public string name; public string condition; public string epilogue;
    public EndingDef() { } public EndingDef(Endings e) { id = e.id; name = e.name; condition = e.condition; epilogue = e.epilogue; }
}

// JsonUtility needs explicit types
[Serializable] public class StoryData { public string title; public string premise; public Act[] acts; public string[] flags; public Lore[] lore;
}
/// <summary>
/// Each wrapper's field name must match the file's top-level key, e.g. characters.json shaped as
/// {"characters": [...]}.
/// </summary>
[Serializable] public class CharacterData { public Chars[] characters; }
[Serializable] public class QuestData { public Quests[] quests; }
[Serializable] public class ItemData { public Items[] items; }
[Serializable] public class LocationData { public Locations[] locations; }
[Serializable] public class FactionData { public Factions[] factions; }
[Serializable] public class EndingData { public Endings[] endings; }
[Serializable] public class Act { public int id; public string name; public string summary; }
[Serializable] public class Lore { public string id; public string title; public string text; }
[Serializable] public class Chars { public string id; public string name; public string personality; public string history; public string motivation; public string secret; public int opinion_start; }
/// <summary>
/// Field names match JSON keys, so a key spelled differently in the file is left at its default.
/// </summary>
[Serializable] public class Quests { public string id; public string type; public string title; public string giver; public string next; public string[] objectives; public string[] optional; public Sol[] solutions; public string[] flags; public Reward reward; }
[Serializable] public class Sol { public string id; public string outcome; }
[Serializable] public class Reward { public int xp; }
[Serializable] public class Items { public string id; public string type; public string name; public string slot; public int damage; public int defense; public int heal; public int mana; public bool magical; public string description; public string skill; public string usedFor; }
[Serializable] public class Locations { public string id; public string name; public string description; public int unlockedAtChapter; public string[] features; }
[Serializable] public class Factions { public string id; public string name; public string leader; public string history; public string relationship; public int reputation; public string[] rewards; public string uniqueQuest; }
[Serializable] public class Endings { public string id; public string name; public string condition; public string epilogue; }
