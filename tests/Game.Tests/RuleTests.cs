/*
 * Checks the rules beneath play by calling the game's singletons directly after Scene.Start. The
 * inputs are edge cases: quest steps out of order, fractional or excess damage, exact XP and
 * reputation thresholds, unknown ids, and missing or broken content and save files. For the file
 * cases, Scene.Start is given a temporary save folder or content root. The failure shows in the
 * messages that Scene.Log captures. Many expected numbers are the sums that the steps before them
 * produce.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void QuestStepsCountOnlyInOrderAndProgressIsClamped()
    {
        var gm = Scene.Start();
        // A coin is still collected on step 0. Killing a goblin, bringing the key to the gate and
        // visiting the blacksmith all count for nothing until their own step is current.
        Scene.PlaceAt(new Vector3(6, 0, 1));
        Engine.Press(KeyCode.E);
        Engine.Run(0.5f);
        Assert.Equal(1, gm.coins);
        GameObject.Find("Goblin0").GetComponent<Health>().TakeDamage(100, Vector3.zero);
        gm.hasKey = true;
        Scene.PlaceAt(new Vector3(0, 0, 55));
        Engine.Hold(0.4f, KeyCode.W);
        Assert.False(gm.gateOpen);
        Scene.PlaceAt(new Vector3(-8, 0, 8));
        Engine.Press(KeyCode.E);
        Assert.Null(GameObject.FindGameObjectWithTag("Key"));
        Assert.Equal(0, gm.currentStep);
        Assert.Equal(0, gm.quest[1].currentCount);
        Assert.Equal(0, gm.quest[2].currentCount);
        // Step 1's count clamps at its target, so 7 gives 5.
        gm.quest[1].Progress(7);
        Assert.Equal(5, gm.quest[1].currentCount);
    }

    [Fact]
    public void AHitGoblinChasesBeyondItsRangeReturnsToPatrolFarAwayAndStaysDead()
    {
        Scene.Start();
        GameObject.Find("Goblin0").SetActive(false);
        GameObject.Find("Goblin2").SetActive(false);
        var goblin = GameObject.Find("Goblin1");
        // Goblin1 is alone, and the player at z 25 is outside its range. A hit that carries the
        // player's position makes the goblin chase below z 35.
        Scene.PlaceAt(new Vector3(0, 0, 25));
        Engine.Run(0.5f);
        goblin.GetComponent<EnemyAI>().TakeDamage(10, Scene.Player.position);
        Engine.Run(2);
        Assert.True(goblin.transform.position.z < 35);
        // With the player far back at z -10, the goblin returns to its patrol and moves more than
        // 2 back up z within 3 seconds.
        Scene.PlaceAt(new Vector3(0, 0, -10));
        var far = goblin.transform.position.z;
        Engine.Run(3);
        Assert.True(goblin.transform.position.z > far + 2);

        goblin.GetComponent<Health>().TakeDamage(100, Vector3.zero);
        // A dead goblin next to the player stays put in x and z and deals no damage.
        Scene.PlaceAt(goblin.transform.position + new Vector3(0, -1, -1));
        var still = goblin.transform.position;
        Engine.Run(1.4f);
        Assert.Equal(new Vector3(still.x, 0, still.z), Vector3.Scale(goblin.transform.position, new Vector3(1, 0, 1)));
        Assert.Equal(100, Scene.PlayerHealth.health);
    }

    [Fact]
    public void HealthTruncatesDamageClampsHealingAndDiesOnce()
    {
        var gm = Scene.Start();
        var health = Scene.PlayerHealth;
        // 10.9 damage counts as 10.
        health.TakeDamage(10.9f, Vector3.zero);
        Assert.Equal(90, health.health);
        health.Heal(50);
        Assert.Equal(100, health.health);
        int deaths = 0;
        health.OnDied += h => deaths++;
        // Two lethal hits raise OnDied once and cost one life (3 to 2). Healing after death leaves
        // health at 0.
        health.TakeDamage(150, Vector3.zero);
        health.TakeDamage(150, Vector3.zero);
        health.Heal(30);
        Assert.Equal((1, 0, 2), (deaths, health.health, gm.lives));
    }

    [Fact]
    public void ExperienceCrossesExactThresholdsAndUnknownOrUnaffordableSkillsCostNothing()
    {
        Scene.Start();
        var progression = PlayerProgression.Instance;
        // 99 XP stays at level 1, and 1 more reaches exactly 100. The level-up then zeroes xp,
        // sets the next threshold to 140 and gives 2 points.
        progression.GainXP(99);
        Assert.Equal(1, progression.level);
        progression.GainXP(1);
        Assert.Equal((2, 0, 140, 2), (progression.level, progression.xp, progression.xpToNext, progression.skillPoints));
        // The unknown skill costs no point. With 2 points, magic ends at 3, so it began at 1, and
        // the third call with no points left changes nothing.
        progression.AssignSkillPoint("flying");
        Assert.Equal(2, progression.skillPoints);
        progression.AssignSkillPoint("magic");
        progression.AssignSkillPoint("magic");
        progression.AssignSkillPoint("magic");
        Assert.Equal((3, 0), (progression.skills.magic, progression.skillPoints));
    }

    [Fact]
    public void HostilityChangesOnlyAtMinusFiftyAndFiftyAndUnknownFactionsAreNeutral()
    {
        Scene.Start();
        var factions = FactionSystem.Instance;
        var changes = new List<(string, bool)>();
        factions.OnHostilityChanged += (id, hostile) => changes.Add((id, hostile));
        // The clan is still hostile after +109 and turns friendly with +1 more. Kingdom's -50
        // makes it hostile, and each change raises one event.
        factions.ModifyReputation("goblin_clan", 109);
        Assert.True(factions.IsHostile("goblin_clan"));
        factions.ModifyReputation("goblin_clan", 1);
        factions.ModifyReputation("kingdom", -50);
        Assert.Equal(new[] { ("goblin_clan", false), ("kingdom", true) }, changes);
        // An unknown faction reads 0 and neutral. Its quest reward adds nothing, so the inventory
        // still holds its single starting item.
        factions.ModifyReputation("nobody", 10);
        factions.CompleteFactionQuest("nobody", "seek_wizard");
        Assert.Equal((0, false), (factions.GetReputation("nobody"), factions.IsHostile("nobody")));
        Assert.Single(EquipmentSystem.Instance.Inventory);
    }

    [Fact]
    public void EndingsFollowTheirPrecedence()
    {
        Scene.Start();
        var endings = EndingSystem.Instance;
        var factions = FactionSystem.Instance;
        var story = StoryManager.Instance;
        // Kingdom 30 with the relic and parley flags gives The Forgotten Kingdom. Order_light
        // needs the full +20 before The Sacrifice wins. Shadow reputation then gives The Betrayer,
        // and the exposed flag gives The Hidden Truth, each outranking the ones before it.
        factions.ModifyReputation("kingdom", 30);
        story.SetFlag("relic_found");
        story.SetFlag("clan_parley");
        var seen = new List<string>();
        endings.OnEndingDetermined += (name, epilogue) => seen.Add(name);
        endings.DetermineEnding();
        factions.ModifyReputation("order_light", 19);
        endings.DetermineEnding();
        factions.ModifyReputation("order_light", 1);
        endings.DetermineEnding();
        factions.ModifyReputation("shadow_brotherhood", 30);
        endings.DetermineEnding();
        story.SetFlag("wizard_exposed");
        endings.DetermineEnding();
        Assert.Equal(new[] { "The Forgotten Kingdom", "The Forgotten Kingdom", "The Sacrifice", "The Betrayer", "The Hidden Truth" }, seen);
    }

    [Fact]
    public void ADoneQuestDoesNotRestartAndAnUnknownSolutionStillCompletesWithoutItsEvent()
    {
        Scene.Start();
        var quests = QuestManager.Instance;
        int started = 0, solutions = 0;
        quests.OnQuestStarted += q => started++;
        quests.OnSolutionChosen += (q, o) => solutions++;
        // An unknown quest and a second start of a running quest both raise nothing, so only one
        // start is counted.
        quests.StartQuest("no_such_quest");
        quests.StartQuest("lost_relic");
        quests.StartQuest("lost_relic");
        quests.CompleteObjective("lost_relic", "open_gate");
        Assert.True(quests.IsActive("lost_relic"));
        quests.CompleteObjective("lost_relic", "take_relic");
        // The quest ends at level 2 with 50 XP over. A restart of the finished quest leaves it
        // inactive.
        quests.CompleteQuest("lost_relic");
        quests.StartQuest("lost_relic");
        Assert.Equal((1, false, 2, 50), (started, quests.IsActive("lost_relic"), PlayerProgression.Instance.level, PlayerProgression.Instance.xp));

        quests.StartQuest("wizard_secret");
        quests.CompleteObjective("wizard_secret", "read_relic_clue");
        Assert.False(quests.IsComplete("wizard_secret"));
        // An unknown solution still completes the quest but does not raise OnSolutionChosen.
        quests.StartQuest("goblin_parley");
        quests.ChooseSolution("goblin_parley", "bribe");
        Assert.Equal((true, 0), (quests.IsComplete("goblin_parley"), solutions));
    }

    [Fact]
    public void ContentLoadsWhatItCanWithAFileMissingOrBrokenAndNothingWithoutItsFolder()
    {
        var root = Directory.CreateTempSubdirectory("game-content").FullName;
        Directory.CreateDirectory(Path.Combine(root, "content"));
        // Only items.json is valid, so its 7 items load, while the broken quests.json is logged
        // and skipped. The starting sword is still equipped.
        File.Copy(Path.Combine(Scene.Content, "content", "items.json"), Path.Combine(root, "content", "items.json"));
        File.WriteAllText(Path.Combine(root, "content", "quests.json"), "{ \"quests\": [");
        var log = Scene.Log(() => Scene.Start(content: root));
        var content = ContentManager.Instance;
        Assert.Contains("ContentManager: failed to load quests.json", log);
        Assert.True(content.Loaded);
        Assert.Equal((7, 0, 0, 0), (content.Items.Count, content.Quests.Count, content.Characters.Count, content.Endings.Count));
        Assert.Equal("sword_iron", EquipmentSystem.Instance.EquippedWeapon.id);
        // With no endings loaded, DetermineEnding picks none and sets no flag.
        EndingSystem.Instance.DetermineEnding();
        Assert.Null(EndingSystem.Instance.DeterminedEnding);
        Assert.False(StoryManager.Instance.HasFlag("ending_determined"));

        // Without the folder, nothing loads and no weapon is equipped.
        log = Scene.Log(() => Scene.Start(content: Path.Combine(root, "missing")));
        Assert.Contains("ContentManager: content dir not found", log);
        Assert.False(ContentManager.Instance.Loaded);
        Assert.Null(EquipmentSystem.Instance.EquippedWeapon);
    }

    [Fact]
    public void WithoutASaveTheGameStartsFreshAndABrokenSaveChangesNothing()
    {
        var folder = Directory.CreateTempSubdirectory("game-save").FullName;
        // An empty save folder logs nothing from SaveSystem.
        var log = Scene.Log(() => Scene.Start(folder));
        Assert.DoesNotContain("SaveSystem", log);
        File.WriteAllText(Path.Combine(folder, "save.json"), "{ \"level\": ");
        // A broken save is logged, and the game keeps level 1, chapter 1 and the sword.
        log = Scene.Log(() => Scene.Start(folder));
        Assert.Contains("SaveSystem: load failed", log);
        Assert.Equal((1, 1), (PlayerProgression.Instance.level, StoryManager.Instance.CurrentChapter));
        Assert.Equal("sword_iron", EquipmentSystem.Instance.EquippedWeapon.id);
    }

    [Fact]
    public void ChaptersMapToActsAndTheDestroyedVillageStaysDestroyed()
    {
        Scene.Start();
        var story = StoryManager.Instance;
        var acts = new List<int>();
        // Chapters 2 to 6 are act 1, 7 to 11 act 2, 12 to 15 act 3 and 16 act 4.
        for (int chapter = 2; chapter <= 16; chapter++) { story.AdvanceChapter(); acts.Add(story.CurrentAct); }
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3, 3, 4 }, acts);
        story.ModifyVillageSafety(-100);
        Assert.True(story.VillageDestroyed);
        // Safety climbs back to 100, but the village stays destroyed.
        story.ModifyVillageSafety(90);
        story.GrowVillage();
        Assert.Equal((100, true), (story.VillageSafety, story.VillageDestroyed));
    }

    [Fact]
    public void DialogueIgnoresUnknownCharactersClampsOpinionsAndOpensUpWithWhatIsKnown()
    {
        Scene.Start();
        var dialogue = DialogueSystem.Instance;
        var lines = new List<string>();
        System.Action<string, string, DialogueChoice[]> record = (name, line, choices) => lines.Add(line + " | " + string.Join(", ", System.Array.ConvertAll(choices, c => c.label)));
        dialogue.OnDialogueStart += record;
        dialogue.StartDialogue("nobody");
        Assert.Empty(lines);
        // Opinions clamp to 0 to 100. A new character starts at 50, so the stranger's -10 gives
        // 40.
        dialogue.AdjustOpinion("wizard", 70);
        Assert.Equal(100, dialogue.Opinions["wizard"]);
        dialogue.SetOpinion("wizard", -5);
        Assert.Equal(0, dialogue.Opinions["wizard"]);
        dialogue.AdjustOpinion("stranger", -10);
        Assert.Equal(40, dialogue.Opinions["stranger"]);

        // A recorded meeting adds the secret choice, and the wizard_exposed flag adds Confront.
        dialogue.RecordInteraction("blacksmith", "met");
        dialogue.StartDialogue("blacksmith");
        StoryManager.Instance.SetFlag("wizard_exposed");
        dialogue.StartDialogue("wizard");
        Assert.Equal(new[] {
            "(Gruff) I've been expecting you, traveler. | Greet, Ask about the secret, Part ways",
            "You know... you actually know what I've been doing. Fine. Ask. | Greet, Confront, Part ways" }, lines);

        // Woken before the content, it seeds no one, and a first talk still opens.
        Object.Destroy(dialogue.gameObject);
        Object.Destroy(ContentManager.Instance.gameObject);
        Engine.Frame();
        var early = new GameObject("EarlyDialogue", typeof(DialogueSystem)).GetComponent<DialogueSystem>();
        new GameObject("LateContent", typeof(ContentManager));
        early.OnDialogueStart += record;
        early.StartDialogue("blacksmith");
        // With no character data available at its start, the blacksmith offers only Greet and Part
        // ways.
        Assert.EndsWith("| Greet, Part ways", lines[^1]);
    }

    [Fact]
    public void OnlyConsumablesAreUsedAndEachUseTakesOne()
    {
        Scene.Start();
        var equipment = EquipmentSystem.Instance;
        // Using the sword is ignored. Equipping a potion fills neither slot, and one use of the
        // two potions leaves one.
        equipment.UseConsumable("sword_iron");
        equipment.AddItem("potion_health");
        equipment.AddItem("potion_health");
        equipment.Equip(ContentManager.Instance.GetItem("potion_health"));
        equipment.UseConsumable("potion_health");
        Assert.Equal(new[] { "sword_iron", "potion_health" }, equipment.Inventory.ConvertAll(i => i.id));
        Assert.Equal("sword_iron", equipment.EquippedWeapon.id);
        Assert.Null(equipment.EquippedArmor);
    }
}
