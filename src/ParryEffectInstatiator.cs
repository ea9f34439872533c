/*
 * Spawns a parry lightning effect at the shield when a bullet tagged Parry enters this trigger,
 * and gives the effect the transform of that bullet's shooter. Awake caches the shield transform:
 * the FullShield on this object if there is one, otherwise a BasicShield on this object or a
 * parent.
 */
using Game;
using Game.Abilities;
using UnityEngine;

public class ParryEffectInstatiator : MonoBehaviour
{
    public GameObject parryLightningHolder; 
    private Transform _parentTransform; // Cached transform reference    

    private void Awake()
    {
        FullShield fullShield = GetComponent<FullShield>();
        _parentTransform = fullShield ? fullShield.transform : null;
        if (!_parentTransform)
        {
            _parentTransform = gameObject.GetComponentInParent<BasicShield>().transform;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Parry"))
        {
            HealthSystem shooter = other.gameObject.GetComponent<BasicBullet>().Shooter;
            // Bullets with no recorded shooter spawn no effect.
            if (shooter != null)
            {
                Transform enemyTransform = shooter.transform;
                if (enemyTransform != null)
                {

                    GameObject parryLightningHolderInstance = Instantiate(parryLightningHolder, _parentTransform.position, _parentTransform.rotation);
                    parryLightningHolderInstance.GetComponent<ParryLightning>().EnemyTransform = enemyTransform;
                }
            }
        }
    }
}
