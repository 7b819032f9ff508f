/*
 * Fires rapidShotCount short-lived energy rings around this object. Each ring is one kinematic
 * object. It carries COLLIDER_COUNT particle bullets, the same number of trigger circles and a
 * single stationary, penetrating Bullet holding this weapon's attack, attribute and target tags.
 * The laser sound plays once per Fire, not per ring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelmeRa.Manager;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon
{
    public class EnergyCircle : ShotBase
    {
        const float ENERGY_SCALE = 0.4f;
        const float COLLISION_SCALE = 0.2f;
        const int COLLIDER_COUNT = 32;

        [SerializeField]
        float m_circleRad = 1;

        [SerializeField]
        Attribute m_attribute;

        [SerializeField]
        GameObject m_bulletPrefab = null;

        void Start()
        {

        }

        public override void Fire()
        {
            shotEndFlag = false;

            StartCoroutine(_Fire());
        }

        IEnumerator _Fire()
        {
            SingletonMonoBehaviour<GameAudioManager>.Instance.laserSE.Play();

            for (int i = 0; i< rapidShotCount; i++)
            {
                CreateEnergyCircle();

                yield return new WaitForSeconds(shotDelay);
            }

            shotEndFlag = true;

            yield break;
        }


        GameObject CreateEnergyCircle()
        {
            // 360 / 32 gives 11.25 degrees between ring points.
            float r = 360.0f / COLLIDER_COUNT;

            GameObject newObject = new GameObject("energy");
            newObject.transform.position = transform.position;
            newObject.layer = LayerMask.NameToLayer("Bullet");
            Rigidbody2D body = newObject.AddComponent<Rigidbody2D>();
            // Kinematic, so physics never moves the ring while its triggers still report contacts.
            body.isKinematic = true;

            for (int i = 0; i < COLLIDER_COUNT; i++)
            {
                Vector2 pos = new Vector2(0, 0);
                // Ring radius is m_circleRad * scale; e.g. 1 and scale 2 put every point 2 units
                // from the centre.
                pos.x += Mathf.Cos(r * Mathf.Deg2Rad * i) * m_circleRad * scale;
                pos.y += Mathf.Sin(r * Mathf.Deg2Rad * i) * m_circleRad * scale;

                GameObject bulletObject = Instantiate(m_bulletPrefab, pos, Quaternion.identity);

                // With world position not kept, pos becomes the offset from the ring's centre.
                bulletObject.transform.SetParent(newObject.transform, false);

                // The bullet prefab must contain a ParticleSystem on itself or a child for the
                // size change below.
                ParticleSystem particle = bulletObject.transform.GetComponentInChildren<ParticleSystem>();

                ParticleSystem.MainModule particleMain = particle.main;

                particleMain.startSizeMultiplier = ENERGY_SCALE * scale;

                // Colliders go on the parent at the same offsets, so every hit reports to the one
                // Bullet on newObject.
                CircleCollider2D col = newObject.AddComponent<CircleCollider2D>();
                col.offset = pos;
                col.radius = scale * COLLISION_SCALE;
                col.isTrigger = true;

            }

            Bullet bullet = newObject.AddComponent<Bullet>();

            // The fields set next are applied after InitBullet, so they take precedence over
            // whatever it assigned.
            InitBullet(bullet, true);

            bullet.flags[(int)Bullet.Flags.Penetration] = true;
            bullet.attribute = m_attribute;
            bullet.attack = attack;
            bullet.targetTags = new List<string>(targetTags);
            bullet.tag = bulletTag;
            bullet.speed = 0;
            bullet.limitDistance = 999;

            // Each ring lasts 1 s; if shotDelay is shorter, rings overlap.
            Destroy(newObject, 1f);

            return newObject;
        }
    }
}
