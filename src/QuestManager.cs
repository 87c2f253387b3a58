/*
 * Starts, tracks and finishes quests whose definitions come from ContentManager. A running quest
 * lives in Active with its reported objectives. Finishing it marks it complete, records its id in
 * Completed, grants XP through PlayerProgression, sets its flags on StoryManager and starts the
 * quest named in next. Finished quests stay in the Active list, so IsActive reads the active field
 * rather than list membership.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuestManager : MonoBehaviour
{
    public static QuestManager Instance { get; private set; }

    public class ActiveQuest
    {
        public QuestDef def;
        public List<string> completedObjectives = new List<string>();
        public string chosenSolution;
        public bool active;
        public bool complete;
    }

    public List<ActiveQuest> Active = new List<ActiveQuest>();
    public HashSet<string> Completed = new HashSet<string>();
    public HashSet<string> Failed = new HashSet<string>();

    public event System.Action<QuestDef> OnQuestStarted;
    public event System.Action<QuestDef> OnQuestCompleted;
    public event System.Action<QuestDef, string> OnSolutionChosen;

    void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
    }

    public void StartQuest(string questId)
    {
        var def = ContentManager.Instance?.GetQuest(questId);
        if (def == null) return;
        // Ids in either set can never be started again, and a quest already in Active is not added
        // twice.
        if (Completed.Contains(questId) || Failed.Contains(questId)) return;
        if (Active.Find(a => a.def.id == questId) != null) return;

        var q = new ActiveQuest { def = def, active = true };
        Active.Add(q);
        OnQuestStarted?.Invoke(def);

        // Flags are set here and again on completion. StoryManager ignores flags it already holds,
        // so the second pass raises no events for these.
        if (def.flags != null)
        {
            var story = StoryManager.Instance;
            if (story)
                foreach (var f in def.flags) story.SetFlag(f);
        }
    }

    public void CompleteObjective(string questId, string objective)
    {
        var aq = Active.Find(a => a.def.id == questId);
        if (aq == null) return;
        // Repeated reports are ignored. Names not listed in the definition are still stored but
        // never count toward completion.
        if (!aq.completedObjectives.Contains(objective)) aq.completedObjectives.Add(objective);

        // Example: with objectives a and b, the quest completes on the call that reports the
        // second one. A quest with no objectives never completes here and needs ChooseSolution or
        // CompleteQuest.
        if (aq.def.objectives != null && aq.def.objectives.Count > 0 &&
            aq.def.objectives.All(o => aq.completedObjectives.Contains(o)))
        {
            CompleteQuest(questId);
        }
    }

    public void ChooseSolution(string questId, string solutionId)
    {
        var aq = Active.Find(a => a.def.id == questId);
        if (aq == null) return;
        aq.chosenSolution = solutionId;

        // An id with no matching solution is still stored and still completes the quest, only
        // without raising OnSolutionChosen.
        var solution = aq.def.solutions.Find(s => s.id == solutionId);
        if (solution != null)
        {
            OnSolutionChosen?.Invoke(aq.def, solution.outcome);
        }
        CompleteQuest(questId);
    }

    public void CompleteQuest(string questId)
    {
        var aq = Active.Find(a => a.def.id == questId);
        // The complete guard makes repeat calls do nothing, so the reward and the chain run once.
        if (aq == null || aq.complete) return;
        aq.complete = true;
        aq.active = false;
        Completed.Add(questId);
        OnQuestCompleted?.Invoke(aq.def);

        // reward
        var prog = PlayerProgression.Instance;
        // GainXP can fire level-up events before the flags below are set, so listeners see them in
        // that order.
        if (prog != null && aq.def.reward > 0) prog.GainXP(aq.def.reward);

        // flags
        if (aq.def.flags != null)
        {
            var story = StoryManager.Instance;
            if (story)
                foreach (var f in aq.def.flags) story.SetFlag(f);
        }

        // chain
        if (aq.def.next != null) StartQuest(aq.def.next);
    }

    public bool IsComplete(string questId) => Completed.Contains(questId);
    /// <summary>
    /// Unknown ids give false.
    /// </summary>
    public bool IsActive(string questId) => Active.Find(a => a.def.id == questId)?.active ?? false;
}
