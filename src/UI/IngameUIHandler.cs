/*
 * Runs the in-game end screen and the tutorial overlays. LoadEndScreen shows a win or lose panel
 * once and hides the next-level button on the last level, and the scene-loading buttons reset the
 * time scale first. Tutorial dialogues are indexed by wave number and popups by event id. Both
 * replace input placeholders in their text with the key names of the current binding scheme before
 * showing it under the shared dialogue holder. The close methods hide what the matching open
 * shows, and closing certain dialogue texts chains to the next text or to the victory screen.
 */
using System.Collections.Generic;
using Game;
using Levels;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class IngameUIHandler : MonoBehaviour
    {
        public static IngameUIHandler inst;
        
        [Header("Game Ending")]
        public RectTransform endScreen;
        public RectTransform victoryScreen;
        public RectTransform loseScreen;
        public RectTransform nextLevelButton;

        public AudioClip victorySound;
        public AudioClip loseSound;

        private bool _endScreenLoaded = false;
        
        [Header("Tutorial")]
        public int tutorialLevelIndex;
        public RectTransform dialogueHolder;
        public RectTransform tutorialDialogueHolder;
        public RectTransform tutorialPopUpHolder;
        public List<TextMeshProUGUI> tutorialDialogueTexts;
        public List<RectTransform> tutorialPopUpTexts  = new List<RectTransform>();

        /// <summary>
        /// Index of the dialogue text last opened, or -1 when none; CloseTutorialDialogue uses it
        /// to pick what to hide and what follows.
        /// </summary>
        private int activeTutorialText = -1;
        private int activeEventPanel = -1;

        /// <summary>
        /// Set by the first wave 3 request and never cleared, so every later close of text 2 chains
        /// to text 3.
        /// </summary>
        private bool hasShownFirstWave3Panel;

        /// <summary>
        /// Keeps the first instance; later duplicates lose this component but keep their
        /// GameObject.
        /// </summary>
        private void Awake() {
            if (!inst)
            {
                inst = this;
            }
            else if (inst != this)
            {
                Destroy(this);
            }
        }

        public void LoadEndScreen(bool won) {
            // Guard so repeated win or lose calls in one scene show the screen and play the sound
            // only once.
            if (_endScreenLoaded) return;
            
            _endScreenLoaded = true;
            endScreen.gameObject.SetActive(true);

            // The button stays only if another level follows: with three levels, index 2 is not
            // below 2, so the button is hidden.
            if (!((SettingsManager.instance ? SettingsManager.instance.levelIndex : LevelManager.inst.currentLevel) < LevelInfoHolder.instance.levels.Count - 1))
                nextLevelButton.gameObject.SetActive(false);

            if (won) {
                if(victorySound) AudioManager.instance.PlaySfx(victorySound);
                victoryScreen.gameObject.SetActive(true);
            }
            else {
                if(loseSound) AudioManager.instance.PlaySfx(loseSound);
                loseScreen.gameObject.SetActive(true);
            }
        }

        public void ReturnToMainMenu() {
            _endScreenLoaded = false;
            // Time.timeScale persists across scene loads, so it is set back to normal speed before
            // loading build index 0.
            Time.timeScale = 1;
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Reloads build index 1 with the level index unchanged, after restoring normal speed.
        /// </summary>
        public void Retry() {
            Time.timeScale = 1;
            SceneManager.LoadScene(1);
        }

        /// <summary>
        /// Advances the shared level index before reloading build index 1, so the next entry loads;
        /// needs a SettingsManager instance.
        /// </summary>
        public void StartNextLevel() {
            SettingsManager.instance.levelIndex++;
            Time.timeScale = 1;
            SceneManager.LoadScene(1);
        }

        /// <summary>
        /// currentWave doubles as the index into tutorialDialogueTexts; wave 2 stores index 2 but
        /// only unpauses the game and shows nothing.
        /// </summary>
        public void OpenTutorialDialogue(int currentWave) {
            activeTutorialText = currentWave;
            
            if (currentWave == 2)
            {
                GamePause.instance.UnpauseGame();
                return;
            }

            // The first wave 3 request shows text 2, and closing it then chains to text 3.
            if (currentWave == 3 && !hasShownFirstWave3Panel)
            {
                activeTutorialText -= 1;
                hasShownFirstWave3Panel = true;
            }

            // Without a SettingsManager the mouse-and-keyboard names are used; an unknown scheme
            // logs an error and the text is shown with its placeholders left in.
            var scheme = SettingsManager.instance ? SettingsManager.instance.bindingGroup : "wasd_mouse";
            switch (scheme)
            {
                case "wasd_mouse":
                    // Replace writes back into the stored text, so after the first open no
                    // placeholders remain and later opens keep the key names chosen then.
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_movement]", "WASD");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire0]", "Left Mouse Button");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire1]", "Right Mouse Button");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire2]", "Space");
                    break;
                case "wasd_arrows":
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_movement]", "WASD");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire0]", "Space");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire1]", "Left Shift");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire2]", "Left Ctrl");
                    break;
                case "gamepad":
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_movement]", "Left Stick");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire0]", "Right Trigger");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire1]", "Left Trigger");
                    tutorialDialogueTexts[activeTutorialText].text = tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire2]", "Left Shoulder");
                    break;
                default:
                    Debug.LogError("Keybinding index either wrong or not supported yet!");
                    break;
            }
            
            dialogueHolder.gameObject.SetActive(true);
            tutorialDialogueHolder.gameObject.SetActive(true);
            tutorialDialogueTexts[activeTutorialText].gameObject.SetActive(true);
        }

        public void CloseTutorialDialogue()
        {
            // -1 means no dialogue is open, so there is nothing to hide.
            if (activeTutorialText == -1) return;

            tutorialDialogueTexts[activeTutorialText].gameObject.SetActive(false);
            tutorialDialogueHolder.gameObject.SetActive(false);
            dialogueHolder.gameObject.SetActive(false);

            // Holds the text 2 to 3 chain of wave 3; closing text 5 ends the tutorial with a win.
            if(activeTutorialText == 2 && hasShownFirstWave3Panel)
            {
                // The wave 3 redirect is skipped because the flag is already set, so text 3 opens.
                OpenTutorialDialogue(3);
                return;
            }

            if(activeTutorialText == 5)
            {
                LoadEndScreen(true);
                return;
            }

            activeTutorialText = -1;
        }

        public void OpenTutorialPopup(int eventID)
        {
            // Popups are shown only on the tutorial level.
            if (tutorialLevelIndex != (SettingsManager.instance ? SettingsManager.instance.levelIndex : LevelManager.inst.currentLevel)) return;

            // eventID indexes tutorialPopUpTexts, and the text component is read from that entry's
            // GameObject.
            activeEventPanel = eventID;

            var tutorialDialogue = tutorialPopUpTexts[activeEventPanel].GetComponent<TextMeshProUGUI>();
            var scheme = SettingsManager.instance ? SettingsManager.instance.bindingGroup : "wasd_mouse";
            switch (scheme)
            {
                case "wasd_mouse":
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_movement]", "WASD");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire0]", "Left Mouse Button");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire1]", "Right Mouse Button");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire2]", "Space");
                    break;
                case "wasd_arrows":
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_movement]", "WASD");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire0]", "Space");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire1]", "Left Shift");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire2]", "Left Ctrl");
                    break;
                case "gamepad":
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_movement]", "Left Stick");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire0]", "Right Trigger");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire1]", "Left Trigger");
                    tutorialDialogue.text = tutorialDialogue.text.Replace("[key_fire2]", "Left Shoulder");
                    break;
                default:
                    Debug.LogError("Keybinding index either wrong or not supported yet!");
                    break;
            }

            dialogueHolder.gameObject.SetActive(true);
            tutorialPopUpHolder.gameObject.SetActive(true);
            tutorialPopUpTexts[activeEventPanel].gameObject.SetActive(true);
        }

        public void CloseTutorialPopup()
        {
            // -1 means no popup is open; resetting it after hiding makes a second close do
            // nothing.
            if (activeEventPanel == -1) return;

            tutorialPopUpTexts[activeEventPanel].gameObject.SetActive(false);
            tutorialPopUpHolder.gameObject.SetActive(false);
            dialogueHolder.gameObject.SetActive(false);
            activeEventPanel = -1;
        }
    }
}
