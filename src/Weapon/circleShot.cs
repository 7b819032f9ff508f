/*
 * Fires rings of bullets around this object. Each bullet starts shotRad out from the centre and
 * flies outward along its own angle. The aim is taken once, before the first volley. Each
 * following volley rotates by shotAngleShift.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelmeRa.Manager;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon
{
    public class CircleShot : ShotBase
    {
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
            // Angular step between bullets; e.g. shotRange 360 and shotCount 8 give 45 degrees,
            // and the last bullet does not overlap the first.
            float r = shotRange / shotCount;
            float shiftAngle = 0;

            // Aimed only once, so later volleys do not track a moving target.
            float angle = AimAngle(targetTags, transform.position);

            for (int i = 0; i < rapidShotCount; i++)
            {
                SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();
                for (int j = 0; j < shotCount; j++)
                {
                    Vector2 pos = transform.position;

                    float radian = shiftAngle * Mathf.Deg2Rad + angle * Mathf.Deg2Rad;

                    // Position and shotAngle use the same angle r*j + angle + shiftAngle, so each
                    // bullet moves straight away from the centre.
                    pos.x += Mathf.Cos(r * Mathf.Deg2Rad * j + radian) * shotRad;
                    pos.y += Mathf.Sin(r * Mathf.Deg2Rad * j + radian) * shotRad;

                    Bullet bullet = CreateBullet(m_bulletPrefab, pos);
                    bullet.shotAngle = (r * j) + angle + shiftAngle;
                }

                // Accumulates, so volley i is turned by i * shotAngleShift.
                shiftAngle += shotAngleShift;

                yield return new WaitForSeconds(shotDelay);
            }

            shotEndFlag = true;

            yield break;
        }
    }
}
