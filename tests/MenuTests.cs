// The menu scene as the player clicks through it.
using System.Linq;
using Game;
using Levels;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

/// <summary>
/// The three tests drive the menu scene only through "click" commands, then read panel visibility,
/// the selected control and the stored settings, so each assertion checks what a player would see
/// after that click.
/// </summary>
public class MenuTests
{
    [Fact]
    public void MainMenuOpensEachPanelAndQuits()
    {
        Play.Menu();
        Assert.Equal("LevelSelectionButton", Selectable.selected.name);
        // Each tuple holds the button that opens a panel, the button that leaves it and the
        // panel's name; the Credits panel is left through BackToMainMenu, not MainMenuButton.
        foreach (var (open, back, panel) in new[]
                 {
                     ("LevelSelectionButton", "LevelSelectionMenuHandler.MainMenuButton", "LevelSelection"),
                     ("SettingsButton", "SettingsMenuHandler.MainMenuButton", "Settings"),
                     ("CreditsButton", "CreditsMenuHandler.BackToMainMenu", "Credits")
                 })
        {
            Play.Do("click MainMenuHandler." + open);
            Assert.True(Kit.Shown(panel));
            Assert.False(Kit.Shown("MainMenu"));
            // Moving the selection onto a control inside the panel first means the later check
            // proves that going back re-selects LevelSelectionButton instead of keeping the old
            // selection.
            Play.All<Selectable>().FirstOrDefault()?.Select();
            Play.Do("click " + back);
            Assert.False(Kit.Shown(panel));
            Assert.True(Kit.Shown("MainMenu"));
            Assert.Equal("LevelSelectionButton", Selectable.selected.name);
        }
        // The quit flag starts false, so the assertion after the Quit click shows that this click
        // set it.
        Assert.False(Engine.quit);
        Play.Do("click MainMenuHandler.QuitButton");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LevelSelectionPreviewsStoresAndLoads()
    {
        Play.Menu("click MainMenuHandler.LevelSelectionButton");
        Image preview = Play.All<Image>().Single(i => i.name == "LevelPreview");
        // PlayButton stays hidden until a level is chosen; reopening the panel later hides it
        // again.
        Assert.False(Kit.Shown("PlayButton"));
        // SelectLevel takes a zero-based index, so index 1 shows the preview for level 2 and
        // stores 1 in the settings.
        Play.Do("click LevelSelectionMenuHandler.SelectLevel 1");
        Assert.Equal("preview_level2", preview.overrideSprite.name);
        Assert.True(Kit.Shown("PlayButton"));
        Assert.Equal(1, SettingsManager.instance.levelIndex);
        // Level3 has no preview image, so selecting index 2 writes a warning to the output and
        // keeps the level 2 sprite, yet the stored index still moves to 2.
        Assert.Contains("Warning: No preview image exists for Level3", Play.Do("click LevelSelectionMenuHandler.SelectLevel 2"));
        Assert.Equal("preview_level2", preview.overrideSprite.name);
        Assert.Equal(2, SettingsManager.instance.levelIndex);
        Play.Do("click LevelSelectionMenuHandler.MainMenuButton");
        // Leaving the panel clears the override sprite, so a later visit starts without a stale
        // preview.
        Assert.Null(preview.overrideSprite);
        Assert.True(Kit.Shown("MainMenu"));
        Play.Do("click MainMenuHandler.LevelSelectionButton");
        Assert.False(Kit.Shown("PlayButton"));
        // The short wait lets loading level 1 replace the menu scene, after which no
        // MainMenuHandler is left.
        Play.Do("click LevelSelectionMenuHandler.SelectLevel 1", "click LevelSelectionMenuHandler.LoadLevel", "wait 0.05");
        Assert.Null(Play.One<MainMenuHandler>());
        Assert.Equal(1, LevelManager.inst.currentLevel);
    }

    [Fact]
    public void SettingsStoreSchemesAndShowThem()
    {
        string shown = Play.Menu("click MainMenuHandler.SettingsButton", "click SettingsMenuHandler.ControlsMenuButton", "show");
        Assert.Contains("SchemeText: \"Keyboard + Mouse\"", shown);
        // The controls panel replaces the settings overview instead of stacking on it; the Audio
        // and UI panels below follow the same rule.
        Assert.False(Kit.Shown("Overview"));
        shown = Play.Do("click SettingsMenuHandler.SetControlScheme gamepad", "show");
        Assert.Equal("gamepad", SettingsManager.instance.bindingGroup);
        Assert.Contains("SchemeText: \"Gamepad\"", shown);
        Assert.Contains("MovementText: \"Left Stick / D-Pad\"", shown);
        shown = Play.Do("click SettingsMenuHandler.SetControlScheme joystick", "show");
        // The unrecognised scheme name "joystick" shows "--" in six text fields, counted as the
        // lines of the "show" output that end that way.
        Assert.Equal(6, shown.Split('\n').Count(l => l.EndsWith("Text: \"--\"")));

        Play.Do("click SettingsMenuHandler.BackToOverview", "click SettingsMenuHandler.AudioMenuButton");
        Assert.True(Kit.Shown("Audio"));
        Assert.False(Kit.Shown("Controls") || Kit.Shown("Overview"));
        Play.Do("click SettingsMenuHandler.BackToOverview", "click SettingsMenuHandler.UIMenuButton");
        Assert.True(Kit.Shown("UI"));
        Assert.False(Kit.Shown("Audio") || Kit.Shown("Overview"));
        Image preview = Play.All<Image>().Single(i => i.name == "UIPreview");
        Play.Do("click SettingsMenuHandler.SetUIScheme true");
        Assert.True(SettingsManager.instance.isDiegetic);
        Assert.Equal("ui_diegetic", preview.sprite.name);
        Play.Do("click SettingsMenuHandler.SetUIScheme false");
        Assert.False(SettingsManager.instance.isDiegetic);
        Assert.Equal("ui_non_diegetic", preview.sprite.name);
        Play.Do("click SettingsMenuHandler.BackToOverview", "click SettingsMenuHandler.MainMenuButton");
        Assert.True(Kit.Shown("MainMenu"));
        Assert.False(Kit.Shown("Settings"));
    }
}
