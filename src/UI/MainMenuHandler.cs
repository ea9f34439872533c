/*
 * Switches from the main menu to the level selection, settings or credits panel by activating that
 * panel and hiding the menu, and quits the application from its quit button.
 */
using Game;
using UnityEngine;

namespace UI
{
    public class MainMenuHandler : MonoBehaviour
    {
        [SerializeField] private GameObject levelSelectionMenu;
        [SerializeField] private GameObject settingsMenu;
        [SerializeField] private GameObject credits;

        /// <summary>
        /// Forces the menu on and level selection off at startup, whatever their saved scene
        /// states.
        /// </summary>
        private void Start() {
            gameObject.SetActive(true);
            levelSelectionMenu.SetActive(false);
        }

        public void LevelSelectionButton() {
            levelSelectionMenu.SetActive(true);
            gameObject.SetActive(false);
        }

        public void SettingsButton() {
            settingsMenu.SetActive(true);
            gameObject.SetActive(false);
        }

        public void CreditsButton() {
            credits.SetActive(true);
            gameObject.SetActive(false);
        }

        public void QuitButton() {
            Application.Quit();
        }
    }
}
