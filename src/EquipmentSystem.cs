/*
 * Holds the player's item list and the weapon and armour slots, turning item ids into ItemDef
 * objects through ContentManager. OnInventoryChanged is raised after each successful add, each
 * equip and each consumable use. The damage and defence totals add the equipped item's value to
 * the PlayerProgression bonuses when that instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentSystem : MonoBehaviour
{
    public static EquipmentSystem Instance { get; private set; }

    public ItemDef EquippedWeapon;
    public ItemDef EquippedArmor;
    public List<ItemDef> Inventory = new List<ItemDef>();

    public event System.Action OnInventoryChanged;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        // starter
        var sword = ContentManager.Instance?.GetItem("sword_iron");
        // The starter sword needs ContentManager to be ready during this Awake; if GetItem returns
        // null the player starts with nothing.
        if (sword != null) { Inventory.Add(sword); Equip(sword); }
    }

    public void AddItem(string itemId)
    {
        var item = ContentManager.Instance?.GetItem(itemId);
        if (item != null) { Inventory.Add(item); OnInventoryChanged?.Invoke(); }
    }

    public void Equip(ItemDef item)
    {
        if (item == null) return;
        // An item whose type is neither weapon nor armor leaves both slots unchanged, but the
        // event below still fires.
        if (item.type == "weapon") EquippedWeapon = item;
        else if (item.type == "armor") EquippedArmor = item;
        OnInventoryChanged?.Invoke();
    }

    /// <summary>
    /// Example: a weapon with damage 10 plus the default bonus of strength 5 and swordsmanship 1
    /// gives 16.
    /// </summary>
    public int TotalDamage => (EquippedWeapon != null ? EquippedWeapon.damage : 0) +
        (PlayerProgression.Instance != null ? PlayerProgression.Instance.DamageBonus : 0);
    public int TotalDefense => (EquippedArmor != null ? EquippedArmor.defense : 0) +
        (PlayerProgression.Instance != null ? PlayerProgression.Instance.DefenseBonus : 0);

    public bool HasItem(string itemId) => Inventory.Exists(i => i.id == itemId);

    public void UseConsumable(string itemId)
    {
        var item = ContentManager.Instance?.GetItem(itemId);
        if (item == null || item.type != "consumable") return;
        if (item.heal > 0)
        {
            // GetComponentInParent also searches parents of the tagged object. With no
            // Player-tagged object or no Health, the heal is skipped but a copy is still removed
            // below.
            var health = GameObject.FindGameObjectWithTag("Player")?.GetComponentInParent<Health>();
            if (health) health.Heal(item.heal);
        }
        // Only the first matching entry is removed, so three identical potions leave two.
        int index = Inventory.FindIndex(i => i.id == itemId);
        if (index >= 0) Inventory.RemoveAt(index);
        OnInventoryChanged?.Invoke();
    }
}
