// The prefabs the scenes and levels refer to, built as their prefab files hold them and taken out of the scene.
using System;
using Game;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Effects;
using Game.Enemies.Movement;
using Game.Enemies.Types;
using Game.Enemies.Types.Bosses.Boss2;
using Game.Testing;
using Levels;
using UnityEngine;
using UnityEngine.VFX;
using VolumetricLines;

namespace Example
{
    public static class Prefabs
    {
        public static T Prefab<T>(T component) where T : Component
        {
            Engine.Prefab(component.gameObject);
            return component;
        }

        public static Transform FloorTile() => Prefab(new GameObject("FloorTile").AddComponent<FloorTile>()).transform;

        /// <summary>
        /// A trigger only the player meets, with a model that bobs and spins.
        /// </summary>
        public static Transform PickUp()
        {
            var go = new GameObject("PickUp") { layer = (int)AbilityUtility.HitLayer.PlayerUnblocked };
            go.AddComponent<PickUpItem>();
            go.AddComponent<SphereCollider>().isTrigger = true;
            var mover = Host.Child(go.transform, "Model").AddComponent<ContinuousMover>();
            mover.move = true;
            mover.target = new Vector3(0, 0.5f, 0);
            mover.speed = 0.5f;
            mover.rotate = true;
            mover.rotAxis = Vector3.up;
            mover.rotSpeed = 0.5f;
            return Engine.Prefab(go).transform;
        }

        // Flies tilted 90 degrees on x: its box's z is its height, from the ground up to Boss 1.
        public static GameObject Bullet(string name, string tag, string clip)
        {
            var go = new GameObject(name) { tag = tag };
            Host.Set(go.AddComponent<BasicBullet>(), "clip", new AudioClip(clip));
            go.AddComponent<Rigidbody>();
            var collider = go.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.size = new Vector3(0.4f, 0.4f, 6);
            return Engine.Prefab(go);
        }

        /// <summary>
        /// BasicShield.SetShield gives child 0, the collider, its owner's layer.
        /// </summary>
        public static GameObject Shield(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<BasicShield>();
            GameObject part = Host.Child(go.transform, "ShieldCollider");
            part.tag = "Shield";
            var box = part.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2, 1, 0.4f);
            Parry(part);
            return Engine.Prefab(go);
        }

        public static GameObject FullShield()
        {
            var go = new GameObject("FullShield") { tag = "Shield" };
            go.AddComponent<FullShield>();
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 1.5f;
            Parry(go);
            return Engine.Prefab(go);
        }

        private static void Parry(GameObject shield)
        {
            var lightning = new GameObject("ParryLightning").AddComponent<ParryLightning>();
            lightning.computeShader = new ComputeShader { name = "ParryLightning" };
            lightning.particleMaterial = new Material { name = "LightningParticle" };
            shield.AddComponent<ParryEffectInstatiator>().parryLightningHolder = Engine.Prefab(lightning.gameObject);
            Host.Set(shield.AddComponent<ParrySound>(), "clip", new AudioClip("parry"));
        }

        public static Shockwave Shockwave(Transform parent, AbilityUtility.HitLayer layer)
        {
            GameObject go = Host.Child(parent, "Shockwave");
            go.layer = (int)layer;
            go.AddComponent<CapsuleCollider>().isTrigger = true;
            var shockwave = go.AddComponent<Shockwave>();
            shockwave.scale = 6;
            shockwave.duration = 1;
            shockwave.damage = 10;
            return shockwave;
        }

        public static DirectionalLaser Laser(Transform parent, string name)
        {
            var laser = Host.Child(parent, name).AddComponent<DirectionalLaser>();
            Beam(laser);
            return laser;
        }

        private static void Beam(Laser laser)
        {
            laser.laserLineEffect = Host.Child(laser.transform, "Line", default, false).AddComponent<VolumetricLineBehavior>();
            laser.laserHitEffectPrefab = Prefab(new GameObject("LaserHit").AddComponent<VisualEffect>());
        }

        public static AbilityUtility.InstantiateSettings InstantiateAt(float distance, GameObject prefab) =>
            new AbilityUtility.InstantiateSettings { distanceToShooter = distance, prefab = prefab };

        public static Laser.LaserSettings Settings(int target, float dps, float width, float length, float main, float downtime) => new Laser.LaserSettings
        {
            targetLayers = 1 << target, blockable = true, dps = dps, width = width, length = length,
            buildupDuration = 1, mainDuration = main, decayDuration = 0.5f, downtimeDuration = downtime
        };

        /// <summary>
        /// Every enemy: tag Enemy, the Enemy layer, health, a body and a collider.
        /// </summary>
        private static GameObject Enemy<T>(string name, float health, float speed, float size = 1, Type healthType = null) where T : EnemyEntity
        {
            var go = new GameObject(name) { tag = "Enemy", layer = Host.EnemyLayer };
            Host.Set(go.AddComponent<T>(), "parameters", new MovementParameters { speed = speed });
            ((HealthSystem)go.AddComponent(healthType ?? typeof(HealthSystem))).maxHealth = health;
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>().size = Vector3.one * size;
            return go;
        }

        public static Transform NoAttackEnemy() => Engine.Prefab(Enemy<NoAttackEnemy>("NoAttackEnemy", 20, 3)).transform;

        public static Transform TrainingDummy()
        {
            GameObject go = Enemy<TrainingDummy>("TrainingDummy", 50, 0, 1, typeof(DummyHealthSystem));
            go.GetComponent<DummyHealthSystem>().deathFX = Host.Child(go.transform, "DeathFX").AddComponent<VisualEffect>();
            return Engine.Prefab(go).transform;
        }

