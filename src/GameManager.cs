/*
 * Runs a fixed six-step quest chain and keeps the player's inventory, lives and win/lose state.
 * Game objects report events through the On... methods on the singleton Instance; each checks the
 * current QuestStep's type and target tag and, on a match, adds progress and calls Advance.
 * Advance moves currentStep forward, raises OnQuestChanged and, after the last step, sets gameWon
 * and raises OnGameWon. The player's Health death event is hooked in Awake and leads to a delayed
 * respawn at the start position until lives run out. UI and other listeners follow changes through
 * the C# events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// One step of the quest chain. targetTag is what events are matched against, and the step is done
/// once currentCount reaches requiredCount.
/// </summary>
public class QuestStep
{
    public QuestType type;
    public string title;
    public string description;
    public string targetTag;   // NPC/Enemy tag or item tag
    public string itemTag;
    public int requiredCount;
    public int currentCount;
    public Vector3 reachPoint;
    public float reachRadius = 3f;

    public QuestStep(QuestType t, string title, string desc, string tag, int count)
    {
        type = t; this.title = title; description = desc; targetTag = tag; requiredCount = count; currentCount = 0;
    }
    /// <summary>
    /// Progress is capped at requiredCount: with 5 required and 4 done, Progress(3) gives 5, not 7.
    /// </summary>
    public void Progress(int amount = 1) { currentCount = Mathf.Min(requiredCount, currentCount + amount); }
    public bool IsComplete => currentCount >= requiredCount;
}

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("Quest chain (built in Awake)")]
    public List<QuestStep> quest = new List<QuestStep>();
    /// <summary>
    /// Index into quest. When it equals quest.Count, CurrentQuest is null and every quest handler
    /// does nothing.
    /// </summary>
    public int currentStep;

    [Header("Inventory")]
    public int coins;
    public bool hasKey;
    public bool hasRelic;

    [Header("Player")]
    public Transform player;
    public Vector3 respawnPoint;
    public int maxLives = 3;
    public int lives;

    [Header("State")]
    public bool gameWon;
    public bool gameLost;
    public bool gateOpen;

    public event System.Action OnQuestChanged;
    public event System.Action OnInventoryChanged;
    public event System.Action OnPlayerDied;
    public event System.Action OnGameWon;
    public event System.Action OnGameLost;

    void Awake()
    {
        // A second GameManager destroys its own object, so the first instance stays the one that
        // Instance points to.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        BuildQuest();
        lives = maxLives;
        var pgo = GameObject.FindGameObjectWithTag("Player");
        // The player respawns where it stood when the scene started, and its death costs a life.
        if (pgo) { player = pgo.transform; respawnPoint = pgo.transform.position; }
        var hp = player ? player.GetComponentInParent<Health>() : null;
        // The handler ignores which Health died, since only the player's Health is subscribed
        // here.
        if (hp) hp.OnDied += h => OnPlayerDeath();
    }

    void BuildQuest()
    {
        quest.Clear();
        quest.Add(new QuestStep(QuestType.Talk, "Seek the Wizard", "The village wizard knows of a lost relic. Find him.", "Wizard", 1));
        quest.Add(new QuestStep(QuestType.Collect, "Gather Gold", "Collect 5 gold coins to prove your worth.", "Coin", 5));
        quest.Add(new QuestStep(QuestType.Defeat, "Clear the Goblins", "Defeat 3 goblins terrorizing the village.", "Goblin", 3));
        quest.Add(new QuestStep(QuestType.Talk, "The Blacksmith's Key", "Show the blacksmith your coins. He will give you the gate key.", "Blacksmith", 1));
        quest.Add(new QuestStep(QuestType.Reach, "Open the Gate", "Reach the gate and open it with the key.", "Gate", 1));
        quest.Add(new QuestStep(QuestType.Reach, "The Lost Relic", "Find the lost relic beyond the gate.", "Relic", 1));
    }

    /// <summary>
    /// Returns null once the chain has been walked past its end.
    /// </summary>
    public QuestStep CurrentQuest => currentStep < quest.Count ? quest[currentStep] : null;

    public bool IsQuestTarget(GameObject go)
    {
        var q = CurrentQuest;
        if (q == null) return false;
        // Only Talk steps mark an NPC as a target, and the tag compared is the GameObject's tag.
        return q.type == QuestType.Talk && go.tag == q.targetTag;
    }

    public void OnNPCTalked(NPC npc)
    {
        var q = CurrentQuest; if (q == null) return;
        if (q.type == QuestType.Talk && npc.tag == q.targetTag)
        {
            // Talking to the blacksmith during its Talk step also grants the key that the later
            // gate step checks.
            if (npc.tag == "Blacksmith") hasKey = true;
            q.Progress();
            Advance();
        }
    }

    public void OnItemPicked(ItemPickup item)
    {
        string tag = item.itemTag;
        // Inventory changes happen for every pickup, whether or not it matches the current quest
        // step.
        if (tag == "Coin") coins++;
        else if (tag == "Key") hasKey = true;
        else if (tag == "Relic") hasRelic = true;
        else if (tag == "Health")
        {
            var hp = player != null ? player.GetComponentInParent<Health>() : null;
            // A health pickup heals the player by a fixed 25, capped at maxHealth by Health.Heal.
            if (hp) hp.Heal(25);
        }
        OnInventoryChanged?.Invoke();

        var q = CurrentQuest; if (q == null) return;
        // Collect steps advance only once the count is full; partial progress just raises
        // OnQuestChanged for the UI.
        if (q.type == QuestType.Collect && tag == q.targetTag)
        {
            q.Progress();
            if (q.IsComplete) Advance();
            else OnQuestChanged?.Invoke();
        }
        else if (q.type == QuestType.Reach && tag == q.targetTag && tag == "Relic")
        {
            q.Progress();
            Advance();
        }
    }

    public void OnEnemyKilled(GameObject enemy)
    {
        var q = CurrentQuest; if (q == null) return;
        if (q.type == QuestType.Defeat && enemy.tag == q.targetTag)
        {
            q.Progress();
            if (q.IsComplete) Advance();
            else OnQuestChanged?.Invoke();
        }
    }

    public void OnPlayerReached(string tag)
    {
        var q = CurrentQuest; if (q == null) return;
        if (q.type == QuestType.Reach && tag == q.targetTag)
        {
            if (tag == "Gate")
            {
                // Without the key the step gets no progress, so the player can come back after
                // getting the key.
                if (hasKey) { gateOpen = true; OpenGate(); }
                else return;
            }
            q.Progress();
            Advance();
        }
    }

    /// <summary>
    /// OnQuestChanged is raised before OnGameWon, so listeners see a null CurrentQuest on the final
    /// change.
    /// </summary>
    void Advance()
    {
        currentStep++;
        OnQuestChanged?.Invoke();
        if (currentStep >= quest.Count)
        {
            gameWon = true;
            OnGameWon?.Invoke();
        }
    }

    void OpenGate()
    {
        var gate = GameObject.FindGameObjectWithTag("Gate");
        if (gate)
        {
            // disable collider so player can pass
            var col = gate.GetComponent<Collider>();
            if (col) col.enabled = false;
            StartCoroutine(RaiseGate(gate.transform));
        }
    }

    /// <summary>
    /// Raises the gate 4 units over 1.5 s; Vector3.Lerp clamps its factor, so the last frame stops
    /// exactly at end.
    /// </summary>
    System.Collections.IEnumerator RaiseGate(Transform gate)
    {
        Vector3 start = gate.position;
        Vector3 end = start + Vector3.up * 4f;
        float t = 0f;
        while (t < 1.5f)
        {
            t += Time.deltaTime;
            gate.position = Vector3.Lerp(start, end, t / 1.5f);
            yield return null;
        }
    }

    public void OnPlayerDeath()
    {
        // With maxLives 3, the first two deaths respawn the player and the third sets gameLost.
        lives--;
        OnPlayerDied?.Invoke();
        if (lives <= 0)
        {
            gameLost = true;
            OnGameLost?.Invoke();
        }
        else
        {
            StartCoroutine(Respawn());
        }
    }

    System.Collections.IEnumerator Respawn()
    {
        // After a 1.5 s pause the player is moved back and Health.Respawn restores full health,
        // collider and physics.
        yield return new WaitForSeconds(1.5f);
        if (player)
        {
            player.position = respawnPoint;
            var hp = player.GetComponentInParent<Health>();
            if (hp) hp.Respawn();
        }
    }

    public void Restart()
    {
        // Reloads the scene at build index 0, which recreates the manager and the quest from
        // scratch.
        SceneManager.LoadScene(0);
    }
}
