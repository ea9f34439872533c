// Playing, losing, the end screen, resetting and the tutorial; wave and pack rules.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game;
using Game.Abilities;
using Game.Enemies.Types;
using Game.Player;
using Levels;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Pattern = Levels.Pack.SpawningPattern;

namespace Tests;

/// <summary>
/// Plays whole levels through menu clicks and timed waits, checking progress from outside: wave
/// index, enemy counts, printed log lines, screens shown by name, score and Time.timeScale. Kit.Go
/// boots the menu, sets the control scheme, runs optional setup, then loads a level; Kit.Custom
/// uses that setup step to replace the second level entry with given waves and dummies before it
/// loads. The tests cover spawning, winning, losing once, the end screen buttons, reset, the
/// tutorial dialogues, pack pattern counts, wave gating and death handling. Private state is read
/// by reflection and console output is captured.
/// </summary>
internal static class Kit
{
    /// <summary>
    /// True only when at least one object with this exact name is active in the hierarchy.
    /// </summary>
    public static bool Shown(string name) => Named(name).Length > 0;

    /// <summary>
    /// Names are compared exactly, so clones must be named with their "(Clone)" suffix, as with
    /// PlayerShield(Clone) below.
    /// </summary>
    public static GameObject[] Named(string name) => Engine.Live().Where(g => g.name == name && g.activeInHierarchy).ToArray();

    public static void KillAll()
    {
        // Iterates a copy because a dying enemy leaves enemyInstances at once, which would break
        // enumeration of the live list.
        foreach (EnemyEntity e in LevelManager.inst.enemyInstances.ToList()) e.GetComponent<HealthSystem>().DealDamage(10000, false);
    }

    /// <summary>
    /// Captures Console output written during the action; used where the action is a direct call
    /// and so returns no Play.Do log.
    /// </summary>
    public static string Printed(Action action)
    {
        var (console, output) = (Console.Out, new StringWriter());
        Console.SetOut(output);
        action();
        Console.SetOut(console);
        return output.ToString();
    }

    /// <summary>
    /// Reads a private instance field by name; the cast must match the field's type.
    /// </summary>
    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// One pack of the given size with a unit enemy size; its prefab is left for Custom to fill in.
    /// </summary>
    public static Wave Wave(bool spawnIfNotClear, int size) =>
        new Wave { spawnIfNotClear = spawnIfNotClear, packs = { new Pack { packSize = size, enemySize = Vector3.one } } };

    /// <summary>Boots, picks the scheme, runs setup, plays the level.</summary>
    public static void Go(int level, string scheme = "wasd_mouse", Action setup = null)
    {
        // The scheme is set and the menu returned to before setup runs, so setup can change level
        // data before level selection loads it.
        Play.Menu("click MainMenuHandler.SettingsButton", "click SettingsMenuHandler.SetControlScheme " + scheme, "click SettingsMenuHandler.MainMenuButton");
        setup?.Invoke();
        // The closing short wait lets the loaded level start before the caller checks it.
        Play.Do("click MainMenuHandler.LevelSelectionButton", "click LevelSelectionMenuHandler.SelectLevel " + level,
            "click LevelSelectionMenuHandler.LoadLevel", "wait 0.1");
    }

    /// <summary>Plays as level 2 these waves and training dummies at these x.</summary>
    public static void Custom(Wave[] waves, params int[] dummies) => Go(1, setup: () =>
    {
        // Selecting level 1 loads levels[1], so that entry is replaced.
        List<Level> levels = LevelInfoHolder.instance.levels;
        // Every pack gets level 0's first pack prefab, overwriting whatever it had.
        foreach (Pack pack in waves.SelectMany(w => w.packs)) pack.prefab = levels[0].waves[0].packs[0].prefab;
        levels[1] = new Level
        {
            waveDelay = 1, waves = waves.ToList(), levelObjects = dummies.Select(x => new LevelObject
            {
                levelObjectPrefab = levels[0].levelObjects[0].levelObjectPrefab, position = new Vector3(x, 0.5f, 4)
            }).ToList()
        };
    });
}

