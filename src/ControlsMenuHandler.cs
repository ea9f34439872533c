/*
 * Empty component that attaches to a GameObject but adds no behaviour.
 */
using UnityEngine;

public class ControlsMenuHandler : MonoBehaviour
{


}
