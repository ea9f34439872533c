// Projectiles, shields, explosions, shockwaves, lasers, ground markers and the parry.
using System;
using System.Linq;
using Example;
using Game;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Effects;
using Game.Enemies.Types;
using Game.Player;
using Levels;
using UnityEngine;
using VolumetricLines;
using Xunit;
using static Game.Abilities.Lasers.Laser;
using static Game.GameEntity;
using Random = UnityEngine.Random;

namespace Tests;

/// <summary>
/// Drives the running game through Play scripts (level loads, timed waits, input commands) and
/// checks each ability by its effect on positions, health and object lifetimes. Enemies and
/// RightColumn pick NoAttackEnemy health systems by position, sorted by z; Use equips a pick-up and
/// fires it; the Steps helpers aim, poll and reset the state. Each test starts from Play.Level or
/// Play.Menu and looks its objects up afresh. Checks such as Assert.False(bullet) or e == null rely
/// on Unity's overloaded truth test, which reports a destroyed object as false or null.
/// </summary>
public class AbilityTests
{
    /// <summary>
    /// Reads the singleton on every access, so it follows the player created by the current level
    /// load.
    /// </summary>
    private static Transform Player => PlayerEntity.inst.transform;

    /// <summary>
    /// Filters on the enemy's current position, then orders by z so index 0 is the lowest z; the
    /// result holds HealthSystem components, not the enemies themselves.
    /// </summary>
    private static HealthSystem[] Enemies(Func<Vector3, bool> where) => Play.All<NoAttackEnemy>().Where(e => where(e.transform.position))
        .OrderBy(e => e.transform.position.z).Select(e => e.GetComponent<HealthSystem>()).ToArray();

    /// <summary>
    /// The quadrant with positive x and z; [0] is its enemy with the lowest z.
    /// </summary>
    private static HealthSystem[] RightColumn() => Enemies(p => p.z > 0 && p.x > 0);

    private static void Use(PickUp pickUp)
    {
        // The pick-up is set straight on the controller, so no pick-up item has to be collected
        // before Action3 uses it.
        PlayerEntity.inst.pickUpController.SetPickUp(pickUp);
        Play.Do("input Action3");
    }

    /// <summary>
    /// The first shot, aimed one unit left of the player, must be gone within 0.6 s without hitting
    /// anything; the second, aimed at the right column's first enemy, must be gone within a second
    /// and leave that enemy at 10 health.
    /// </summary>
    [Fact]
    public void BulletsDamageWhatTheyHitAndGoOutOfBounds()
    {
        Play.Level(1, "wait 2");
        Steps.Aim(Player.position + new Vector3(-1, 0, 0));
        Play.Do("input Action1", "wait 0.1");
        BasicBullet bullet = Play.One<BasicBullet>();
        Assert.True(bullet);
        Play.Do("wait 0.5");
        Assert.False(bullet);
        HealthSystem enemy = RightColumn()[0];
        Steps.Aim(enemy.transform.position);
        Play.Do("input Action1", "wait 0.1");
        bullet = Play.One<BasicBullet>();
        Play.Do("wait 1");
        Assert.True(!bullet && enemy.currentHealth == 10);
    }