public class LevelTests
{
    /// <summary>
    /// Level 2 must load 100 floor tiles and an object at (5, 0.5, -5), and starting it again after
    /// a reset must spawn the 4 pillars and a single enemy. Level 1 must play four waves of 8, 5,
    /// 13 and 9 enemies, then end in a win that sets the score, shows the victory screen, turns off
    /// input, puts the player on layer 15 and stops time.
    /// </summary>
    [Fact]
    public void LevelSpawnsItsWavesAndIsWon()
    {
        Play.Level(2);
        Assert.Equal(100, LevelManager.inst.floorTiles.Count);
        Assert.Contains(LevelManager.inst.levelObjectInstances, t => t.position == new Vector3(5, 0.5f, -5));
        LevelManager.inst.ResetLevel();
        LevelManager.inst.levelHolder = null;
        LevelManager.inst.StartLevel(2, true);
        Play.Do("wait 0.1");
        Assert.Equal(4, Play.All<Game.Enemies.Types.Bosses.Boss2.BossPillar>().Length);
        // Single throws unless there is exactly one enemy, and the truth test checks that it is
        // still alive.
        Assert.True(LevelManager.inst.enemyInstances.Single());

        Play.Level(1);
        var level = LevelManager.inst;
        int[] sizes = { 8, 5, 13, 9 };
        for (int wave = 0; wave < sizes.Length; wave++)
        {
            if (wave > 0)
            {
                // The next wave must not come within 2.5 s of the clear but must come by 3.1 s.
                Play.Do("wait 2.5");
                Assert.Equal(wave - 1, level.currentWave);
                Play.Do("wait 0.6");
            }
            Assert.Equal(wave, level.currentWave);
            Assert.Equal(sizes[wave], level.enemyInstances.Count);
            Kit.KillAll();
        }
        string printed = Play.Do("wait 0.3");
        Assert.Contains("Level Ended! Won? True", printed);
        Assert.Contains("[sound] victory", printed);
        Assert.Equal(100000, ScoreManager.inst.score);
        Assert.True(Kit.Shown("VictoryScreen"));
        Assert.False(PlayerEntity.inst.GetComponent<PlayerInput>().inputIsActive);
        Assert.Equal(15, PlayerEntity.inst.gameObject.layer);
        Assert.Equal(0, Time.timeScale);
    }

    /// <summary>
    /// At 60 damage nothing ends; 40 more takes the player to 0 and 10 more falls after death, and
    /// the level must end with the lose sound printed exactly once. The player object must survive
    /// behind a lose screen that still offers the next level.
    /// </summary>
    [Fact]
    public void PlayerDeathLosesTheLevelOnce()
    {
        Play.Level(1);
        var health = PlayerEntity.inst.healthSystem;
        health.DealDamage(60);
        Play.Do("wait 0.1");
        Assert.False(Kit.Shown("EndScreen"));
        string printed = Kit.Printed(() => { health.DealDamage(40); health.DealDamage(10); });
        Assert.Contains("Level Ended! Won? False", printed);
        Assert.Single(printed.Split('\n'), l => l.Contains("[sound] lose"));
        Assert.True(Kit.Shown("LoseScreen"));
        Assert.False(Kit.Shown("VictoryScreen"));
        Assert.True(Kit.Shown("NextLevelButton"));
        Assert.True(health);
        Assert.Equal(0, Time.timeScale);
    }