        public static Transform BulletShieldEnemy(string name, float health, float size)
        {
            GameObject go = Enemy<BulletShieldEnemy>(name, health, 3, size);
            var enemy = go.GetComponent<BulletShieldEnemy>();
            Host.Set(enemy, "bulletInstantiate", InstantiateAt(1, Bullet("EnemyBullet", "Parry", "enemy_shot")));
            Host.Set(enemy, "bulletSettings", new BasicBullet.BulletSettings { speed = 8, damage = 10, hitLayer = AbilityUtility.HitLayer.PlayerBlocked });
            Host.Set(enemy, "shieldInstantiate", InstantiateAt(1.5f, Shield("EnemyShield")));
            Host.Set(enemy, "shieldSettings", new BasicShield.ShieldSettings { rotationDegree = 90, rotationTimer = 1, distance = 1.5f });
            return Engine.Prefab(go).transform;
        }

        public static Transform LaserEnemy()
        {
            GameObject go = Enemy<LaserEnemy>("LaserEnemy", 30, 3);
            var enemy = go.GetComponent<LaserEnemy>();
            Host.Set(enemy, "laserSettings", Settings(Host.PlayerLayer, 20, 0.5f, 12, 1.5f, 1) with { rotationSpeed = 2 });
            enemy.chaosHolder = Host.Child(go.transform, "ChaosHolder", default, false).transform;
            for (int i = 0; i < 4; i++)
            {
                Vector3 local = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 0.3f);
                enemy.chaosParts.Add(Host.Child(enemy.chaosHolder, "ChaosPart" + i, local).AddComponent<LocalMover>());
            }
            enemy.chaosCore = Host.Child(enemy.chaosHolder, "ChaosCore").AddComponent<Light>();
            enemy.orderModel = Host.Child(go.transform, "OrderModel").transform;
            var marker = Host.Child(go.transform, "GroundMarker").AddComponent<GroundMarker>();
            marker.markerX = Host.Child(marker.transform, "MarkerX").transform;
            marker.markerZHolder = Host.Child(marker.transform, "MarkerZ").transform;
            marker.markerZ1 = Host.Child(marker.markerZHolder, "MarkerZ1").transform;
            marker.markerZ2 = Host.Child(marker.markerZHolder, "MarkerZ2").transform;
            enemy.laserMarker = marker;
            enemy.laser = Host.Child(go.transform, "MarkedLaser").AddComponent<MarkedLaser>();
            Beam(enemy.laser);
            return Engine.Prefab(go).transform;
        }

        public static Transform Boss2()
        {
            GameObject go = Enemy<Boss2Enemy>("Boss2", 500, 0, 3);
            var boss = go.GetComponent<Boss2Enemy>();
            go.AddComponent<Boss2Movement>().movementSpeed = 2;
            Transform core = Host.Child(go.transform, "Core").transform;
            boss.coreOuterRing = Host.Child(core, "OuterRing").transform;
            boss.coreMediumRing = Host.Child(core, "MediumRing").transform;
            boss.coreInnerRing = Host.Child(core, "InnerRing").transform;
            boss.coreOuterRingSpeed = new Vector3(0, 30, 0);
            boss.coreMediumRingSpeed = new Vector3(45, 0, 0);
            boss.coreInnerRingSpeed = new Vector3(0, 0, 90);
            boss.laserSettingsCenter = Settings(Host.PlayerLayer, 25, 1, 20, 4, 1) with { useCustomDirection = true };
            boss.laserSettingsSide = Settings(Host.PlayerLayer, 15, 0.5f, 20, 4, 1) with { useCustomDirection = true };
            boss.laserCenter = Laser(go.transform, "LaserCenter");
            boss.laserLeft = Laser(go.transform, "LaserLeft");
            boss.laserRight = Laser(go.transform, "LaserRight");
            boss.shutterL = Host.Child(go.transform, "ShutterL").transform;
            boss.shutterC = Host.Child(go.transform, "ShutterC").transform;
            boss.shutterR = Host.Child(go.transform, "ShutterR").transform;
            return Engine.Prefab(go).transform;
        }

        public static Transform BossPillar()
        {
            GameObject go = Enemy<BossPillar>("BossPillar", 100, 0, 1.5f);
            var pillar = go.GetComponent<BossPillar>();
            pillar.rotAnchor = Host.Child(go.transform, "RotAnchor", default, false).transform;
            for (int i = 0; i < 4; i++) pillar.fractureCells.Add(Host.Child(pillar.rotAnchor, "Cell" + i, new Vector3(0, 0.5f * i, 0)).transform);
            pillar.unfracturedBlock = Host.Child(go.transform, "Unfractured").transform;
            pillar.shatteredRemnants = Host.Child(go.transform, "Remnants", default, false).transform;
            pillar.core = Host.Child(go.transform, "PillarCore", default, false).transform;
            pillar.shatterEffect = Host.Child(go.transform, "ShatterEffect").AddComponent<ParticleSystem>();
            pillar.laser = Laser(go.transform, "PillarLaser");
            pillar.laserSettings = Settings(Host.PlayerLayer, 15, 0.5f, 10, 2, 1.5f) with { useCustomDirection = true };
            pillar.shockwave = Shockwave(go.transform, AbilityUtility.HitLayer.PlayerUnblocked);
            pillar.shockwave.destroyOnFinish = false;
            return Engine.Prefab(go).transform;
        }
    }
}
