// Scene 1, the level, as its scene file holds it: camera, managers, player, HUD, in-game UI, bounds.
using System;
using System.Linq;
using Game;
using Game.Abilities;
using Game.Player;
using Game.Testing;
using Levels;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    public static class LevelScene
    {
        private static readonly string[] Dialogues =
        {
            "Move with [key_movement], aim and shoot with [key_fire0].",
            "Raise a shield with [key_fire1]: it turns bullets back on their shooter.",
            "Pick-ups lie around the arena; use the one you hold with [key_fire2].",
            "A bullet that meets your shield ([key_fire1]) is parried.",
            "Last wave: [key_fire0], [key_fire1] and [key_fire2] are yours.",
            "Tutorial complete! Keep moving with [key_movement]."
        };

        private static readonly string[] PopUps =
        {
            "Shoot with [key_fire0].",
            "The world swaps between Order and Chaos! Dodge with [key_movement], shield with [key_fire1], use pick-ups with [key_fire2]."
        };

        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 30, 0);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);

            var level = new GameObject("LevelManager").AddComponent<LevelManager>();
            level.floorTilePrefab = Prefabs.FloorTile();
            level.floorSize = new Vector2Int(10, 10);
            level.floorTileSize = new Vector2(2, 2);

            // Red runs 0.2 to 0.8 along x, so a sweep passes across the arena.
            var texture = new Texture2D(8, 8);
            for (int x = 0; x < 8; x++)
            {
                for (int y = 0; y < 8; y++) texture.SetPixel(x, y, new Color(0.2f + 0.6f * x / 7, 0, 0.5f));
            }
            Host.Set(new GameObject("StateManager").AddComponent<StateManager>(), "_transitionTex", texture);
            new GameObject("GamePause").AddComponent<GamePause>();
            new GameObject("ScoreManager").AddComponent<ScoreManager>();
            Host.Set(new GameObject("PickUpManager").AddComponent<PickUpManager>(), "pickUpPrefab", Prefabs.PickUp());
            var spawner = new GameObject("PickUpSpawner").AddComponent<PickUpSpawner>();
            spawner.spawnPositions.Add(new Vector3(-7, 0.5f, 0));
            spawner.spawnPositions.Add(new Vector3(7, 0.5f, 0));

            Zone("Bounds", 19);
            Zone("DeathZone", 50);
            Player();
            Hud();
            IngameUi();
        }

        private static void Zone(string tag, float size)
        {
            var zone = new GameObject(tag) { tag = tag }.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(size, 10, size);
        }

        private static void Player()
        {
            var player = new GameObject("Player") { tag = "Player", layer = Host.PlayerLayer };
            player.transform.position = new Vector3(0, 0.5f, -6);
            player.AddComponent<Rigidbody>();
            player.AddComponent<CapsuleCollider>();
            player.AddComponent<PlayerInput>().Bind("wasd_mouse", "Rotate", "MouseDeltaToInitPos");
            player.AddComponent<PlayerHealthSystem>().maxHealth = 100;

            var controller = player.AddComponent<PlayerController>();
            Host.Set(controller, "bulletInstantiate", Prefabs.InstantiateAt(1, Prefabs.Bullet("PlayerBullet", "Untagged", "player_shot")));
            Host.Set(controller, "bulletSettings", new BasicBullet.BulletSettings { speed = 20, damage = 10, hitLayer = AbilityUtility.HitLayer.EnemyBlocked });
            Host.Set(controller, "action1Cooldown", 0.3f);
            Host.Set(controller, "shieldInstantiate", Prefabs.InstantiateAt(1.5f, Prefabs.Shield("PlayerShield")));
            Host.Set(controller, "shieldSettings", new BasicShield.ShieldSettings { distance = 1.5f, activeTime = 1 });

            var pickUps = player.AddComponent<PickUpController>();
            Host.Set(pickUps, "laserPrefab", Prefabs.Prefab(Prefabs.Laser(null, "PlayerLaser")));
            Host.Set(pickUps, "laserSettings", Prefabs.Settings(Host.EnemyLayer, 30, 1, 20, 2, -1) with { blockable = false });
            Host.Set(pickUps, "shockwavePrefab", Prefabs.Prefab(Prefabs.Shockwave(null, AbilityUtility.HitLayer.EnemyUnblocked)));
            Host.Set(pickUps, "shockwaveScale", 12f);
            Host.Set(pickUps, "shockwaveDuration", 1f);
            Host.Set(pickUps, "shockwaveDamage", 30);
            Host.Set(pickUps, "fullShieldPrefab", Prefabs.FullShield());
            Host.Set(pickUps, "fullShieldSettings", new FullShield.ShieldSettings { radius = 1.5f, activeTime = 5 });
            Host.Set(pickUps, "healthUpAmount", 25f);
            Host.Set(pickUps, "attackUpAmount", 5);
            player.AddComponent<PlayerEntity>();
        }

        private static void Hud()
        {
            RectTransform hud = Host.Canvas("HUD");
            var handler = hud.gameObject.AddComponent<PlayerUIHandler>();
            Host.Set(handler, "healthSlider", Host.Child(hud, "HealthSlider").AddComponent<Slider>());
            Sprite[] sprites = Enum.GetNames(typeof(PickUp)).Select(n => new Sprite("pickup_" + n)).ToArray();
            var image = Host.Child(hud, "PickUpImage").AddComponent<Image>();
            image.sprite = sprites[0];
            Host.Set(handler, "pickUpImage", image);
            Host.Set(handler, "pickUpSprites", sprites);
            Host.Set(handler, "pickupAbilityText", Host.Tmp(hud, "PickUpText", "Current pick-up ability: None"));
            Host.Set(handler, "radialSliderCooldown1", Cooldown(hud, "Action1Cooldown"));
            Host.Set(handler, "radialSliderCooldown2", Cooldown(hud, "Action2Cooldown"));
        }

        private static Image Cooldown(Transform hud, string name)
        {
            var image = Host.Child(hud, name).AddComponent<Image>();
            image.sprite = new Sprite("radial");
            image.fillAmount = 0;
            return image;
        }

        private static void IngameUi()
        {
            RectTransform canvas = Host.Canvas("IngameUI");
            var ui = canvas.gameObject.AddComponent<IngameUIHandler>();
            ui.endScreen = Host.Panel(canvas, "EndScreen", false);
            ui.victoryScreen = (RectTransform)Host.Label(ui.endScreen, "VictoryScreen", "Victory!", false).transform;
            ui.loseScreen = (RectTransform)Host.Label(ui.endScreen, "LoseScreen", "You lost!", false).transform;
            ui.nextLevelButton = (RectTransform)Host.Button(ui.endScreen, "NextLevelButton", "Next level").transform;
            ui.victorySound = new AudioClip("victory");
            ui.loseSound = new AudioClip("lose");
            ui.tutorialLevelIndex = 0;
            ui.dialogueHolder = Host.Panel(canvas, "DialogueHolder", false);
            ui.tutorialDialogueHolder = Host.Panel(ui.dialogueHolder, "TutorialDialogue", false);
            ui.tutorialPopUpHolder = Host.Panel(ui.dialogueHolder, "TutorialPopUp", false);
            ui.tutorialDialogueTexts = Dialogues.Select((text, i) => Host.Tmp(ui.tutorialDialogueHolder, "Dialogue" + i, text, false)).ToList();
            ui.tutorialPopUpTexts = PopUps.Select((text, i) => (RectTransform)Host.Tmp(ui.tutorialPopUpHolder, "PopUp" + i, text, false).transform).ToList();
        }
    }
}
