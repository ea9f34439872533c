// Scene 0, the menu, as its scene file holds it; with the managers kept across loads and the three levels.
using System.Collections.Generic;
using System.Linq;
using Game;
using Levels;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Pattern = Levels.Pack.SpawningPattern;

namespace Example
{
    public static class MenuScene
    {
        public static void Build()
        {
            Persistent();
            RectTransform canvas = Host.Canvas("Canvas");
            RectTransform main = Host.Panel(canvas, "MainMenu");
            RectTransform levels = Host.Panel(canvas, "LevelSelection", false);
            RectTransform settings = Host.Panel(canvas, "Settings", false);
            RectTransform credits = Host.Panel(canvas, "Credits", false);

            var mainMenu = main.gameObject.AddComponent<MainMenuHandler>();
            Host.Set(mainMenu, "levelSelectionMenu", levels.gameObject);
            Host.Set(mainMenu, "settingsMenu", settings.gameObject);
            Host.Set(mainMenu, "credits", credits.gameObject);
            Host.Button(main, "LevelSelectionButton", "Play").gameObject.AddComponent<SelectUIOnEnable>();
            Host.Button(main, "SettingsButton", "Settings");
            Host.Button(main, "CreditsButton", "Credits");
            Host.Button(main, "QuitButton", "Quit");

            var selection = levels.gameObject.AddComponent<LevelSelectionMenuHandler>();
            Host.Set(selection, "mainMenu", main.gameObject);
            Host.Set(selection, "levelPreview", Host.Child(levels, "LevelPreview").AddComponent<Image>());
            Host.Set(selection, "levelPreviewSprites", new List<Sprite> { new Sprite("preview_level1"), new Sprite("preview_level2") });
            for (int i = 1; i <= 3; i++) Host.Button(levels, "Level" + i + "Button", "Level " + i);
            Host.Set(selection, "playButton", Host.Button(levels, "PlayButton", "Play", false).gameObject);

            var menu = settings.gameObject.AddComponent<SettingsMenuHandler>();
            Host.Set(menu, "mainMenu", main.gameObject);
            Host.Set(menu, "settingsMenuOverview", Host.Label(settings, "Overview", "Controls / Audio / UI").gameObject);
            RectTransform controls = Host.Panel(settings, "Controls", false);
            Host.Set(menu, "controlsMenu", controls.gameObject);
            Host.Set(menu, "audioMenu", Host.Label(settings, "Audio", "Volume", false).gameObject);
            RectTransform ui = Host.Panel(settings, "UI", false);
            Host.Set(menu, "uiMenu", ui.gameObject);
            foreach (string text in new[] { "schemeText", "action1Text", "action2Text", "action3Text", "movementText", "rotationText" })
            {
                Host.Set(menu, text, Host.Label(controls, char.ToUpper(text[0]) + text.Substring(1), ""));
            }
            var preview = Host.Child(ui, "UIPreview").AddComponent<Image>();
            preview.sprite = new Sprite("ui_non_diegetic");
            Host.Set(menu, "previewImage", preview);
            Host.Set(menu, "diegeticSprite", new Sprite("ui_diegetic"));
            Host.Set(menu, "nonDiegeticSprite", preview.sprite);

            Host.Set(credits.gameObject.AddComponent<CreditsMenuHandler>(), "mainMenu", main.gameObject);
            Host.Label(credits, "CreditsText", "Made by the team");
        }

        /// <summary>
        /// The managers that live on across loads; on a return to the menu their duplicates
        /// destroy themselves.
        /// </summary>
        private static void Persistent()
        {
            new GameObject("SettingsManager").AddComponent<SettingsManager>();
            var audio = new GameObject("AudioManager");
            audio.AddComponent<AudioSource>();
            audio.AddComponent<AudioManager>();
            new GameObject("LevelInfoHolder").AddComponent<LevelInfoHolder>().levels = Levels();
        }

        private static List<Level> Levels()
        {
            Transform noAttack = Prefabs.NoAttackEnemy();
            Transform shield = Prefabs.BulletShieldEnemy("BulletShieldEnemy", 30, 1);
            // Held at y = 3.12 and turned 90 degrees on x: its box's z reaches the ground, and its
            // shield turns around it outside the box.
            Transform boss1 = Prefabs.BulletShieldEnemy("Boss1", 150, 1.5f);
            boss1.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 7);
            Transform laser = Prefabs.LaserEnemy();
            Transform pillar = Prefabs.BossPillar();

            var tutorial = new Level { waveDelay = 2 };
            tutorial.levelObjects.Add(new LevelObject { levelObjectPrefab = Prefabs.TrainingDummy(), position = new Vector3(4, 0.5f, 0) });
            for (int i = 0; i < 5; i++) tutorial.waves.Add(WaveOf(false, PackOf(noAttack, 1, Pattern.box, 0)));

            var level1 = new Level { waveDelay = 3 };
            level1.waves.Add(WaveOf(true, PackOf(noAttack, 2, Pattern.box, 0), PackOf(noAttack, 3, Pattern.twolines, 4)));
            level1.waves.Add(WaveOf(true, PackOf(shield, 3, Pattern.cross, 2)));
            level1.waves.Add(WaveOf(true, PackOf(laser, 3, Pattern.sphere, 6), PackOf(noAttack, 3, Pattern.rectangle, 1)));
            level1.waves.Add(WaveOf(false, PackOf(noAttack, 3, Pattern.circle, 7),
                PackOf(boss1, 1, Pattern.box, 0, MovementPattern.Boss_Shotgun)));

            var level2 = new Level();
            level2.waves.Add(WaveOf(false, PackOf(Prefabs.Boss2(), 1, Pattern.box, 0, MovementPattern.Boss_Lasers)));
            foreach (Vector3 position in new[] { new Vector3(-5, 0.5f, -5), new Vector3(5, 0.5f, -5), new Vector3(5, 0.5f, 5), new Vector3(-5, 0.5f, 5) })
            {
                level2.levelObjects.Add(new LevelObject { levelObjectPrefab = pillar, position = position });
            }
            return new List<Level> { tutorial, level1, level2 };
        }

        private static Wave WaveOf(bool spawnIfNotClear, params Pack[] packs) => new Wave { spawnIfNotClear = spawnIfNotClear, packs = packs.ToList() };

        private static Pack PackOf(Transform prefab, int size, Pattern pattern, int direction, MovementPattern movement = MovementPattern.Line) => new Pack
        {
            prefab = prefab, packSize = size, enemySize = new Vector3(1.5f, 1, 1.5f), direction = direction,
            spawningPattern = pattern, movementPattern = movement
        };
    }
}
