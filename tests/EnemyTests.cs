// Enemy behaviour by state, enemy movement and Boss 2, in the running levels.
using System;
using System.Linq;
using Game;
using Game.Abilities;
using Game.Enemies.Movement;
using Game.Enemies.Types;
using Game.Enemies.Types.Bosses.Boss2;
using Game.Player;
using Game.Testing;
using Levels;
using UI;
using UnityEngine;
using Xunit;
using static Game.Abilities.Lasers.Laser;
using static Game.GameEntity;
using Random = UnityEngine.Random;

namespace Tests;

/// <summary>
/// Runs enemy behaviour in the levels and checks how it differs between the order and chaos states,
/// along with enemy movement and both bosses. Steps supplies helpers shared with the other test
/// files: polling in 0.05 s waits that collects the printed log, a distance check, aiming by a
/// linear map from world position to the rotate input, a state reset and a velocity read. Tests
/// seed UnityEngine.Random right before entering Chaos so random headings and shots repeat from run
/// to run. Many checks read the printed log, counting or matching its lines.
/// </summary>
internal static class Steps
{
    public static string Until(Func<bool> done, float seconds)
    {
        string log = "";
        // done is checked before every wait, so a condition that already holds returns an empty
        // log at once. After about seconds / 0.05 waits it gives up without failing, so callers
        // assert the condition themselves.
        for (float t = 0; t < seconds && !done(); t += 0.05f) log += Play.Do("wait 0.05");
        return log;
    }

    /// <summary>
    /// Passes when the two points are within tolerance, 0.05 units unless given.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) => Assert.InRange(Vector3.Distance(expected, actual), 0, tolerance);

    /// <summary>
    /// World x and z map to the two rotate values at 36 per unit around 960 and 540, and y is
    /// ignored; target (1, 0, 2) sends "input Rotate 996 612". Invariant formatting keeps a '.'
    /// decimal point.
    /// </summary>
    public static string Aim(Vector3 target) => Play.Do(FormattableString.Invariant($"input Rotate {960 + target.x * 36} {540 + target.z * 36}"));

    public static void To(State state) => StateManager.inst.Reset(state);

    /// <summary>
    /// Fails with a null reference if the component has no Rigidbody.
    /// </summary>
    public static Vector3 Velocity(Component c) => c.GetComponent<Rigidbody>().velocity;
}

public class EnemyTests
{
    /// <summary>
    /// The straight-line velocity that LineMovement enemies and Boss 1 are expected to have.
    /// </summary>
    private static readonly Vector3 Down = new Vector3(0, 0, -3);

    /// <summary>
    /// The sign of side picks the half: 1 gives z &gt; 0, -1 gives z &lt; 0, and 0 gives none.
    /// </summary>
    private static LineMovement[] Coming(float side) => Play.All<LineMovement>().Where(m => m.transform.position.z * side > 0).ToArray();

    [Fact]
    public void BulletShieldEnemyShieldsInOrderShootsAimedInChaos()
    {
        Play.Level(1, "wait 3.2");
        Assert.Equal(5, Play.All<BulletShieldEnemy>().Length);
        Assert.Equal(5, Play.All<BasicShield>().Count(s => LevelManager.inst.enemyProjectiles.Contains(s.transform)));
        Random.InitState(1);
        Steps.To(State.Chaos);
        string log = Play.Do("wait 3.4");
        Assert.Empty(Play.All<BasicShield>());
        // Splitting on the sound gives one more piece than there are matches, so 6 pieces means 5
        // shots.
        Assert.Equal(6, log.Split("[sound] enemy_shot").Length);
        Vector3 player = PlayerEntity.inst.transform.position;
        // The velocity divided by 8 must be nearly a unit vector pointing at the player's position
        // at that moment, so a dot product above 0.99 checks both the speed of 8 and the aim.
        Assert.All(Play.All<BasicBullet>(), b => Assert.True(Vector3.Dot(Steps.Velocity(b) / 8, (player - b.transform.position).normalized) > 0.99f));
    }

