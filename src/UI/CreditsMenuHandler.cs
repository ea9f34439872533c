/*
 * Returns from the credits panel to the main menu by activating the menu and hiding this panel.
 */
using Game;
using UnityEngine;

namespace UI
{
    public class CreditsMenuHandler : MonoBehaviour
    {
        [SerializeField] private GameObject mainMenu;

        public void BackToMainMenu() {
            mainMenu.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
