/*
 * Has empty enable, disable and private helper methods, so it adds no behavior to its object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DialogController : MonoBehaviour
    {
        private void OnEnable() {
            
        }

        private void OnDisable() {
            
        }

        private void OpenSomeWindows() {
        }
    }
}