    [Fact]
    public void ShieldTurnsBulletOnShooterAndClearProjectilesRemovesIt()
    {
        Play.Level(1, "wait 3.2");
        StateManager.inst.Pause();
        var enemy = Play.One<BulletShieldEnemy>().GetComponent<HealthSystem>();
        enemy.transform.position = new Vector3(0, 0.5f, 3);
        Play.Do("wait 0.05");
        // Zeroed after one short wait so the moved enemy holds at z 3 instead of carrying its
        // earlier velocity.
        enemy.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // The tag alone marks the box; the test expects the player's first bullet to be removed on
        // touching it, so no BasicBullet is left 0.3 s later.
        var clear = new GameObject("Clear") { tag = "ClearProjectiles" }.AddComponent<BoxCollider>();
        clear.transform.position = new Vector3(0, 0.5f, -3);
        Play.Do("input Action1", "wait 0.3");
        Assert.Null(Play.One<BasicBullet>());
        // Removed before the second shot, which has to reach the enemy's shield.
        UnityEngine.Object.Destroy(clear.gameObject);
        BasicShield shield = Play.All<BasicShield>().OrderBy(s => Vector3.Distance(s.transform.position, enemy.transform.position)).First();
        Steps.Until(() => shield.transform.position.z < 2, 4);
        Play.Do("input Action1", "wait 0.4");
        // The second shot is expected to come back from the shield and cost the player 10 health
        // while the enemy stays at 30.
        Assert.True(PlayerEntity.inst.healthSystem.currentHealth == 90 && enemy.currentHealth == 30);
        enemy.DealDamage(30);
        // Kept before the shield is destroyed so list membership can still be checked afterwards.
        Transform held = shield.transform;
        Play.Do("wait 0.05");
        Assert.True(!shield && !LevelManager.inst.enemyProjectiles.Contains(held));
    }

    /// <summary>
    /// The Action2 shield must stay 1.5 units ahead of the moving player and be gone within a
    /// second; the ShieldUp full shield must stay centred on the player and be gone about 5 s after
    /// use.
    /// </summary>
    [Fact]
    public void BasicAndFullShieldsFollowAndExpire()
    {
        Play.Level(1, "input Action2", "wait 0.05");
        BasicShield shield = Play.One<BasicShield>();
        Play.Do("input Move 1 0", "wait 0.5");
        Steps.Near(Player.position + Vector3.forward * 1.5f, shield.transform.position);
        Play.Do("wait 0.5");
        Assert.False(shield);
        Use(PickUp.ShieldUp);
        Play.Do("wait 0.5");
        FullShield full = Play.One<FullShield>();
        // Confirms the player has really moved right, so the match below shows following rather
        // than a shield left where it spawned.
        Assert.True(Player.position.x > 4);
        Steps.Near(Player.position, full.transform.position);
        Play.Do("input Move 0 0", "wait 4.6");
        Assert.False(full);
    }

    /// <summary>
    /// The explosion is built by hand 3 units below column[0] in z, with a collider radius matching
    /// its settings; column[0] must take 5 damage while it lasts, and column[1] must still have 20
    /// health after its 0.8 s duration.
    /// </summary>
    [Fact]
    public void ExplosionDamagesWhatEntersForItsDuration()
    {
        Play.Level(1);
        HealthSystem[] column = RightColumn();
        var go = new GameObject("Explosion");
        go.transform.position = column[0].transform.position + new Vector3(0, 0, -3);
        var sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 0.8f;
        var explosion = go.AddComponent<Explosion>();
        explosion.SetExplosion(new Explosion.ExplosionSettings { duration = 0.8f, radius = 0.8f, damage = 5, hitLayer = AbilityUtility.HitLayer.EnemyUnblocked }, null);
        Play.Do("wait 0.75");
        Assert.True(explosion && column[0].currentHealth == 15);
        Play.Do("wait 0.5");
        Assert.True(!explosion && column[1].currentHealth == 20);
    }

    /// <summary>
    /// Near and far are captured before the shockwave; near enemies must be destroyed, far ones
    /// left at 20 health, and the wave itself gone about 1.1 s after use.
    /// </summary>
    [Fact]
    public void ShockwaveGrowsAndDamagesEnemies()
    {
        Play.Level(1, "wait 1.3");
        HealthSystem[] near = Enemies(p => p.z < 0), far = Enemies(p => p.z > 0);
        Use(PickUp.Shockwave);
        Play.Do("wait 0.5");
        Shockwave wave = Play.One<Shockwave>();
        // The precision of 0 rounds both values to whole numbers, so this checks the radius only
        // to the nearest unit.
        Assert.Equal(3, wave.GetComponent<CapsuleCollider>().radius, 0);
        Play.Do("wait 0.6");
        Assert.False(wave);
        Assert.All(near, e => Assert.False(e));
        Assert.All(far, e => Assert.Equal(20, e.currentHealth));
    }

