using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lightweight dialogue engine: when you talk to a character the engine plays a
/// scripted response from their profile based on the story state.
/// Records interactions and opinions per character.
/// </summary>
public class DialogueSystem : MonoBehaviour
{
    public static DialogueSystem Instance { get; private set; }

    /// <summary>characterId -> set of interaction ids for the log</summary>
    public Dictionary<string, HashSet<string>> Interactions = new Dictionary<string, HashSet<string>>();
    /// <summary>characterId -> opinion 0..100 (50 neutral)</summary>
    public Dictionary<string, int> Opinions = new Dictionary<string, int>();
    /// <summary>characterId -> quest ids completed</summary>
    public Dictionary<string, HashSet<string>> CompletedQuests = new Dictionary<string, HashSet<string>>();

    public event Action<string /*name*/, string /*line*/, DialogueChoice[]> OnDialogueStart;
    public event Action OnDialogueEnd;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        // Seeding depends on ContentManager.Instance already being set. Otherwise the dictionaries
        // start empty and entries are created lazily by the Record methods.
        var cm = ContentManager.Instance;
        if (cm)
            foreach (var c in cm.Characters)
            {
                Interactions[c.id] = new HashSet<string>();
                Opinions[c.id] = c.opinionStart;
                CompletedQuests[c.id] = new HashSet<string>();
            }
    }

    public void RecordInteraction(string charId, string interaction)
    {
        if (!Interactions.ContainsKey(charId)) Interactions[charId] = new HashSet<string>();
        Interactions[charId].Add(interaction);
    }

    public void SetOpinion(string charId, int value)
    {
        // Opinions are always stored clamped to 0..100.
        Opinions[charId] = Mathf.Clamp(value, 0, 100);
    }

    public void AdjustOpinion(string charId, int delta)
    {
        // An unseeded character counts as neutral 50. For example, cur 50 with delta +70 gives
        // 120, which is stored as 100.
        int cur = Opinions.ContainsKey(charId) ? Opinions[charId] : 50;
        SetOpinion(charId, cur + delta);
    }

    public void RecordQuest(string charId, string questId)
    {
        if (!CompletedQuests.ContainsKey(charId)) CompletedQuests[charId] = new HashSet<string>();
        CompletedQuests[charId].Add(questId);
    }

    public void StartDialogue(string charId)
    {
        var cm = ContentManager.Instance;
        var sm = StoryManager.Instance;
        var ch = cm?.GetCharacter(charId);
        // An unknown character id starts no dialogue and raises no event.
        if (ch == null) return;

        string line;
        // The exposed-wizard line takes precedence over the "met" greeting. A character not yet
        // seeded in Awake or recorded by RecordInteraction has not been met.
        bool met = Interactions.TryGetValue(charId, out var seen) && seen.Contains("met");
        if (sm != null && sm.HasFlag("wizard_exposed") && charId == "wizard")
            line = "You know... you actually know what I've been doing. Fine. Ask.";
        else if (met)
            line = $"({ch.personality}) I've been expecting you, traveler.";
        else
            line = $"({ch.personality}) {ch.motivation}";

        // Greet is always first and "Part ways" always last. The middle options depend on the
        // "met" interaction and the wizard_exposed flag.
        var opts = new List<DialogueChoice>();
        opts.Add(new DialogueChoice("Greet", "greet", "A polite greeting."));
        if (met)
            opts.Add(new DialogueChoice("Ask about the secret", "ask_secret", "Probe for what they're hiding."));
        if (sm != null && sm.HasFlag("wizard_exposed") && charId == "wizard")
            opts.Add(new DialogueChoice("Confront", "confront", "Hold them to account."));
        opts.Add(new DialogueChoice("Part ways", "end", "End the conversation."));

        OnDialogueStart?.Invoke(ch.name, line, opts.ToArray());
    }

    public void ChooseOption(string charId, string optionId)
    {
        // Every chosen option id, including "end", is recorded before the dialogue ends or
        // redraws.
        RecordInteraction(charId, optionId);
        if (optionId == "end") OnDialogueEnd?.Invoke();
        else StartDialogue(charId); // re-show with updated tree
    }

    public void EndDialogue() => OnDialogueEnd?.Invoke();
}

[Serializable] public class DialogueChoice { public string label; public string id; public string description; public DialogueChoice() { } public DialogueChoice(string l, string i, string d) { label = l; id = i; description = d; } }
