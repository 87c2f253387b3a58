/*
 * Copies story, progression, equipment and faction state into one SaveData object, writes it as
 * JSON to save.json under Unity's persistent data path, and reads it back into the same
 * singletons. Any system whose Instance is null is skipped: on save its part of the file keeps
 * default values, and on load it is left untouched. Load runs from Awake, so it only reaches
 * singletons already registered by then. Failures in file access or parsing are logged as warnings
 * rather than thrown.
 */
using UnityEngine;
using System.IO;
using System.Linq;

public class SaveSystem : MonoBehaviour
{
    public static SaveSystem Instance { get; private set; }

    /// <summary>
    /// JsonUtility writes these public fields by name as JSON keys. It cannot serialize HashSet or
    /// Dictionary, which is why plain arrays are used.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public int chapter;
        public int act;
        public string[] flags;
        public int villageSafety;
        public bool villageGrows;
        public bool villageDestroyed;
        public bool evilAwakened;
        public int level;
        public int xp;
        public int skillPoints;
        public int str;
        public int agi;
        /// <summary>
        /// The trailing underscore is needed because int is a C# keyword.
        /// </summary>
        public int int_;
        public int end;
        public int cha;
        public string[] inventory;
        public string equippedWeapon;
        public string equippedArmor;
        /// <summary>
        /// These are parallel arrays: factionReps[i] belongs to factionIds[i].
        /// </summary>
        public int[] factionReps;
        public string[] factionIds;
    }

    string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        Load();
    }

    public void Save()
    {
        var story = StoryManager.Instance;
        var prog = PlayerProgression.Instance;
        var equip = EquipmentSystem.Instance;
        var fac = FactionSystem.Instance;

        var data = new SaveData();

        if (story != null)
        {
            data.chapter = story.CurrentChapter;
            data.act = story.CurrentAct;
            // The array order follows the HashSet's enumeration order, not the order in which
            // flags were set.
            data.flags = story.ActiveFlags.ToArray();
            data.villageSafety = story.VillageSafety;
            data.villageGrows = story.VillageGrows;
            data.villageDestroyed = story.VillageDestroyed;
            data.evilAwakened = story.EvilAwakened;
        }
        if (prog != null)
        {
            data.level = prog.level; data.xp = prog.xp; data.skillPoints = prog.skillPoints;
            data.str = prog.stats.strength; data.agi = prog.stats.agility;
            data.int_ = prog.stats.intelligence; data.end = prog.stats.endurance; data.cha = prog.stats.charisma;
        }
        if (equip != null)
        {
            // Only item ids are written. Load resolves them again through ContentManager, so ids
            // it no longer knows are dropped.
            data.inventory = new string[equip.Inventory.Count];
            for (int i = 0; i < equip.Inventory.Count; i++) data.inventory[i] = equip.Inventory[i].id;
            // An empty slot is saved as null.
            data.equippedWeapon = equip.EquippedWeapon?.id;
            data.equippedArmor = equip.EquippedArmor?.id;
        }
        if (fac != null)
        {
            data.factionIds = new string[fac.Factions.Count];
            data.factionReps = new int[fac.Factions.Count];
            int i = 0;
            // One shared index fills both arrays, keeping each id next to its reputation.
            foreach (var kv in fac.Factions) { data.factionIds[i] = kv.Key; data.factionReps[i] = kv.Value.reputation; i++; }
        }

        try
        {
            // WriteAllText replaces the whole file on every save.
            File.WriteAllText(SavePath, JsonUtility.ToJson(data));
            Debug.Log("SaveSystem: saved to " + SavePath);
        }
        catch (System.Exception e) { Debug.LogWarning("SaveSystem: save failed: " + e.Message); }
    }

    public void Load()
    {
        // With no save file, the current in-memory state is kept as is.
        if (!File.Exists(SavePath)) return;
        try
        {
            var data = JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath));
            var story = StoryManager.Instance;
            var prog = PlayerProgression.Instance;
            var equip = EquipmentSystem.Instance;
            var fac = FactionSystem.Instance;
            // If parsing gives null, nothing is applied.
            if (data == null) return;

            if (story != null)
            {
                story.CurrentChapter = data.chapter;
                story.CurrentAct = data.act;
                // A missing flags array becomes an empty set. The set object is replaced, not
                // refilled, so code holding the old set will not see the loaded flags.
                story.ActiveFlags = new System.Collections.Generic.HashSet<string>(data.flags ?? new string[0]);
                story.VillageSafety = data.villageSafety;
                story.VillageGrows = data.villageGrows;
                story.VillageDestroyed = data.villageDestroyed;
                story.EvilAwakened = data.evilAwakened;
            }
            if (prog != null)
            {
                // Only the five stats are stored. Skills and xpToNext keep whatever values the
                // component already has.
                prog.level = data.level; prog.xp = data.xp; prog.skillPoints = data.skillPoints;
                prog.stats.strength = data.str; prog.stats.agility = data.agi;
                prog.stats.intelligence = data.int_; prog.stats.endurance = data.end; prog.stats.charisma = data.cha;
            }
            // The inventory is cleared and refilled only when the file holds a list. Without one,
            // the current items, including the starter sword, stay.
            if (equip != null && data.inventory != null)
            {
                equip.Inventory.Clear();
                foreach (var id in data.inventory)
                {
                    var item = ContentManager.Instance?.GetItem(id);
                    if (item != null) equip.Inventory.Add(item);
                }
                // When GetItem returns null, Equip returns at once and that slot keeps its current
                // item. Each successful call raises OnInventoryChanged.
                equip.Equip(ContentManager.Instance?.GetItem(data.equippedWeapon));
                equip.Equip(ContentManager.Instance?.GetItem(data.equippedArmor));
            }
            if (fac != null && data.factionIds != null)
            {
                // The shorter array sets the bound. Saved factions that are not in the current
                // dictionary are skipped, and current factions missing from the file keep their
                // reputation.
                for (int i = 0; i < data.factionIds.Length && i < data.factionReps.Length; i++)
                {
                    if (fac.Factions.ContainsKey(data.factionIds[i]))
                        fac.Factions[data.factionIds[i]].reputation = data.factionReps[i];
                }
            }
            Debug.Log("SaveSystem: loaded " + SavePath);
        }
        catch (System.Exception e) { Debug.LogWarning("SaveSystem: load failed: " + e.Message); }
    }
}
