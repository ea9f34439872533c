/*
 * An enemy that holds a shield in Order and shoots at the player in Chaos. Order stops the
 * shooting loop and spawns a shield in front of the enemy. Chaos destroys that shield and starts
 * firing aimed bullets at a jittered interval. Shield and bullets alike are parented to the
 * level's projectile holder and added to its enemy projectile list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Player;
using Levels;
using UnityEngine;

namespace Game.Enemies.Types
{
    public class BulletShieldEnemy : EnemyEntity
    {
        [Header("Bullet")]
        [SerializeField] private AbilityUtility.InstantiateSettings bulletInstantiate;
        [SerializeField] private BasicBullet.BulletSettings bulletSettings;
        [SerializeField] private float bulletTimer = 3f;
        
        [Header("Shield")]
        [SerializeField] private AbilityUtility.InstantiateSettings shieldInstantiate;
        [SerializeField] private BasicShield.ShieldSettings shieldSettings;

        private GameObject _shield;

        protected override void OrderBehavior()
        {
            // Ends the Chaos shooting loop.
            StopAllCoroutines();
            Transform t = transform;
            Vector3 dir = t.forward;
            
            _shield = Instantiate(shieldInstantiate.prefab);
            _shield.transform.parent = LevelManager.inst.projectileHolder;
            // Places the shield distanceToShooter units ahead along the enemy's forward at this
            // moment and faces it the same way.
            _shield.transform.position = t.position + dir * shieldInstantiate.distanceToShooter;
            _shield.transform.rotation = Quaternion.Euler(BasicShield.DirectionToEuler(dir));
            LevelManager.inst.enemyProjectiles.Add(_shield.transform);
            // The shield gets this enemy's transform and layer.
            _shield.GetComponent<BasicShield>().SetShield(shieldSettings, transform, gameObject.layer, false);
        }

        private IEnumerator ShootBullet()
        {
            while (true)
            {
                // Jitter of up to ±10 % of bulletTimer, e.g. 3 s gives waits from 2.7 to 3.3 s.
                float randomTimerDeviance = UnityEngine.Random.Range(-0.1f * bulletTimer, 0.1f * bulletTimer);
                yield return new WaitForSeconds(bulletTimer + randomTimerDeviance);

                Vector3 pos = transform.position;
                // Aims at where the player is at the moment of firing, not where it will be.
                Vector3 dir = (PlayerEntity.inst.transform.position - pos).normalized;
                
                GameObject bullet = Instantiate(bulletInstantiate.prefab);
                bullet.transform.parent = LevelManager.inst.projectileHolder;
                bullet.transform.position = pos + dir * bulletInstantiate.distanceToShooter;
                bullet.transform.rotation = Quaternion.Euler(BasicBullet.DirectionToEuler(dir));
                
                LevelManager.inst.enemyProjectiles.Add(bullet.transform);
                
                bullet.GetComponent<BasicBullet>().SetBullet(bulletSettings, hs);
            }
        }

        protected override void ChaosBehavior()
        {
            // Removes the Order shield before shooting starts.
            if (_shield != null) Destroy(_shield);
            
            StartCoroutine(ShootBullet());
        }
    }
}
