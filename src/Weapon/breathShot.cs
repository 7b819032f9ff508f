/*
 * Fires rapidShotCount volleys of stationary, penetrating bullets that last 1.5 seconds. Fire
 * clears shotEndFlag and starts _Fire, which re-aims before each volley and sets the flag again
 * after the last delay. With several shots per volley, the bullets fan evenly across shotRange,
 * centred on the aim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelmeRa.Manager;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon
{
    public class BreathShot : ShotBase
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
            for (int i = 0; i < rapidShotCount; i++)
            {
                SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();

                // Aim is recomputed each volley, so later volleys follow a moving target.
                float angle = AimAngle(targetTags, transform.position);

                // The single-shot branch avoids dividing by zero in the spread formula when
                // shotCount is 1.
                if(shotCount > 1)
                {
                    for (int j = 0; j < shotCount; j++)
                    {
                        Bullet bullet = CreateBullet(m_bulletPrefab, transform.position);
                        // j/(shotCount-1) runs 0..1 and minus 0.5 centres it; e.g. angle 90,
                        // shotRange 60, shotCount 3 gives 60, 90, 120.
                        bullet.shotAngle = angle + shotRange * ((float)j / (shotCount - 1) - 0.5f);
                        // Speed zero keeps the breath at the muzzle; the angle only orients it.
                        bullet.speed = 0;
                        bullet.penetration = true;
                        bullet.limitDistance = 999f;
                        // Lifetime is fixed at 1.5 s and does not depend on shotDelay.
                        Destroy(bullet.gameObject, 1.5f);
                    }
                }
                else
                {
                    Bullet bullet = CreateBullet(m_bulletPrefab, transform.position);
                    bullet.shotAngle = angle;
                    bullet.speed = 0;
                    bullet.penetration = true;
                    bullet.limitDistance = 999f;
                    Destroy(bullet.gameObject, 1.5f);
                }

                yield return new WaitForSeconds(shotDelay);
            }

            shotEndFlag = true;

            yield break;
        }
    }
}