    /// <summary>
    /// In order the order model is shown and the marker hidden; Chaos prints FIRING LASER, swaps to
    /// the chaos model with its marker, and moves chaos part 0 from 0.3 to 0.65 units from its
    /// parent. The marker hides while the laser is active and shows again after it ends, which is
    /// the repeat; Order restores the model and leaves the laser inactive.
    /// </summary>
    [Fact]
    public void LaserEnemySwapsModelsAndRepeatsMarkedLaserInChaos()
    {
        Play.Level(1);
        StateManager.inst.Pause();
        Play.Do("wait 6.1");
        LaserEnemy enemy = Play.One<LaserEnemy>();
        GameObject order = enemy.orderModel.gameObject, marker = enemy.laserMarker.gameObject;
        Assert.True(order.activeSelf && !marker.activeSelf);
        Steps.To(State.Chaos);
        Assert.Contains("FIRING LASER", Play.Do("wait 0.1"));
        Assert.True(!order.activeSelf && enemy.chaosHolder.gameObject.activeSelf && enemy.chaosCore.enabled && marker.activeSelf);
        Assert.Equal(0.65f, enemy.chaosParts[0].transform.localPosition.magnitude, 3);
        Play.Do("wait 1");
        Assert.True(!marker.activeSelf && enemy.laser.state == LaserState.active);
        Steps.Until(() => enemy.laser.state == LaserState.inactive, 5);
        Play.Do("wait 0.1");
        Assert.True(marker.activeSelf);
        Steps.To(State.Order);
        Play.Do("wait 0.1");
        Assert.True(order.activeSelf && !enemy.chaosCore.enabled && !marker.activeSelf && enemy.laser.state == LaserState.inactive);
        Assert.Equal(0.3f, enemy.chaosParts[0].transform.localPosition.magnitude, 3);
    }

    [Fact]
    public void TrainingDummyRefillsInsteadOfDying()
    {
        // The tutorial level opens on a dialogue that holds time at 0, so it is closed before
        // anything else.
        Play.Level(0, "click IngameUIHandler.CloseTutorialDialogue");
        var dummy = Play.One<TrainingDummy>().GetComponent<DummyHealthSystem>();
        dummy.currentHealth = 5;
        Steps.Aim(dummy.transform.position);
        Assert.Contains("Dummy killed! Respawning...", Play.Do("input Action1", "wait 0.6"));
        // The dummy must survive the lethal shot, play its death effect and be back at 50 health.
        Assert.True(dummy && dummy.deathFX.playing && dummy.currentHealth == 50);
    }

    [Fact]
    public void LineMovementStraightWrapRoamAndDeathZone()
    {
        Play.Level(1);
        StateManager.inst.Pause();
        LineMovement[] down = Coming(1);
        LineMovement first = down.OrderBy(m => m.transform.position.z).First();
        // Pushed down at 12 units per second so it reaches the death zone during the 3 s order
        // wait.
        var lost = Coming(-1)[0].GetComponent<EnemyEntity>();
        float x = first.transform.position.x;
        lost.GetComponent<Rigidbody>().velocity = Down * 4;
        Steps.To(State.Chaos);
        Play.Do("wait 0.1");
        // In Chaos the enemies that were above z 0 must still move exactly at Down.
        Assert.All(down, m => Assert.True(m.GetComponent<EnemyEntity>().state == State.Chaos && Steps.Velocity(m) == Down));
        Steps.To(State.Order);
        Play.Do("wait 3");
        Assert.All(down, m => Steps.Near(Down, Steps.Velocity(m)));
        Assert.True(!lost && !LevelManager.inst.enemyInstances.Contains(lost));
        Play.Do("wait 5.6");
        // After wrapping, the first enemy is back above z 5 in the same lane, with its x
        // unchanged.
        Assert.True(first.transform.position.z > 5 && first.transform.position.x == x);
        Random.InitState(2);
        Steps.To(State.Chaos);
        Play.Do("wait 0.1");
        Vector3[] headings = down.Select(Steps.Velocity).ToArray();
        Assert.All(headings, v => Assert.Equal(3, v.magnitude, 3));
        // All headings must have speed 3, but seed 2 must give at least two exactly different
        // directions.
        Assert.True(headings.Distinct().Count() > 1);
    }

