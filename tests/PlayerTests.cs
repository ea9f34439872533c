// The player's controls, the HUD and pick-ups; pick-up kinds and cooldown events.
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Player;
using Game.Testing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

public class PlayerTests
{
    /// <summary>
    /// Vectors count as equal within 0.05 units; the actual vector is used as the failure message.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.05f, actual.ToString());

    private static Image Hud(string name) => Play.All<Image>().Single(i => i.name == name);

    [Fact]
    public void PlayerMovesAimsShootsAndShields()
    {
        Play.Level(1, "input Move 1 0", "wait 0.5", "input Move 0 0");
        var player = PlayerEntity.inst;
        Assert.InRange(player.transform.position.x, 2.4f, 2.6f);
        Vector3 screen = Camera.main.WorldToScreenPoint(player.transform.position);
        Play.Do($"input Rotate {screen.x - 50} {screen.y}");
        Near(-Vector3.right, player.transform.forward);

        // The second Action1 press falls inside the 0.3 s cooldown, so only one bullet spawns,
        // moving at 20 units per second along the -x facing; waiting 0.25 s more, 0.35 s in all,
        // clears the cooldown and a second shot spawns.
        Play.Do("input Action1", "input Action1", "wait 0.1");
        GameObject[] bullets = Kit.Named("PlayerBullet(Clone)");
        Assert.Single(bullets);
        Near(-Vector3.right * 20, bullets[0].GetComponent<Rigidbody>().velocity);
        Play.Do("wait 0.25", "input Action1", "wait 0.02");
        Assert.Equal(2, Kit.Named("PlayerBullet(Clone)").Length);

        // A doubled Action2 press likewise yields one shield, placed 1.5 units ahead of the player
        // along its -x facing.
        Play.Do("input Action2", "input Action2", "wait 0.05");
        GameObject[] shields = Kit.Named("PlayerShield(Clone)");
        Assert.Single(shields);
        Near(player.transform.position - Vector3.right * 1.5f, shields[0].transform.position);

        Kit.Go(1, "gamepad");
        // Under the gamepad scheme, Rotate takes a stick direction rather than a screen point, so
        // (0, -1) turns the player to face back along -z.
        Play.Do("input Rotate 0 -1");
        Near(Vector3.back, PlayerEntity.inst.transform.forward);
    }

    [Fact]
    public void HudShowsHealthPickUpAndCooldowns()
    {
        Play.Level(1);
        var health = Play.One<Slider>();
        Assert.Equal((100f, 100f), (health.value, health.maxValue));
        // 30 damage takes the slider from 100 to 70; the HealthUp pick-up then restores 25, giving
        // 95, and once it is used the HUD icon returns to pickup_None.
        PlayerEntity.inst.healthSystem.DealDamage(30);
        Assert.Equal(70, health.value);
        PlayerEntity.inst.pickUpController.SetPickUp(PickUp.HealthUp);
        Assert.Equal("pickup_HealthUp", Hud("PickUpImage").sprite.name);
        Assert.Equal("Current pick-up ability: HealthUp", Play.One<TMPro.TextMeshProUGUI>().text);
        Play.Do("input Action3");
        Assert.Equal(95, health.value);
        Assert.Equal("pickup_None", Hud("PickUpImage").sprite.name);

        // Action1's cooldown is 0.3 s, so 0.1 s in, its fill is about 0.2 / 0.3 ≈ 0.67, while
        // Action2, just pressed, is full; after 0.3 s more, Action1 has expired to 0 and Action2's
        // 2 s cooldown reads 1.7 / 2 = 0.85.
        Play.Do("input Action1", "wait 0.1", "input Action2");
        Assert.InRange(Hud("Action1Cooldown").fillAmount, 0.6f, 0.72f);
        Assert.Equal(1, Hud("Action2Cooldown").fillAmount);
        Play.Do("wait 0.3");
        Assert.Equal(0, Hud("Action1Cooldown").fillAmount);
        Assert.InRange(Hud("Action2Cooldown").fillAmount, 0.83f, 0.87f);
    }

