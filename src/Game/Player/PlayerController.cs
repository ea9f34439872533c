/*
 * Turns Input System messages into player actions; PlayerInput calls the On* methods by name.
 * Movement writes the Rigidbody's velocity directly. Aiming sets the facing, and Action1 and
 * Action2 use that facing to place and orient a bullet or a shield under the level's projectile
 * holder. Action3 defers to the PickUpController on the PlayerEntity singleton. The first two
 * actions each start a coroutine that counts down their own timer and reports it through an event,
 * and a timer above zero is what blocks the next press. PlayerEntity calls the reset methods.
 */
using System;
using System.Collections;
using Game.Abilities;
using Levels;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Player
{
    /// <summary>
    /// Takes the PlayerInput messages: moves, aims, shoots (Action1), raises a shield (Action2)
    /// and uses the held pick-up (Action3).
    /// </summary>
    [RequireComponent(typeof(PlayerInput))]
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Units per second, multiplied by the input vector in OnMove, so speed scales with the
        /// vector's length: an input of (1, 0) gives 5 units per second along world x.
        /// </summary>
        [SerializeField] private float speed = 5f;

        [Header("Bullet")]
        [SerializeField] private AbilityUtility.InstantiateSettings bulletInstantiate;
        [SerializeField] private BasicBullet.BulletSettings bulletSettings;
        [SerializeField] private float action1Cooldown = 0.5f;

        [Header("Shield")]
        [SerializeField] private AbilityUtility.InstantiateSettings shieldInstantiate;
        [SerializeField] private BasicShield.ShieldSettings shieldSettings;
        [SerializeField] private float action2Cooldown = 2f;

        public event EventHandler Action1CooldownChanged;
        public event EventHandler Action2CooldownChanged;

        private PlayerInput _playerInput;
        private Rigidbody _rb;
        private float _action1Left;
        private float _action2Left;
        /// <summary>
        /// Bullet damage as configured, captured before any AttackUp so that ResetDamage can undo
        /// all of them.
        /// </summary>
        private int _startDamage;

        private void Awake()
        {
            _playerInput = GetComponent<PlayerInput>();
            _rb = GetComponent<Rigidbody>();
            _startDamage = bulletSettings.damage;
        }

        private void Start()
        {
            // Runs in Start rather than Awake, and in Unity Start follows every Awake in the
            // scene, so an instance assigned in an Awake is available by then.
            _playerInput.SwitchCurrentControlScheme(SettingsManager.instance.bindingGroup);
        }

        private void OnMove(InputValue value)
        {
            var v = value.Get<Vector2>();
            // Replaces the whole velocity, vertical part included, on every message; an input of
            // (0, 0) stops the player at once.
            _rb.velocity = new Vector3(v.x, 0, v.y) * speed;
        }

        /// <summary>
        /// In "wasd_mouse" the value is the mouse's offset from the player on screen, otherwise a
        /// direction.
        /// </summary>
        private void OnRotate(InputValue value)
        {
            var v = value.Get<Vector2>();
            // A zero vector has no direction, so the last facing is kept when the input returns to
            // rest.
            if (v != Vector2.zero)
            {
                // Only the direction counts, because forward takes no magnitude: an offset of (30,
                // 40) faces the same way as (3, 4). The player always turns about the vertical
                // axis.
                transform.forward = new Vector3(v.x, 0, v.y);
            }
        }

        private void OnAction1(InputValue value)
        {
            // Releases also arrive here with isPressed false and are dropped, so one press fires
            // once. A press during the cooldown is ignored, not queued.
            if (!value.isPressed || _action1Left > 0) return;

            Vector3 dir = transform.forward;
            GameObject bullet = Instantiate(bulletInstantiate.prefab);
            bullet.transform.parent = LevelManager.inst.projectileHolder;
            // Spawns ahead of the player along its facing: with distanceToShooter 1, a player at
            // (2, 0, 3) facing +z spawns the bullet at (2, 0, 4).
            bullet.transform.position = transform.position + dir * bulletInstantiate.distanceToShooter;
            bullet.transform.rotation = Quaternion.Euler(BasicBullet.DirectionToEuler(dir));
            // The settings carry the current damage, so AttackUp affects every bullet fired after
            // it.
            bullet.GetComponent<BasicBullet>().SetBullet(bulletSettings, PlayerEntity.inst.healthSystem);

            // In Unity the coroutine sets _action1Left during its first step, before
            // StartCoroutine returns, so a second press in the same frame is already blocked.
            StartCoroutine(Action1Cooldown());
        }

        private void OnAction2(InputValue value)
        {
            if (!value.isPressed || _action2Left > 0) return;

            Vector3 dir = transform.forward;
            GameObject shield = Instantiate(shieldInstantiate.prefab);
            shield.transform.parent = LevelManager.inst.projectileHolder;
            shield.transform.position = transform.position + dir * shieldInstantiate.distanceToShooter;
            shield.transform.rotation = Quaternion.Euler(BasicShield.DirectionToEuler(dir));
            shield.GetComponent<BasicShield>().SetShield(shieldSettings, transform, gameObject.layer, isPlayer: true);

            StartCoroutine(Action2Cooldown());
        }

        private void OnAction3(InputValue value)
        {
            // No cooldown: Use does nothing while None is held, which makes repeated presses
            // harmless.
            if (!value.isPressed) return;

            PlayerEntity.inst.pickUpController.Use();
        }

        /// <summary>
        /// Reports the time left every frame, ending with an event at 0.
        /// </summary>
        private IEnumerator Action1Cooldown()
        {
            // Reports the time left before each frame's wait: with 0.5 s at 60 frames per second
            // the values are 0.5, about 0.483, and so on, then a final 0.
            _action1Left = action1Cooldown;
            while (_action1Left > 0)
            {
                Action1CooldownChanged?.Invoke(this, new CooldownEventArgs(_action1Left, action1Cooldown));
                yield return null;
                // Time.deltaTime is scaled, so a timeScale of 0 freezes the countdown. Mathf.Max
                // keeps the last step from going below 0.
                _action1Left = Mathf.Max(0, _action1Left - Time.deltaTime);
            }
            // The closing event at 0 lets listeners show the action as ready; the ratio Current /
            // Cooldown runs from 1 down to 0.
            Action1CooldownChanged?.Invoke(this, new CooldownEventArgs(0, action1Cooldown));
        }

        private IEnumerator Action2Cooldown()
        {
            _action2Left = action2Cooldown;
            while (_action2Left > 0)
            {
                Action2CooldownChanged?.Invoke(this, new CooldownEventArgs(_action2Left, action2Cooldown));
                yield return null;
                _action2Left = Mathf.Max(0, _action2Left - Time.deltaTime);
            }
            Action2CooldownChanged?.Invoke(this, new CooldownEventArgs(0, action2Cooldown));
        }

        /// <summary>
        /// Stops both cooldowns and reports them as over.
        /// </summary>
        public void ResetCooldowns()
        {
            // Stopping the coroutines alone would leave the timers frozen above 0 and block both
            // actions, so they are zeroed and reported here as well.
            StopAllCoroutines();
            _action1Left = 0;
            _action2Left = 0;
            Action1CooldownChanged?.Invoke(this, new CooldownEventArgs(0, action1Cooldown));
            Action2CooldownChanged?.Invoke(this, new CooldownEventArgs(0, action2Cooldown));
        }

        public void IncreaseDamage(int amount)
        {
            // No cap; each call adds until ResetDamage.
            bulletSettings.damage += amount;
        }

        public void ResetDamage()
        {
            bulletSettings.damage = _startDamage;
        }

        public void DisableInput()
        {
            // Stops the On* messages entirely; any velocity already set by OnMove stays on the
            // Rigidbody.
            _playerInput.DeactivateInput();
        }

        public void EnableInput()
        {
            _playerInput.ActivateInput();
        }
    }

    /// <summary>
    /// Current is the seconds left and Cooldown the full length, so Current / Cooldown gives a fill
    /// fraction.
    /// </summary>
    public class CooldownEventArgs : EventArgs
    {
        public float Current { get; }
        public float Cooldown { get; }

        public CooldownEventArgs(float current, float cooldown)
        {
            Current = current;
            Cooldown = cooldown;
        }
    }
}
