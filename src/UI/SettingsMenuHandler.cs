/*
 * Runs the settings panel: an overview with controls, audio and UI sub-panels, switched by
 * activating one and hiding the others, plus a way back to the main menu. The controls panel shows
 * button labels for the binding scheme stored in SettingsManager. The labels are refreshed on each
 * enable and whenever SetControlScheme stores a new scheme. SetUIScheme stores the diegetic UI
 * choice and swaps the preview sprite to match.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SettingsMenuHandler : MonoBehaviour
    {
        [SerializeField] private GameObject mainMenu;
        [SerializeField] private GameObject settingsMenuOverview;
        [SerializeField] private GameObject controlsMenu;
        [SerializeField] private GameObject audioMenu;
        [SerializeField] private GameObject uiMenu;

        [SerializeField] private Text schemeText;
        [SerializeField] private Text action1Text;
        [SerializeField] private Text action2Text;
        [SerializeField] private Text action3Text;
        [SerializeField] private Text movementText;
        [SerializeField] private Text rotationText;
        
        [SerializeField] private Image previewImage;
        [SerializeField] private Sprite diegeticSprite;
        [SerializeField] private Sprite nonDiegeticSprite;

        /// <summary>
        /// Labels are rebuilt from SettingsManager each time the panel opens, so they match the
        /// stored scheme before any button is pressed.
        /// </summary>
        private void OnEnable()
        {
            ShowControlScheme(SettingsManager.instance.bindingGroup);
        }

        public void ControlsMenuButton() {
            controlsMenu.SetActive(true);
            settingsMenuOverview.SetActive(false);
        }

        /// <summary>
        /// Hides all three sub-panels rather than only the open one, so it works from any of them.
        /// </summary>
        public void BackToOverview() {
            controlsMenu.SetActive(false);
            audioMenu.SetActive(false);
            uiMenu.SetActive(false);
            settingsMenuOverview.SetActive(true);
        }

        public void AudioMenuButton() {
            audioMenu.SetActive(true);
            settingsMenuOverview.SetActive(false);
        }

        public void UIMenuButton() {
            uiMenu.SetActive(true);
            settingsMenuOverview.SetActive(false);
        }

        /// <summary>
        /// Leaves whichever sub-panel was open still active, so reopening settings shows it again.
        /// </summary>
        public void MainMenuButton() {
            mainMenu.SetActive(true);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// These scheme ids match the ones IngameUIHandler uses to fill tutorial placeholders; any
        /// other id, null included, falls to the default and shows dashes in every label.
        /// </summary>
        private void ShowControlScheme(string schemeName)
        {
            switch (schemeName)
            {
                case "wasd_mouse":
                    schemeText.text = "Keyboard + Mouse";
                    action1Text.text = "Left Mouse Button";
                    action2Text.text = "Right Mouse Button";
                    action3Text.text = "Space";
                    movementText.text = "W, A, S, D";
                    rotationText.text = "Mouse Position";
                    break;
                case "wasd_arrows":
                    schemeText.text = "Keyboard";
                    action1Text.text = "Space";
                    action2Text.text = "Left Shift";
                    action3Text.text = "Left CTRL";
                    movementText.text = "W, A, S, D";
                    rotationText.text = "Arrow Keys";
                    break;
                case "gamepad":
                    schemeText.text = "Gamepad";
                    action1Text.text = "Right Trigger";
                    action2Text.text = "Left Trigger";
                    action3Text.text = "Right Shoulder";
                    movementText.text = "Left Stick / D-Pad";
                    rotationText.text = "Right Stick";
                    break;
                default:
                    schemeText.text = "--";
                    action1Text.text = "--";
                    action2Text.text = "--";
                    action3Text.text = "--";
                    movementText.text = "--";
                    rotationText.text = "--";
                    break;
                }
        }

        /// <summary>
        /// The stored id is what IngameUIHandler reads when filling in tutorial key names; the
        /// labels here refresh immediately.
        /// </summary>
        public void SetControlScheme(string schemeName)
        {
            SettingsManager.instance.bindingGroup = schemeName;
            ShowControlScheme(schemeName);
        }

        public void SetUIScheme(bool isDiegetic)
        {
            SettingsManager.instance.isDiegetic = isDiegetic;

            if (isDiegetic)
            {
                previewImage.sprite = diegeticSprite;
            }
            else
            {
                previewImage.sprite = nonDiegeticSprite;
            }
        }
    }
}
