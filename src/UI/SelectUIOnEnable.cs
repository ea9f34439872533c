/*
 * Gives this object's Selectable focus each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SelectUIOnEnable : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<Selectable>().Select();
        }
    }
}