    /// <summary>
    /// Retry restarts level 1 with time running and full health; the next level button loads level
    /// 2 and sets the saved index. On level 2 the lose screen has no next level button, and
    /// returning to the main menu destroys the LevelManager and leaves time running.
    /// </summary>
    [Fact]
    public void EndScreenRetriesAdvancesAndReturns()
    {
        Play.Level(1);
        PlayerEntity.inst.healthSystem.DealDamage(100);
        Play.Do("click IngameUIHandler.Retry", "wait 0.1");
        Assert.Equal(1, LevelManager.inst.currentLevel);
        Assert.False(Kit.Shown("EndScreen"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(100, PlayerEntity.inst.healthSystem.currentHealth);
        PlayerEntity.inst.healthSystem.DealDamage(100);
        Play.Do("click IngameUIHandler.StartNextLevel", "wait 0.1");
        Assert.Equal(2, SettingsManager.instance.levelIndex);
        Assert.Equal(2, LevelManager.inst.currentLevel);
        Assert.Equal(1, Time.timeScale);
        PlayerEntity.inst.healthSystem.DealDamage(100);
        Assert.True(Kit.Shown("LoseScreen"));
        Assert.False(Kit.Shown("NextLevelButton"));
        Play.Do("click IngameUIHandler.ReturnToMainMenu", "wait 0.05");
        Assert.True(Kit.Shown("MainMenu"));
        Assert.True(LevelManager.inst == null);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResetClearsTheLevelAndRestoresThePlayer()
    {
        // Sets up a busy game: enemy projectiles in flight, pick-up items dropped, movement and
        // shield input held, then AttackUp used, Laser held and the player killed.
        Play.Level(1, "wait 5.4", "input Move 1 0", "input Action2", "wait 0.1");
        var level = LevelManager.inst;
        var player = PlayerEntity.inst;
        Assert.NotEmpty(level.enemyProjectiles);
        Transform[] projectiles = level.enemyProjectiles.ToArray();
        PickUpItem[] items = Play.All<PickUpItem>();
        Assert.NotEmpty(items);
        int wave = level.currentWave;
        player.pickUpController.SetPickUp(PickUp.AttackUp);
        Play.Do("input Action3");
        player.pickUpController.SetPickUp(PickUp.Laser);
        player.healthSystem.DealDamage(100);

        Play.Do("click LevelManager.ResetLevel");
        Assert.Equal(StateManager.Transition.Inactive, StateManager.inst.TransitionStatus);
        // Reset must leave the transition inactive with the private progress values at 5 and 0
        // exactly.
        Assert.Equal(5f, Kit.Field<float>(StateManager.inst, "_transitionProgress"));
        Assert.Equal(0f, Kit.Field<float>(StateManager.inst, "_stateProgress"));
        Play.Do("wait 0.05");
        Assert.Empty(level.enemyInstances);
        Assert.Empty(Play.All<EnemyEntity>());
        Assert.Empty(level.enemyProjectiles);
        Assert.All(projectiles, p => Assert.True(p == null));
        Assert.All(items, i => Assert.True(i == null));
        Assert.Equal(100, player.healthSystem.currentHealth);
        Assert.Equal(new Vector3(0, 0.5f, -6), player.transform.position);
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        // The single text Play.One finds must end in "None" once the held Laser is cleared.
        Assert.EndsWith("None", Play.One<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(6, player.gameObject.layer);
        // 10 is the bullet damage after AttackUp has been undone by the reset.
        Assert.Equal(10, Kit.Field<BasicBullet.BulletSettings>(player.playerController, "bulletSettings").damage);

        // Counted first because earlier player shields may still exist; input must work again
        // after the reset.
        int shields = Kit.Named("PlayerShield(Clone)").Length;
        Play.Do("input Move 0 1", "input Action2", "wait 0.05");
        Assert.Equal(new Vector3(0, 0, 5), player.GetComponent<Rigidbody>().velocity);
        Assert.Equal(shields + 1, Kit.Named("PlayerShield(Clone)").Length);
        Play.Do("wait 3.5", "click LevelManager.ResetLevel");
        Assert.Empty(level.enemyInstances);
        // A second reset must keep the wave index where it was.
        Assert.Equal(wave, level.currentWave);
        Assert.Equal(0f, Kit.Field<float>(StateManager.inst, "_stateProgress"));
    }

    [Fact]
    public void TutorialShowsDialoguesWithTheSchemeKeysAndEndsInAWin()
    {
        // The wasd_arrows scheme picks the key names the dialogue texts must show.
        Kit.Go(0, "wasd_arrows");
        Assert.Contains("Dialogue0: \"Move with WASD, aim and shoot with Space.\"", Play.Do("show"));
        Assert.Equal(0, Time.timeScale);
        Play.Do("click IngameUIHandler.CloseTutorialDialogue");
        Assert.False(Kit.Shown("DialogueHolder"));

        // The pop-up must not appear by 4.8 s but must appear by 5.1 s, again with time at 0.
        Play.Do("wait 4.8");
        Assert.False(Kit.Shown("TutorialPopUp"));
        string shown = Play.Do("wait 0.3", "show");
        Assert.Contains("shield with Left Shift, use pick-ups with Left Ctrl.\"", shown);
        Assert.Equal(0, Time.timeScale);
        Play.Do("click IngameUIHandler.CloseTutorialPopup");
        Assert.False(Kit.Shown("TutorialPopUp"));

        // One entry for each following wave, matched as part of the shown text; null marks a wave
        // that shows no dialogue.
        string[] dialogues = { "Dialogue1: \"Raise a shield with Left Shift", null, "hold with Left Ctrl.\"", "Dialogue4: \"Last wave: Space, Left Shift and Left Ctrl" };
        foreach (string dialogue in dialogues)
        {
            int wave = LevelManager.inst.currentWave;
            Kit.KillAll();
            shown = Play.Do("wait 2.5", "show");
            Assert.Equal(wave + 1, LevelManager.inst.currentWave);
            if (dialogue == null)
            {
                Assert.False(Kit.Shown("TutorialDialogue"));
                continue;
            }
            Assert.Contains(dialogue, shown);
            // Exactly one line of the show output may start with "Dialogue".
            Assert.Single(shown.Split('\n'), l => l.StartsWith("Dialogue"));
            Assert.Equal(0, Time.timeScale);
            shown = Play.Do("click IngameUIHandler.CloseTutorialDialogue", "show");
            // The dialogue ending in "Ctrl." is followed at once by Dialogue3, which needs its own
            // close.
            if (dialogue.EndsWith("Ctrl.\""))
            {
                Assert.Contains("Dialogue3: \"A bullet that meets your shield (Left Shift) is parried.\"", shown);
                Play.Do("click IngameUIHandler.CloseTutorialDialogue");
            }
            Assert.False(Kit.Shown("TutorialDialogue"));
        }
        Kit.KillAll();
        shown = Play.Do("wait 0.3", "show");
        Assert.Contains("Dialogue5: \"Tutorial complete! Keep moving with WASD.\"", shown);
        // The last kill must show Dialogue5 and set the score, but the end screen is held back
        // until that dialogue is closed.
        Assert.Equal(100000, ScoreManager.inst.score);
        Assert.False(Kit.Shown("EndScreen"));
        Play.Do("click IngameUIHandler.CloseTutorialDialogue");
        Assert.True(Kit.Shown("VictoryScreen"));
    }

    [Fact]
    public void PacksSpawnTheirPatternsCounts()
    {
        // A one-wave custom level is loaded only so that a LevelManager exists to spawn packs
        // into.
        Kit.Custom(new[] { Kit.Wave(false, 1) });
        var level = LevelManager.inst;
        Pack Of(Pattern pattern, int size, int direction = 0) => new Pack
        {
            prefab = level.levels[0].waves[0].packs[0].prefab, packSize = size, spawningPattern = pattern, direction = direction, enemySize = Vector3.one
        };
        // Pattern, size and the number of enemies expected; for example, box with size 3 must give
        // 9 and cross must give 5 at size 3 but 8 at size 4.
        var cases = new (Pattern, int, int)[]
        {
            (Pattern.box, 3, 9), (Pattern.rectangle, 3, 8),
            (Pattern.sphere, 3, 5), (Pattern.circle, 3, 8), (Pattern.cross, 3, 5), (Pattern.cross, 4, 8),
            (Pattern.twolines, 3, 4)
        };
        foreach (var (pattern, size, count) in cases)
        {
            Pack pack = Of(pattern, size);
            int before = level.enemyInstances.Count;
            Assert.Equal(count, level.SpawnPack(pack));
            Assert.Equal(before + count, level.enemyInstances.Count);
            // Spawning must not change the pack's own size.
            Assert.Equal(size, pack.packSize);
        }
        Pack lines = Of(Pattern.twolines, 2);
        lines.packOffset = new Vector3(2, 0, 0);
        level.SpawnPack(lines);
        // Two lines of size 2 around an x offset of 2 must put their last two enemies at 1.75 and
        // 2.25, 0.25 on each side.
        Assert.Equal(new[] { 1.75f, 2.25f }, level.enemyInstances.TakeLast(2).Select(e => e.transform.position.x));
        level.SpawnPack(Of(Pattern.box, 1, 2));
        Transform side = level.enemyInstances.Last().transform;
        // Size 1 with direction 2 must place the one enemy at (15, 0.5, 0) facing negative x.
        Assert.Equal(new Vector3(15, 0.5f, 0), side.position);
        Assert.True((side.forward - new Vector3(-1, 0, 0)).magnitude < 1e-3f);
    }

    [Fact]
    public void WavesWaitForAClearUnlessTheyMayNot()
    {
        // Waves of 1, 1 and 2 packs' worth of enemies, the middle one allowed to spawn before a
        // clear.
        Kit.Custom(new[] { Kit.Wave(false, 1), Kit.Wave(true, 1), Kit.Wave(false, 2) });
        var level = LevelManager.inst;
        Play.Do("wait 2");
        Assert.Equal(0, level.currentWave);
        Kit.KillAll();
        Play.Do("wait 1");
        // Wave 1 comes between 1 and 1.3 s after the clear, not at once.
        Assert.Equal(0, level.currentWave);
        Play.Do("wait 0.3");
        Assert.Equal(1, level.currentWave);
        Play.Do("wait 1.1");
        // Wave 2 arrives while wave 1's enemy is still alive, and the two waves together leave 5
        // enemies.
        Assert.Equal(2, level.currentWave);
        Assert.Equal(5, level.enemyInstances.Count);
        level.enemyInstances[0].GetComponent<HealthSystem>().DealDamage(100);
        Play.Do("wait 1.5");
        // With enemies left the level must not end, however long the wait.
        Assert.False(Kit.Shown("EndScreen"));
        Kit.KillAll();
        Assert.Contains("Level Ended! Won? True", Play.Do("wait 0.3"));
    }

    [Fact]
    public void DeathRemovesTheEnemyUnlessAnEventTakesIt()
    {
        Play.Level(1);
        var level = LevelManager.inst;
        EnemyEntity plain = level.enemyInstances[0], held = level.enemyInstances[1];
        int deaths = 0;
        HealthSystem heldHealth = held.GetComponent<HealthSystem>();
        // With an onDeathEvent set, a lethal hit must fire it once and leave the enemy alive and
        // in enemyInstances.
        heldHealth.onDeathEvent = () => deaths++;
        heldHealth.DealDamage(20, false);
        Assert.Equal(1, deaths);
        HealthSystem plainHealth = plain.GetComponent<HealthSystem>();
        // 19 damage leaves this enemy listed; the 20th point removes it from the list at once, and
        // the object is gone one step later.
        plainHealth.DealDamage(19, false);
        Assert.Contains(plain, level.enemyInstances);
        plainHealth.DealDamage(1, false);
        Assert.DoesNotContain(plain, level.enemyInstances);
        Play.Do("wait 0.05");
        Assert.True(plain == null);
        Assert.True(held);
        Assert.Contains(held, level.enemyInstances);
        heldHealth.enabled = false;
        // With the health system disabled, more damage must leave health at 0 and must not fire
        // the event again.
        heldHealth.DealDamage(5, false);
        Assert.Equal(0, heldHealth.currentHealth);
        Assert.Equal(1, deaths);
    }
}