    [Fact]
    public void LaserPhasesDamagePerSecondAndHitEffects()
    {
        Play.Level(1);
        HealthSystem enemy = RightColumn()[0];
        Steps.Aim(enemy.transform.position);
        Use(PickUp.Laser);
        Play.Do("wait 0.5");
        DirectionalLaser laser = Play.One<DirectionalLaser>();
        // Sits 21 units along the beam on the enemy layer; its untouched 100 health at the end
        // shows the beam never reached it.
        var beyond = new GameObject("Beyond") { layer = Host.EnemyLayer }.AddComponent<HealthSystem>();
        beyond.gameObject.AddComponent<BoxCollider>().transform.position = laser.transform.position + laser.transform.forward * 21;
        beyond.currentHealth = 100;
        Assert.Equal(LaserState.charging, laser.state);
        Assert.Equal(10, laser.laserLineEffect.EndPos.z, 0);
        Play.Do("wait 0.7");
        Assert.Equal(LaserState.active, laser.state);
        HitPair pair = laser.hits.Single(h => h.hit.transform == enemy.transform);
        Assert.True(pair.effect.playing && pair.effect.transform.position == pair.hit.point);
        float health = enemy.currentHealth;
        Play.Do("wait 0.2");
        // 6 damage in 0.2 s is a rate of 30 per second, compared to the nearest whole number.
        Assert.Equal(6, health - enemy.currentHealth, 0);
        Play.Do("wait 1.8");
        Assert.False(enemy || pair.effect);
        Play.Do("wait 0.1");
        // After the active phase the beam's start is expected to have moved past z 1.
        Assert.True(laser.laserLineEffect.StartPos.z > 1);
        Play.Do("wait 0.5");
        Assert.True(!laser && beyond.currentHealth == 100);
    }

