/*
 * Drives the game's singleton systems through their public calls after a fresh Scene.Start in each
 * test, then checks the results through instance properties, the on-screen Text and subscribed
 * events. Each Start loads scene 0 anew with saves in a new temporary folder, so starting values
 * such as village safety or level come from the content and the initial state. The save test alone
 * passes one folder to two Starts, so the second load reads what the first saved. Quest rewards
 * feed XP, and XP feeds levels and skill points, so several expected numbers are sums across
 * systems.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The jobs that other scripts reach through public calls on the scene GameBootstrap builds.</summary>
public class SystemsTests
{
    [Fact]
    public void StartDialogueOpensThePanelWhereKeysAndClicksChooseAndClose()
    {
        Scene.Start();
        var dialogue = DialogueSystem.Instance;
        dialogue.StartDialogue("wizard");
        Engine.Frame();
        Assert.Contains("Wizard\n(Cryptic) A relic lies lost beyond the gate. Find it before others do.\n1. Greet\n2. Part ways", Scene.Screen);
        // Clicking Choice2 is expected to report false at this point, even though the panel lists
        // a second choice.
        Assert.False(Engine.Click("Choice2"));
        Engine.Press(KeyCode.Alpha1);
        Assert.Contains("greet", dialogue.Interactions["wizard"]);
        // After choosing Greet with the 1 key the panel is still open, and a click on Choice1 then
        // records "end" and closes it.
        Assert.Contains("2. Part ways", Scene.Screen);
        Assert.True(Engine.Click("Choice1"));
        Assert.Contains("end", dialogue.Interactions["wizard"]);
        Assert.DoesNotContain("1. Greet", Scene.Screen);

        dialogue.StartDialogue("blacksmith");
        // Pressing E while the blacksmith's dialogue is open is expected to close the panel with
        // no choice made.
        Engine.Press(KeyCode.E);
        Assert.DoesNotContain("1. Greet", Scene.Screen);
        dialogue.AdjustOpinion("blacksmith", 5);
        // The +5 must land on 55, so the blacksmith's opinion is expected to be 50 before this
        // call.
        Assert.Equal(55, dialogue.Opinions["blacksmith"]);
    }

    [Fact]
    public void TheSevenContentFilesLoadAndEachLookupFindsItsEntry()
    {
        Scene.Start();
        var content = ContentManager.Instance;
        Assert.True(content.Loaded);
        Assert.Equal("The Lost Relic of Holloway", content.Title);
        Assert.Equal(4, content.Acts.Count);
        Assert.Contains("clan_parley", content.StoryFlags);
        Assert.Equal(2, content.Lore.Count);
        Assert.Equal(60, content.GetCharacter("wizard").opinionStart);
        Assert.Equal("Gruff", content.GetCharacter("blacksmith").personality);
        var goblins = content.GetQuest("clear_goblins");
        // The tuple checks reward, follow-up quest and objective count together, so one failure
        // shows all three values.
        Assert.Equal((100, "lost_relic", 3), (goblins.reward, goblins.next, goblins.objectives.Count));
        Assert.Equal("fight", content.GetQuest("goblin_parley").solutions[1].id);
        Assert.Equal(25, content.GetItem("potion_health").heal);
        Assert.Equal(3, content.GetLocation("abandoned_mine").features.Count);
        Assert.Equal("Hostile", content.GetFaction("goblin_clan").relationship);
        Assert.Equal("shadow_dagger", content.GetFaction("shadow_brotherhood").rewards[0]);
        Assert.Equal("The Forgotten Kingdom", content.GetEnding("forgotten_kingdom").name);
        // An unknown id yields null rather than throwing.
        Assert.Null(content.GetItem("no_such_item"));
    }

    [Fact]
    public void TheStoryKeepsFlagsChaptersAndTheVillageState()
    {
        Scene.Start();
        var story = StoryManager.Instance;
        var flags = new List<string>();
        story.OnFlagSet += flags.Add;
        story.SetFlag("relic_found");
        // Setting the same flag twice must raise OnFlagSet only once, which is what the
        // single-entry list checks.
        story.SetFlag("relic_found");
        Assert.True(story.HasFlag("relic_found"));
        Assert.Equal(new[] { "relic_found" }, flags);
        for (int i = 0; i < 6; i++) story.AdvanceChapter();
        // Six advances from chapter 1 reach chapter 7, which the content places in act 2.
        Assert.Equal((7, 2), (story.CurrentChapter, story.CurrentAct));
        story.ModifyVillageSafety(-20);
        Assert.Equal(30, story.VillageSafety);
        story.GrowVillage();
        // Safety starts at 50, so −20 gives 30, and GrowVillage is expected to bring it back to 50
        // and mark the village as growing.
        Assert.Equal((50, true), (story.VillageSafety, story.VillageGrows));
    }

    [Fact]
    public void QuestsStartCompleteRewardSetFlagsAndChain()
    {
        Scene.Start();
        var quests = QuestManager.Instance;
        var story = StoryManager.Instance;
        quests.StartQuest("seek_wizard");
        Assert.True(quests.IsActive("seek_wizard"));
        quests.CompleteObjective("seek_wizard", "talk_wizard");
        Assert.True(quests.IsComplete("seek_wizard"));
        // The 50 XP here comes only from seek_wizard's reward, and completing it also starts
        // clear_goblins.
        Assert.Equal(50, PlayerProgression.Instance.xp);
        Assert.True(quests.IsActive("clear_goblins"));
        Assert.True(story.HasFlag("goblins_cleared"));

        string outcome = null;
        quests.OnSolutionChosen += (quest, o) => outcome = o;
        quests.StartQuest("goblin_parley");
        quests.ChooseSolution("goblin_parley", "parley");
        Assert.Equal("The clan agrees to leave Holloway in peace.", outcome);
        Assert.True(quests.IsComplete("goblin_parley"));
        Assert.True(story.HasFlag("clan_parley"));
        // XP goes from 50 to 130 with the parley's reward. That crosses the 100 needed for level 2
        // and leaves 30.
        Assert.Equal((2, 30), (PlayerProgression.Instance.level, PlayerProgression.Instance.xp));
    }

    [Fact]
    public void FactionsKeepReputationAndHostilityAndAFactionQuestGrantsItsRewards()
    {
        Scene.Start();
        var factions = FactionSystem.Instance;
        Assert.True(factions.IsHostile("goblin_clan"));
        Assert.False(factions.IsHostile("kingdom"));
        factions.CompleteFactionQuest("kingdom", "clear_goblins");
        // Reputation starts at zero here, so 20 is the whole gain from one faction quest, and the
        // kingdom_shield reward goes into the inventory.
        Assert.Equal(20, factions.GetReputation("kingdom"));
        Assert.Contains("clear_goblins", factions.Factions["kingdom"].completedQuests);
        Assert.True(EquipmentSystem.Instance.HasItem("kingdom_shield"));
    }

    [Fact]
    public void TheEarnedEndingAndItsEpilogueAreDetermined()
    {
        Scene.Start();
        var endings = EndingSystem.Instance;
        var story = StoryManager.Instance;
        endings.DetermineEnding();
        // With no flags set, the fallback ending is chosen.
        Assert.Equal("The Hero of Holloway", endings.DeterminedEnding);
        foreach (var flag in new[] { "wizard_exposed", "relic_found", "clan_parley" }) story.SetFlag(flag);
        string shown = null;
        // The handler is added only after the first DetermineEnding, so only the second call is
        // captured.
        endings.OnEndingDetermined += (name, epilogue) => shown = name + ": " + epilogue;
        endings.DetermineEnding();
        Assert.Equal("The Hidden Truth: You speak the name, and the Heart is free at last.", shown);
        Assert.True(story.HasFlag("ending_determined"));
    }

    [Fact]
    public void ASaveLoadsBackStoryProgressionInventoryEquipmentAndReputations()
    {
        var folder = System.IO.Directory.CreateTempSubdirectory("game-save").FullName;
        Scene.Start(folder);
        StoryManager.Instance.SetFlag("relic_found");
        StoryManager.Instance.AdvanceChapter();
        StoryManager.Instance.ModifyVillageSafety(-10);
        PlayerProgression.Instance.GainXP(120);
        PlayerProgression.Instance.AssignSkillPoint("strength");
        var equipment = EquipmentSystem.Instance;
        equipment.AddItem("armor_leather");
        equipment.Equip(ContentManager.Instance.GetItem("armor_leather"));
        FactionSystem.Instance.ModifyReputation("kingdom", 35);
        SaveSystem.Instance.Save();

        Scene.Start(folder);
        var story = StoryManager.Instance;
        Assert.True(story.HasFlag("relic_found"));
        // One advance from chapter 1 gives chapter 2, and safety 50 − 10 gives 40.
        Assert.Equal((2, 40), (story.CurrentChapter, story.VillageSafety));
        var progression = PlayerProgression.Instance;
        // 120 XP passes the level-1 threshold of 100, leaving 20. The level-up grants 2 points,
        // and one is spent to raise strength from 5 to 6.
        Assert.Equal((2, 20, 1, 6), (progression.level, progression.xp, progression.skillPoints, progression.stats.strength));
        equipment = EquipmentSystem.Instance;
        // The starter sword comes first, and the order must survive the save and load.
        Assert.Equal(new[] { "sword_iron", "armor_leather" }, equipment.Inventory.ConvertAll(i => i.id));
        Assert.Equal(("sword_iron", "armor_leather"), (equipment.EquippedWeapon.id, equipment.EquippedArmor.id));
        Assert.Equal(35, FactionSystem.Instance.GetReputation("kingdom"));
    }

    [Fact]
    public void ExperienceRaisesLevelsAndSkillPointsBuyStatsSkillsAndAbilities()
    {
        Scene.Start();
        var progression = PlayerProgression.Instance;
        int levelUps = 0;
        progression.OnLevelUp += () => levelUps++;
        progression.GainXP(250);
        // The expected numbers work out as 250 = 100 + 140 + 10. That is two level-ups, each
        // giving 2 skill points, with 196 needed for the next level.
        Assert.Equal((3, 10, 196, 4, 2), (progression.level, progression.xp, progression.xpToNext, progression.skillPoints, levelUps));
        progression.AssignSkillPoint("stealth");
        Assert.False(progression.CanStealth);
        progression.AssignSkillPoint("stealth");
        // Stealth needs two points before CanStealth turns true.
        Assert.True(progression.CanStealth);
        progression.AssignSkillPoint("strength");
        progression.AssignSkillPoint("endurance");
        // All four points from the two level-ups are now spent.
        Assert.Equal((7, 6, 0), (progression.DamageBonus, progression.DefenseBonus, progression.skillPoints));
    }

    [Fact]
    public void TheStarterSwordIsEquippedAndItemsEquipAndHeal()
    {
        Scene.Start();
        var equipment = EquipmentSystem.Instance;
        Assert.Equal("sword_iron", equipment.EquippedWeapon.id);
        // The equipped starter sword alone gives 16 total damage.
        Assert.Equal(16, equipment.TotalDamage);
        equipment.AddItem("armor_leather");
        equipment.Equip(ContentManager.Instance.GetItem("armor_leather"));
        Assert.Equal(10, equipment.TotalDefense);
        equipment.AddItem("potion_health");
        Scene.PlayerHealth.TakeDamage(40, Vector3.zero);
        equipment.UseConsumable("potion_health");
        // 85 equals 100 − 40 + 25, the 25 being potion_health's heal checked in the content test.
        // The potion is used up, leaving none in the inventory.
        Assert.Equal(85, Scene.PlayerHealth.health);
        Assert.False(equipment.HasItem("potion_health"));
    }
}
