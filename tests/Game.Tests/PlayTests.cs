/*
 * Plays the scene through Engine's inputs and then checks the result on Scene.Screen, on positions
 * and on the game's singletons. Engine can run frames, hold keys for a time, press a key, move the
 * mouse or click a button. Each test calls Scene.Start first, so it begins from a fresh scene.
 * Scene.PlaceAt then puts the player at a point, which skips the walk to it. The numbers rest on
 * the scene's layout: the player spawns at the origin, the Wizard is ahead along +z, the gate is
 * near z 53 and the relic near z 62 to 64.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs a player does, through the scene that GameBootstrap builds.</summary>
public class PlayTests
{
    [Fact]
    public void StartShowsTheFirstQuestCoinsLivesAndHint()
    {
        Scene.Start();
        Engine.Frame();
        var screen = Scene.Screen;
        Assert.Contains("Seek the Wizard", screen);
        // The first step needs one talk, so its counter reads 0/1 until the Wizard is met.
        Assert.Contains("Find him.  (0/1)", screen);
        Assert.Contains("Coins: 0   Key: —", screen);
        Assert.Contains("Lives: ♥♥♥", screen);
        Assert.Contains("WASD move  |  Mouse look", screen);
    }

    [Fact]
    public void MovementFollowsThePivotsYawAndTheCameraPitchStaysWithinItsLimits()
    {
        Scene.Start();
        Engine.Hold(1, KeyCode.W);
        // One second of W moves the player about 5 units along +z from the origin, so walking
        // speed is about 5 units a second.
        Assert.InRange(Scene.Player.position.z, 4.8f, 5.2f);
        // This turn must leave the player facing +x exactly. Running then adds about 8 to x while
        // z stays near 5, so shift raises the speed to about 8 a second.
        Engine.Mouse(45, 0);
        Engine.Hold(1, KeyCode.W, KeyCode.LeftShift);
        Assert.InRange(Scene.Player.position.x, 7.7f, 8.3f);
        Assert.InRange(Scene.Player.position.z, 4.8f, 5.2f);
        var camera = GameObject.Find("Main Camera").transform;
        Engine.Mouse(0, 100);
        // 300 is Unity's 0 to 360 form of -60, so a large upward move stops at -60 degrees of
        // pitch, and a large downward move stops at +30.
        Assert.Equal(300f, camera.localEulerAngles.x, 2);
        Engine.Mouse(0, -100);
        Assert.Equal(30f, camera.localEulerAngles.x, 2);
        // Dropped from a height of 3, the player falls for one second and rests on the ground
        // within 0.05 of y = 0.
        Scene.PlaceAt(new Vector3(0, 3, 0));
        Engine.Run(1);
        Assert.InRange(Scene.Player.position.y, -0.05f, 0.05f);
    }

    [Fact]
    public void TalkingToTheQuestTargetAdvancesTheQuestAndLaterTalksGetARandomLine()
    {
        var gm = Scene.Start();
        var wizard = GameObject.Find("Wizard").GetComponent<NPC>();
        Engine.Hold(1, KeyCode.W);
        // The one-second walk from the test above brings the player within talking range of the
        // Wizard.
        Engine.Press(KeyCode.E);
        // A talk shows the speaker's name, a newline, then the line. The quest has already moved
        // on to the next step.
        Assert.Contains("Wizard\n" + wizard.questLine, Scene.Screen);
        Assert.Contains("Gather Gold", Scene.Screen);
        // The line is still shown at 3.9 seconds and gone at 4.1, so a line stays up for about 4
        // seconds.
        Engine.Run(3.9f);
        Assert.Contains(wizard.questLine, Scene.Screen);
        Engine.Run(0.2f);
        Assert.DoesNotContain(wizard.questLine, Scene.Screen);
        Engine.Press(KeyCode.E);
        // A second talk shows one of the Wizard's other lines and does not advance the quest
        // again, so currentStep stays at 1.
        Assert.Contains(Scene.Screen.Split('\n'), line => wizard.lines.Contains(line));
        Assert.Equal(1, gm.currentStep);
    }

    [Fact]
    public void TheBlacksmithOnHisStepGrantsTheKeyAndDropsAKeyThatIsCollected()
    {
        var gm = Scene.Start();
        // Setting the step directly makes the blacksmith's step current without playing the
        // earlier ones.
        gm.currentStep = 3;
        Scene.PlaceAt(new Vector3(-8, 0, 8));
        Engine.Press(KeyCode.E);
        Assert.True(gm.hasKey);
        Assert.Equal(4, gm.currentStep);
        var drop = GameObject.FindGameObjectWithTag("Key");
        Assert.True(drop);
        // Only x and z are compared, because Scale zeroes y. The key drops 3.5 units past the
        // player along +z.
        Assert.Equal(new Vector3(-8, 0, 11.5f), Vector3.Scale(drop.transform.position, new Vector3(1, 0, 1)));
        // 0.8 seconds of walking covers about 4 units, which reaches the key. The extra 0.3
        // seconds lets the pickup finish, and a destroyed object then converts to false.
        Engine.Hold(0.8f, KeyCode.W);
        Engine.Run(0.3f);
        Assert.False(drop);
    }

    [Fact]
    public void WalkingOntoPickupsOrPressingENearThemCollectsThem()
    {
        var gm = Scene.Start();
        Scene.PlaceAt(new Vector3(4, 0, 2));
        Assert.Equal(0, gm.coins);
        // Nothing is collected on arrival at (4, 0, 2); pressing E there collects a coin.
        Engine.Press(KeyCode.E);
        Assert.Equal(1, gm.coins);
        Scene.PlayerHealth.TakeDamage(50, Vector3.zero);
        // The player lost 50 health, so standing on this pickup heals 25 and leaves 75.
        Scene.PlaceAt(new Vector3(-6, 0, -1));
        Assert.Equal(75, Scene.PlayerHealth.health);
        // The relic is picked up even though step 0 is still current. Its object is gone 0.3
        // seconds later.
        Scene.PlaceAt(new Vector3(0, 0, 63));
        Assert.True(gm.hasRelic);
        Engine.Run(0.3f);
        Assert.Null(GameObject.Find("Relic"));
    }

    [Fact]
    public void SwingsHitAGoblinInFrontThatFlashesDiesSinksAndVanishes()
    {
        var gm = Scene.Start();
        gm.currentStep = 2;
        // With every goblin AI turned off, the goblin stands still and the hits can be aimed.
        foreach (var ai in Object.FindObjectsOfType<EnemyAI>()) ai.enabled = false;
        var goblin = GameObject.Find("Goblin1");
        var health = goblin.GetComponent<Health>();
        var material = goblin.GetComponent<Renderer>().material;
        // The goblin is 1.5 behind the player, who faces +z, so this swing misses and health stays
        // 100.
        Scene.PlaceAt(goblin.transform.position + new Vector3(0, -1, 1.5f));
        Engine.Press(KeyCode.Mouse0);
        Assert.Equal(100, health.health);
        // The 0.65-second waits give the swing time to end before the next one.
        Engine.Run(0.65f);
        Scene.PlaceAt(goblin.transform.position + new Vector3(0, -1, -1.5f));
        Engine.Press(KeyCode.Mouse0);
        Assert.Equal(75, health.health);
        // A hit flashes the material's green channel to 0.3, and it is back at 1 after 0.65
        // seconds.
        Assert.Equal(0.3f, material.color.g, 3);
        Engine.Run(0.65f);
        Assert.Equal(1f, material.color.g, 3);
        // Each hit takes 25, so three more hits take health from 75 to 0. The goblin then counts
        // as the first of three kills.
        for (int i = 0; i < 3; i++) { Engine.Press(KeyCode.Mouse0); Engine.Run(0.65f); }
        Assert.True(health.IsDead);
        Assert.Contains("(1/3)", Scene.Screen);
        // The dead goblin sinks below y 0.8 and is deactivated within another second.
        Assert.True(goblin.transform.position.y < 0.8f);
        Engine.Run(1f);
        Assert.False(goblin.activeSelf);
    }

    [Fact]
    public void AGoblinPatrolsChasesAPlayerInRangeAndAttacksOnACooldown()
    {
        Scene.Start();
        var goblin = GameObject.Find("Goblin1").transform;
        Engine.Run(1);
        // Left alone for one second, the goblin patrols and stays between z 37.4 and 39.
        Assert.InRange(goblin.position.z, 37.4f, 39f);
        var hits = new List<(float time, int health)>();
        Scene.PlayerHealth.OnHealthChanged += (h, value) => hits.Add((Time.time, value));
        // A player at z 28 is within chase range, so the goblin closes to between z 33.5 and 35.5
        // within a second.
        Scene.PlaceAt(new Vector3(0, 0, 28));
        Engine.Run(1);
        Assert.InRange(goblin.position.z, 33.5f, 35.5f);
        Engine.Run(6);
        // Six seconds of attacks land 3 to 5 hits of 10 each (90, 80, 70 and so on), spaced more
        // than 1.2 seconds apart.
        Assert.InRange(hits.Count, 3, 5);
        for (int i = 0; i < hits.Count; i++) Assert.Equal(90 - 10 * i, hits[i].health);
        for (int i = 1; i < hits.Count; i++) Assert.True(hits[i].time - hits[i - 1].time > 1.2f);
    }

    [Fact]
    public void ALostLifeRespawnsAtTheStartAndTheThirdDeathEndsTheGame()
    {
        var gm = Scene.Start();
        for (int death = 1; death <= 2; death++)
        {
            // The player is moved away from the start before each death, so the distance check
            // after the respawn proves the move back to the origin.
            Scene.PlaceAt(new Vector3(-20, 0, 10));
            Scene.PlayerHealth.TakeDamage(100, Vector3.zero);
            Assert.Equal(3 - death, gm.lives);
            // After 1.6 seconds the player is back at the origin with full health.
            Engine.Run(1.6f);
            Assert.True(Vector3.Distance(Vector3.zero, Scene.Player.position) < 0.01f);
            Assert.Equal(100, Scene.PlayerHealth.health);
        }
        Scene.PlayerHealth.TakeDamage(100, Vector3.zero);
        Engine.Frame();
        Assert.True(gm.gameLost);
        Assert.Contains("GAME OVER", Scene.Screen);
        Assert.Contains("Restart", Scene.Screen);
        // With no lives left, the heart row is empty and the line ends straight after "Lives: ".
        Assert.Contains("Lives: \n", Scene.Screen);
    }

    [Fact]
    public void OnItsStepTheGateOpensForThePlayerWithTheKeyOnly()
    {
        var gm = Scene.Start();
        gm.currentStep = 4;
        var gate = GameObject.FindGameObjectWithTag("Gate");
        // Starting from z 53, 0.6 seconds of walking reaches the gate. Without the key the gate
        // stays shut and the step stays at 4.
        Scene.PlaceAt(new Vector3(0, 0, 53));
        Engine.Hold(0.6f, KeyCode.W);
        Assert.False(gm.gateOpen);
        Assert.Equal(4, gm.currentStep);
        Engine.Hold(0.6f, KeyCode.S);
        gm.hasKey = true;
        // With the key, the same walk opens the gate and advances to step 5. The gate's collider
        // is turned off, and 1.6 seconds later the gate has risen to y 6.
        Engine.Hold(0.6f, KeyCode.W);
        Assert.True(gm.gateOpen);
        Assert.Equal(5, gm.currentStep);
        Assert.False(gate.GetComponent<Collider>().enabled);
        Engine.Run(1.6f);
        Assert.Equal(6f, gate.transform.position.y, 3);
    }

    [Fact]
    public void TheRelicOnTheLastStepWinsTheGame()
    {
        var gm = Scene.Start();
        gm.currentStep = 5;
        Scene.PlaceAt(new Vector3(0, 0, 62));
        // On the last step, a 0.4-second walk from z 62 reaches the relic, which wins the game.
        Engine.Hold(0.4f, KeyCode.W);
        Assert.True(gm.gameWon);
        var screen = Scene.Screen;
        Assert.Contains("YOU WIN!", screen);
        Assert.Contains("Complete!", screen);
        Assert.Contains("Restart", screen);
    }

    [Fact]
    public void RestartIsIgnoredDuringPlayAndAfterAWinOrLossLoadsAFreshScene()
    {
        var gm = Scene.Start();
        gm.coins = 3;
        // R during play is ignored: the GameManager survives, keeps its 3 coins, and Click reports
        // false for the restart button.
        Engine.Press(KeyCode.R);
        Engine.Frame();
        Assert.True(gm);
        Assert.Equal(3, gm.coins);
        Assert.False(Engine.Click("RestartBtn"));

        gm.currentStep = 5;
        // On step 5, placing the player at z 64 wins at once. R then destroys the old GameManager,
        // and a new GameManager starts from zero.
        Scene.PlaceAt(new Vector3(0, 0, 64));
        Engine.Press(KeyCode.R);
        Engine.Frame();
        Assert.False(gm);
        var fresh = GameManager.Instance;
        Assert.Equal(0, fresh.coins);
        Assert.Equal(0, fresh.currentStep);
        Assert.Contains("Seek the Wizard", Scene.Screen);
        Assert.DoesNotContain("YOU WIN!", Scene.Screen);

        // Three deaths end the game, and the restart button then reloads with a fresh 3 lives.
        for (int i = 0; i < 3; i++) fresh.OnPlayerDeath();
        Assert.True(Engine.Click("RestartBtn"));
        Assert.False(fresh);
        Assert.Equal(3, GameManager.Instance.lives);
        Assert.Contains("Lives: ♥♥♥", Scene.Screen);
    }

    [Fact]
    public void TheFiveHiddenAreasExistAndAnInscriptionGrantsXpOnce()
    {
        Scene.Start();
        foreach (var area in new[] { "DarkForest", "AbandonedMine", "UndergroundRuins", "RuinedCastle", "ForgottenTemple" })
            Assert.True(GameObject.Find(area));
        // This probe, 0.1 units across, checks that a castle wall stands at this point.
        Assert.Contains(Physics.OverlapSphere(new Vector3(145, 8, 50), 0.1f), c => c.gameObject.name == "CastleWall0");
        var progression = PlayerProgression.Instance;
        // The player starts 3 units short of the letter along z, so 0.8 seconds of walking reaches
        // it.
        Scene.PlaceAt(GameObject.Find("OldLetter").transform.position + new Vector3(0, -0.5f, -3));
        var log = Scene.Log(() => Engine.Hold(0.8f, KeyCode.W));
        Assert.Equal(20, progression.xp);
        Assert.Contains("DiscoveryPoint: To whoever finds this", log);
        // Walking away and back again gives no more XP: the inscription counts only once.
        Engine.Hold(0.8f, KeyCode.S);
        Engine.Hold(0.8f, KeyCode.W);
        Assert.Equal(20, progression.xp);
    }

    [Fact]
    public void TheClockTurnsAndDimsTheSunAndRoutinesFollowTheHour()
    {
        Scene.Start();
        var cycle = DayNightCycle.Instance;
        var sun = GameObject.Find("Sun").GetComponent<Light>();
        var guard = GameObject.Find("Guard").transform;
        var post = guard.position;
        // Late in the night cycle the sun is at intensity 0.1 and the ambient red is 0.15, and the
        // guard stays at his post.
        cycle.timeOfDay = 0.95f;
        Engine.Run(3);
        Assert.Equal(0.1f, sun.intensity, 2);
        Assert.Equal(0.15f, RenderSettings.ambientLight.r, 2);
        Assert.Equal(post, guard.position);

        cycle.timeOfDay = 0.5f;
        Engine.Frame();
        Assert.Equal(1.1f, sun.intensity, 2);
        // At noon the sun points almost straight down, at intensity 1.1 with ambient red 0.45.
        Assert.True(sun.transform.forward.y < -0.99f);
        Assert.Equal(0.45f, RenderSettings.ambientLight.r, 2);
        var noonSun = sun.transform.rotation.eulerAngles;
        Engine.Run(3);
        // Three seconds move the clock by about 0.025, so a whole day lasts about 120 seconds.
        Assert.InRange(cycle.timeOfDay, 0.524f, 0.527f);
        Assert.True(sun.intensity < 1.1f);
        Assert.NotEqual(noonSun, sun.transform.rotation.eulerAngles);
        // 6.2 seconds later the guard is at GuardWatch, and 8.3 seconds after that he is back at
        // his post.
        Engine.Run(6.2f);
        Assert.True(Vector3.Distance(guard.position, GameObject.Find("GuardWatch").transform.position) < 1);
        Engine.Run(8.3f);
        Assert.True(Vector3.Distance(guard.position, post) < 1);
    }

    [Fact]
    public void EveryFortyFiveSecondsARandomEventChangesTheVillage()
    {
        Scene.Start();
        var events = new List<string>();
        var world = WorldEvents.Instance;
        var story = StoryManager.Instance;
        world.OnEventStarted += events.Add;
        // Nothing happens in the first 44.9 seconds. By 45.1 exactly one event has fired.
        Engine.Run(44.9f);
        Assert.Empty(events);
        Engine.Run(0.2f);
        var e = Assert.Single(events);
        // Each event has its own effect: a raid lowers safety to 40 and closes the shop,
        // travellers raise it to 70 and grow the village, and any other event leaves safety at 50.
        var expected = e switch
        {
            "goblin_raid" => (40, false, true),
            "travellers_arrive" => (70, true, false),
            _ => (50, false, false)
        };
        Assert.Equal(expected, (story.VillageSafety, story.VillageGrows, world.ShopClosed));
    }
}
