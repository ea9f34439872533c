/*
 * Plays the clip whenever a collider tagged Parry enters this object's trigger.
 */
using UnityEngine;
using Game;

namespace Game.Effects
{

    public class ParrySound : MonoBehaviour
    {
        [SerializeField] private AudioClip clip;

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Parry"))
            {
                AudioManager.instance.PlaySfx(clip);
            }
        }
    }
}