    [Fact]
    public void SpawnerRefillsAndThePlayerCollectsAndUses()
    {
        Play.Level(1, "wait 0.4");
        PickUpSpawner spawner = PickUpSpawner.inst;
        Transform item = spawner.instances[1];
        PickUp kind = item.GetComponent<PickUpItem>().pickUp;
        Assert.NotEqual(PickUp.None, kind);
        var held = new List<PickUp>();
        PlayerEntity.inst.pickUpController.PickUpChanged += (s, e) => held.Add(((PickUpEventArgs)e).PickUp);
        // The out-and-back path walks the player over the item in spawner slot 1; a destroyed
        // Unity object compares equal to null, which is how the item and the emptied slot are
        // checked.
        Play.Do("input Move 0.7 0.6", "wait 2", "input Move -0.7 -0.6", "wait 1", "input Move 0 0");
        Assert.True(item == null);
        Assert.Equal(new[] { kind }, held);
        Assert.True(spawner.instances[1] == null);
        // About 0.6 s after collection the slot refills at (7, 0.5, 0); using the held pick-up
        // then raises a change event carrying None.
        Play.Do("wait 0.6");
        Assert.True(spawner.instances[1]);
        Assert.Equal(new Vector3(7, 0.5f, 0), spawner.instances[1].position);
        Play.Do("input Action3");
        Assert.Equal(new[] { kind, PickUp.None }, held);
    }

    [Fact]
    public void EachPickUpKindDoesItsWork()
    {
        Play.Level(1);
        var player = PlayerEntity.inst;
        var health = player.healthSystem;
        void Use(PickUp kind)
        {
            player.pickUpController.SetPickUp(kind);
            Play.Do("input Action3", "wait 0.05");
        }

        Use(PickUp.Laser);
        var laser = Play.One<DirectionalLaser>();
        Assert.Equal(Laser.LaserState.charging, laser.state);
        Use(PickUp.Shockwave);
        var wave = Play.One<Shockwave>();
        Assert.Equal((12f, 30), (wave.scale, wave.damage));
        Near(player.transform.position, wave.transform.position);
        Use(PickUp.ShieldUp);
        var shield = Play.One<FullShield>();
        Near(player.transform.position, shield.transform.position);
        Assert.Equal(player.gameObject.layer, shield.gameObject.layer);
        // HealthUp restores 25 but stops at full health: 90 becomes 100, while 50 becomes 75.
        health.DealDamage(10);
        Use(PickUp.HealthUp);
        Assert.Equal(100, health.currentHealth);
        health.DealDamage(50);
        Use(PickUp.HealthUp);
        Assert.Equal(75, health.currentHealth);
        Use(PickUp.AttackUp);
        // This second Action3 press has no pick-up behind it, so health stays at 75, while
        // AttackUp has raised bullet damage to 15.
        Play.Do("input Action3", "wait 0.05");
        Assert.Equal((15, 75f), (Kit.Field<BasicBullet.BulletSettings>(player.playerController, "bulletSettings").damage, health.currentHealth));
    }

    [Fact]
    public void CooldownEventsCountDownToZero()
    {
        Play.Level(1);
        var controller = PlayerEntity.inst.playerController;
        var first = new List<CooldownEventArgs>();
        var second = new List<CooldownEventArgs>();
        controller.Action1CooldownChanged += (s, e) => first.Add((CooldownEventArgs)e);
        controller.Action2CooldownChanged += (s, e) => second.Add((CooldownEventArgs)e);
        Play.Do("input Action1", "wait 0.5");
        // Each Action1 event carries the full 0.3 s cooldown, with a current value that falls
        // strictly at every update down to exactly 0; the 18 to 21 range pins how many updates the
        // countdown spans.
        Assert.Equal(0.3f, first[0].Current);
        Assert.All(first, e => Assert.Equal(0.3f, e.Cooldown));
        Assert.Equal(0, first[^1].Current);
        Assert.True(first.Zip(first.Skip(1)).All(p => p.First.Current > p.Second.Current));
        Assert.InRange(first.Count, 18, 21);

        Play.Do("input Action2", "wait 0.5");
        Assert.Equal(2f, second[0].Current);
        Assert.True(second[^1].Current > 1);
        int count = first.Count;
        // ResetCooldowns zeroes both timers and sends one more Action1 event even though that
        // timer already read 0; Action2 can then fire again well inside its 2 s cooldown.
        controller.ResetCooldowns();
        Assert.Equal(0, second[^1].Current);
        Assert.Equal(0, first[^1].Current);
        Assert.Equal(count + 1, first.Count);
        Play.Do("wait 0.2", "input Action2");
        Assert.Equal(2f, second[^1].Current);
    }
}
