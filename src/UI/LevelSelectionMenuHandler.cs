/*
 * Handles the level selection panel: choosing a level shows the play button and a preview, and
 * stores the zero-based index in SettingsManager before LoadLevel loads build index 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game;
using UnityEngine.SceneManagement;

namespace UI
{
    public class LevelSelectionMenuHandler : MonoBehaviour
    {
        [SerializeField] private GameObject mainMenu;
        [SerializeField] private GameObject playButton;
        [SerializeField] private Image levelPreview;
        [SerializeField] private List<Sprite> levelPreviewSprites;

        public void MainMenuButton() {
            gameObject.SetActive(false);
            mainMenu.SetActive(true);
            playButton.SetActive(false);
            // Clearing the override makes the Image show its own sprite again.
            levelPreview.overrideSprite = null;
        }

        public void SelectLevel(int levelNumber) {
            playButton.SetActive(true);

            if (levelNumber >= levelPreviewSprites.Count)
            {
                // The message counts from one, so index 0 is reported as Level1; the previous
                // preview stays shown.
                Debug.LogWarning("No preview image exists for Level" + (levelNumber + 1).ToString());
            }
            else
            {
                levelPreview.overrideSprite = levelPreviewSprites[levelNumber];
            }

            SettingsManager.instance.levelIndex = levelNumber;
        }

        public void LoadLevel() {
            SceneManager.LoadScene(1);
        }
    }
}
