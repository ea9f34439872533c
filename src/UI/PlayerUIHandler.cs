/*
 * Keeps the player HUD in step with the player: the health slider, the current pick-up icon and
 * text, and two radial cooldown fills. Each element is updated from an event on a
 * PlayerEntity.inst component rather than by polling. Start fills the health slider and then
 * subscribes, and later enable and disable calls subscribe and unsubscribe.
 */
using System.Linq;
using Game;
using Game.Player;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerUIHandler : MonoBehaviour
    {
        [SerializeField] private Slider healthSlider;
        [SerializeField] private Image pickUpImage;
        [SerializeField] private Sprite[] pickUpSprites;
        [SerializeField] private TextMeshProUGUI pickupAbilityText;
        [SerializeField] private Image radialSliderCooldown1;
        [SerializeField] private Image radialSliderCooldown2;
        
        /// <summary>
        /// Skips the OnEnable call Unity makes before Start, so subscribing waits until Start has
        /// run Init.
        /// </summary>
        private bool _notStarted = true;

        private void Start()
        {
            Init();
            _notStarted = false;
            // Subscribes now that Init has run; later re-enables subscribe through Unity's own
            // OnEnable call.
            OnEnable();
        }

        private void OnEnable()
        {
            if(_notStarted) return;
            PlayerEntity.inst.healthSystem.PlayerLifeChanged += OnPlayerLifeChanged;
            PlayerEntity.inst.pickUpController.PickUpChanged += OnPickUpChanged;
            PlayerEntity.inst.playerController.Action1CooldownChanged += OnAbility1CooldownChanged;
            PlayerEntity.inst.playerController.Action2CooldownChanged += OnAbility2CooldownChanged;
        }

        private void OnDisable()
        {
            PlayerEntity.inst.healthSystem.PlayerLifeChanged -= OnPlayerLifeChanged;
            PlayerEntity.inst.pickUpController.PickUpChanged -= OnPickUpChanged;
            PlayerEntity.inst.playerController.Action1CooldownChanged -= OnAbility1CooldownChanged;
            PlayerEntity.inst.playerController.Action2CooldownChanged -= OnAbility2CooldownChanged;
        }

        private void Init()
        {
            var maxHealth = PlayerEntity.inst.healthSystem.maxHealth;
            healthSlider.maxValue = maxHealth;
            healthSlider.value = maxHealth;
        }

        private void OnPlayerLifeChanged(object sender, System.EventArgs args)
        {
            // The event's Health value goes straight into the slider, whose maximum Init set to
            // maxHealth.
            healthSlider.value = ((HealthEventArgs)args).Health;
        }

        private void OnPickUpChanged(object sender, System.EventArgs args)
        {
            var pt = ((PickUpEventArgs)args).PickUp;
            // The enum's integer value picks the sprite, so pickUpSprites must follow the PickUp
            // declaration order.
            pickUpImage.sprite = pickUpSprites[(int)pt];
            UpdatePickUpText(pt);
        }

        public void UpdatePickUpText(PickUp newPickUp)
        {
            // Upper-cases only the first letter of the enum name and keeps the rest, so a
            // lower-case name reads capitalized.
            pickupAbilityText.text = "Current pick-up ability: " + new string(newPickUp.ToString().First(), 1).ToUpper() +
                                     newPickUp.ToString().Substring(1);
        }

        private void OnAbility1CooldownChanged(object sender, System.EventArgs args)
        {
            float curCooldown = ((CooldownEventArgs)args).Current;
            float maxCooldown = ((CooldownEventArgs)args).Cooldown;
            // Fill fraction of the radial image: 1.5 left of a 3-second cooldown gives 0.5, which
            // is half filled.
            float fillCooldown = curCooldown / maxCooldown;

            radialSliderCooldown1.fillAmount = fillCooldown;
        }

        private void OnAbility2CooldownChanged(object sender, System.EventArgs args)
        {
            float curCooldown = ((CooldownEventArgs)args).Current;
            float maxCooldown = ((CooldownEventArgs)args).Cooldown;
            float fillCooldown = curCooldown / maxCooldown;

            radialSliderCooldown2.fillAmount = fillCooldown;
        }
    }
}
