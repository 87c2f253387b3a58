/*
 * Lets the player talk to a villager within interactRadius by pressing E and shows the line on the
 * HUD. When GameManager marks this NPC as the current Talk target, it shows the quest line, may
 * spawn an item and reports the talk so the quest moves on; otherwise it shows a random line.
 * Spawned items are copies of an inactive scene object carrying the requested tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPC : MonoBehaviour
{
    [Header("Dialogue")]
    public string name = "Villager";
    public string[] lines;
    public string questLine;
    public float interactRadius = 2.5f;
    public bool requiresQuest = true;

    [Header("Interactions")]
    public string givesItemTag;

    public bool CanInteract => true;

    void Update()
    {
        // Each NPC reads the key itself, so one press can reach every NPC within range.
        if (Input.GetKeyDown(KeyCode.E)) TryInteract();
    }

    void TryInteract()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (!player) return;
        if (Vector3.Distance(transform.position, player.transform.position) > interactRadius) return;

        var gm = GameManager.Instance;
        // The quest path runs once per step, because OnNPCTalked advances the chain and this NPC
        // stops being the target.
        if (gm != null && gm.IsQuestTarget(gameObject))
        {
            // Falls back to the first of lines, then to "Hello.", when questLine is null or empty.
            ShowText(!string.IsNullOrEmpty(questLine) ? questLine : (lines != null && lines.Length > 0 ? lines[0] : "Hello."));
            if (givesItemTag != null)
            {
                SpawnItem(givesItemTag);
            }
            // Called after the item spawns, so the chain advances last.
            gm.OnNPCTalked(this);
        }
        else
        {
            string line = "Hello, traveler.";
            // Random.Range with int bounds excludes the upper bound, so any index of lines can be
            // picked.
            if (lines != null && lines.Length > 0) line = lines[Random.Range(0, lines.Length)];
            ShowText(line);
        }
    }

    void SpawnItem(string tag)
    {
        var prefab = FindItemPrefab(tag);
        if (prefab != null)
        {
            // The item appears 1.5 units in front of the NPC at a fixed height of 0.5.
            var pos = transform.position + transform.forward * 1.5f;
            pos.y = 0.5f;
            var go = Instantiate(prefab, pos, Quaternion.identity);
            // Ensures the spawned copy can be collected; the copy of an inactive template starts inactive.
            if (go.GetComponent<ItemPickup>() == null) go.AddComponent<ItemPickup>();
            go.SetActive(true);
        }
    }

    GameObject FindItemPrefab(string tag)
    {
        // The true argument includes inactive objects, which are the only ones this search accepts
        // as templates.
        var all = FindObjectsOfType<GameObject>(true);
        foreach (var go in all)
        {
            // Returns the first inactive object with the tag; active objects with the same tag are
            // skipped.
            if (go.tag == tag && !go.activeInHierarchy)
                return go;
        }
        return null;
    }

    void ShowText(string text)
    {
        var hud = HUD.Instance;
        if (hud) hud.ShowDialogue(name, text);
    }
}