    /// <summary>
    /// Five boxes stand at z 2, 4, 6, 8 and 10 (2 + 2i); only index 1 and 2 are tagged, with their
    /// own names, and only the untagged ones get a HealthSystem. Hit names are sorted, so the
    /// result does not depend on the order the hits come back in.
    /// </summary>
    [Fact]
    public void LaserHitsCutAtBlockerOrKeepOnlyHealth()
    {
        Play.Menu();
        var laser = new GameObject("Laser").AddComponent<DirectionalLaser>();
        laser.laserLineEffect = new GameObject("Line").AddComponent<VolumetricLineBehavior>();
        GameObject[] boxes = new[] { "Front", "Shield", "Environment", "Back", "Beyond" }.Select((name, i) =>
        {
            var go = new GameObject(name) { tag = i == 1 || i == 2 ? name : "Untagged", layer = Host.EnemyLayer };
            go.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0.5f, 2 + 2 * i);
            if (go.tag == "Untagged") go.AddComponent<HealthSystem>();
            return go;
        }).ToArray();
        string Hits(bool blockable)
        {
            laser.Initialize(Prefabs.Settings(Host.EnemyLayer, 10, 1, 9, 1, 1) with { blockable = blockable }, null);
            return string.Join(" ", laser.GetHits().Select(h => h.transform.name).OrderBy(n => n));
        }
        Assert.Equal("Front Shield", Hits(true));
        // Without its tag, Shield is a plain collider with no HealthSystem; the expected list
        // still reports it but now runs on to Environment.
        boxes[1].tag = "Untagged";
        Assert.Equal("Environment Front Shield", Hits(true));
        // Without blocking, only boxes with a HealthSystem are listed, and Beyond at z 10 is not
        // among them.
        Assert.Equal("Back Front", Hits(false));
    }

    [Fact]
    public void DeactivatedLaserStillRemovesItsHitEffects()
    {
        Play.Menu();
        DirectionalLaser laser = Prefabs.Laser(null, "Laser");
        HealthSystem[] targets = new[] { 3, 5 }.Select(z =>
        {
            var go = new GameObject("Target") { layer = Host.EnemyLayer };
            go.AddComponent<BoxCollider>().transform.position = new Vector3(0, 0.5f, z);
            var health = go.AddComponent<HealthSystem>();
            health.currentHealth = 100;
            return health;
        }).ToArray();
        laser.Initialize(Prefabs.Settings(Host.EnemyLayer, 1, 1, 10, 5, 1) with { staticPosition = true, useCustomDirection = true }, null);
        laser.Activate();
        Play.Do("wait 1.2");
        // Captured before the target moves and the laser is deactivated, so every effect can be
        // checked later even if hits changes.
        UnityEngine.VFX.VisualEffect[] effects = laser.hits.Select(h => h.effect).ToArray();
        Assert.Equal(2, effects.Length);
        // Moves the first target sideways out of the beam before Deactivate; its effect must still
        // be removed along with the other one.
        targets[0].transform.position = new Vector3(5, 0.5f, 3);
        Play.Do("wait 0.1");
        laser.Deactivate();
        Play.Do("wait 1.1");
        Assert.All(effects, e => Assert.True(e == null));
    }

    /// <summary>
    /// New gives X its own child and points the Z holder and both Z parts at one shared child. Grow
    /// starts a marker toward scale 3,1,3 at speed 2,0,2, waits 1.5 s, and reports whether the
    /// callback ran plus both scales rounded to whole numbers with the invariant culture. The
    /// expected strings follow the enum's declaration order.
    /// </summary>
    [Fact]
    public void GroundMarkerGrowsByItsScaleMode()
    {
        Play.Menu();
        GroundMarker New()
        {
            var marker = new GameObject("Marker").AddComponent<GroundMarker>();
            marker.markerX = Host.Child(marker.transform, "X").transform;
            marker.markerZHolder = marker.markerZ1 = marker.markerZ2 = Host.Child(marker.transform, "Z").transform;
            return marker;
        }
        string Grow(GroundMarker.ScaleMode mode, GroundMarker marker)
        {
            bool done = false;
            marker.Initialize(_ => done = true, new GroundMarker.GroundMarkerSettings { scaleMode = mode, targetScale = new Vector3(3, 1, 3), scaleSpeed = new Vector3(2, 0, 2) });
            marker.Activate();
            Play.Do("wait 1.5");
            return FormattableString.Invariant($"{done} {marker.markerX.localScale.x:0} {marker.markerZHolder.localScale.z:0}");
        }
        Assert.Equal(new[] { "True 3 3", "True 3 1", "True 1 3", "False 3 2", "False 2 3" }, Enum.GetValues<GroundMarker.ScaleMode>().Select(m => Grow(m, New())));
        GroundMarker reused = New();
        Grow(GroundMarker.ScaleMode.x, reused);
        reused.Deactivate();
        // The reused marker's earlier X growth must not carry over: after Deactivate and a z run,
        // X reads 1.
        Assert.Equal("True 1 3", Grow(GroundMarker.ScaleMode.z, reused));
    }

    [Fact]
    public void ParriedBulletSendsLightningAndSound()
    {
        Play.Level(1, "wait 3.2");
        // Seeding before Chaos fixes the enemies' random choices, so the same bullet reaches the
        // player on every run.
        Random.InitState(6);
        Steps.To(State.Chaos);
        BasicBullet Coming() => Play.All<BasicBullet>().FirstOrDefault(b => Vector3.Distance(b.transform.position, Player.position) < 5);
        // The polling output is kept because the parry sound may be printed during any of the
        // steps that follow.
        string log = Steps.Until(() => Coming() != null, 5);
        Steps.Aim(Coming().transform.position);
        log += Play.Do("input Action2");
        log += Steps.Until(() => Play.One<ParryLightning>(), 1);
        ParryLightning lightning = Play.One<ParryLightning>();
        Assert.Contains("[sound] parry", log);
        // The lightning is expected to target a BulletShieldEnemy and leave it at 20 health.
        Assert.True(lightning.EnemyTransform.GetComponent<BulletShieldEnemy>() && lightning.EnemyTransform.GetComponent<HealthSystem>().currentHealth == 20);
    }
}