    /// <summary>
    /// Boss 1 must come in at Down, then rest at the anchor (0, 3.12, 0) turned 90 degrees about x;
    /// in Chaos with seed 4 it must flip to 270 degrees and leave the anchor at speed 3.
    /// </summary>
    [Fact]
    public void BossOneAnchorsFlipsAndWanders()
    {
        Play.Level(1);
        StateManager.inst.Pause();
        Play.Do("wait 9.2");
        Boss1Movement boss = Play.One<Boss1Movement>();
        Steps.Near(Down, Steps.Velocity(boss));
        Play.Do("wait 5.2");
        var anchor = new Vector3(0, 3.12f, 0);
        Steps.Near(anchor, boss.transform.position);
        Steps.Near(Vector3.zero, Steps.Velocity(boss));
        Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 0), boss.transform.rotation) < 1);
        Random.InitState(4);
        Steps.To(State.Chaos);
        Play.Do("wait 2.1");
        Assert.True(Quaternion.Angle(Quaternion.Euler(270, 0, 0), boss.transform.rotation) < 1);
        Assert.Equal(3, Steps.Velocity(boss).magnitude, 3);
        Assert.True(Vector3.Distance(anchor, boss.transform.position) > 1);
    }

    [Fact]
    public void BossTwoFracturesAlternatesAndDeathWins()
    {
        Play.Level(2);
        Random.InitState(5);
        Boss2Enemy boss = Play.One<Boss2Enemy>();
        BossPillar[] pillars = boss.pillars.ToArray();
        Assert.True(boss.transform.position.z > 10 && !pillars[0].fractured);
        // Until does not fail on timeout; the position check below is what shows pillar 0
        // fractured once the boss had reached z 8.
        Steps.Until(() => pillars[0].fractured, 5);
        Steps.Near(new Vector3(0, 0, 8), boss.transform.position, 0.2f);
        Play.Do("wait 0.1");
        Assert.Equal(StateManager.Transition.Chaos, StateManager.inst.TransitionStatus);
        Play.Do("wait 1.1");
        // A fractured pillar must show its rotation anchor and have 50 health.
        Assert.All(pillars, p => Assert.True(p.fractured && p.rotAnchor.gameObject.activeSelf && p.GetComponent<HealthSystem>().currentHealth == 50));
        Steps.Until(() => boss.state == State.Chaos, 5);
        Assert.All(pillars, p => Assert.True(boss.state == State.Chaos && p.laser.state != LaserState.inactive));
        var diagonal = new Vector3(1, 0, 1).normalized;
        // The order transition is logged during the same polling in which pillar 0's laser turns
        // to the diagonal (1, 0, 1).
        Assert.Contains("Transition to order", Steps.Until(() => Vector3.Distance(diagonal, pillars[0].laser.transform.forward) < 0.01f, 8));
        Steps.Near(diagonal, pillars[0].laser.transform.forward);
        Steps.Until(() => boss.state == State.Order, 8);
        boss.GetComponent<HealthSystem>().DealDamage(500);
        Assert.Contains("Level Ended! Won? True", Play.Do("wait 0.5"));
        // The killing damage wins the level while the boss is in Order, and the victory screen is
        // shown.
        Assert.True(boss.state == State.Order && IngameUIHandler.inst.victoryScreen.gameObject.activeSelf);
    }

    [Fact]
    public void BossTwoOrdersPillarsAndSideLasers()
    {
        Play.Level(2);
        Boss2Enemy boss = Play.One<Boss2Enemy>();
        BossPillar[] p = boss.pillars.ToArray();
        foreach (BossPillar pillar in p) pillar.Fracture();
        Play.Do("wait 1.2");
        // True when the pillar's shockwave radius is still under 0.2 and its laser is inactive, as
        // checked right after a trigger.
        bool Wave(BossPillar pillar) => pillar.shockwave.GetComponent<CapsuleCollider>().radius < 0.2f && pillar.laser.state == LaserState.inactive;
        boss.TriggerPillar(0, -1);
        Assert.True(Wave(p[0]));
        boss.TriggerPillar(1, 2);
        Assert.Equal(LaserState.charging, p[1].laser.state);
        Steps.Near(Vector3.right, p[1].laser.transform.forward);
        p[2].GetComponent<HealthSystem>().DealDamage(100);
        // Shattering must keep the pillar object but disable its health and collider while the
        // shatter effect plays.
        Assert.True(p[2] && p[2].shattered && p[2].shatterEffect.isPlaying && !p[2].GetComponent<HealthSystem>().enabled && !p[2].GetComponent<Collider>().enabled);
        Play.Do("wait 1.1");
        p[2].Fire(2);
        Assert.True(Wave(p[2]));
        // Joins the enum names in the order left, right, center.
        string Sides() => boss.laserLeft.state + " " + boss.laserRight.state + " " + boss.laserCenter.state;
        boss.AttackSideLaser(-1);
        // Each call's effect is checked from all-inactive, which is why the lasers are deactivated
        // in between; no argument is expected to charge left and right but not center.
        Assert.Equal("charging inactive inactive", Sides());
        boss.laserLeft.Deactivate();
        boss.AttackSideLaser(1);
        Assert.Equal("inactive charging inactive", Sides());
        boss.laserRight.Deactivate();
        boss.AttackSideLaser();
        Assert.Equal("charging charging inactive", Sides());
    }
}
