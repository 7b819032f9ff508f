/*
 * Spawns delayed stationary bullets around the bomb without moving the ball. Fire runs
 * rapidShotCount waves, shotDelay seconds apart. Each wave starts shotCount effect coroutines at
 * random points 0.8 to 2.0 units from the bomb. Each effect fades in, grows and turns over about
 * one second, then places a penetrating bullet with speed 0 at that point and shrinks away. The
 * bullet's own coroutine grows it, fades it and destroys it. Fire does not wait for these
 * coroutines, so BombEnd runs while effects and bullets are still animating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class SilentSelena : BombBase
    {
        [SerializeField]
        private GameObject  m_bulletPrefab;

        [SerializeField]
        private GameObject  m_shotEffectPrefab;

        private List<GameObject>    m_bulletList = new List<GameObject>();

        public override IEnumerator Fire(Ball ball, float angle)
        {
			BombStart(ball);

            // A random direction in radians.
            float dir = 0;
            for (int waveCount = 0; waveCount < rapidShotCount; waveCount++)
            {

                SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();
                for (int i = 0; i < shotCount; i++)
                {
                    Vector2 shotPos = transform.position;
                    // 弾が出るこの方向
                    dir = Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;

                    // The distance from the bomb is drawn uniformly between 0.8 and 2.0 units.
                    float r = Random.Range(0.8f, 2.0f);
                    shotPos.x += Mathf.Cos(dir) * r;
                    shotPos.y += Mathf.Sin(dir) * r;

                    // Started without yielding, so all effects in a wave animate at the same time.
                    StartCoroutine(_ShotEffectAnimation(shotPos));
                }

                yield return new WaitForSeconds(shotDelay);
            }
			BombEnd(ball);
        }

        private IEnumerator _ShotEffectAnimation(Vector2 pos)
        {
            GameObject target = Instantiate(m_shotEffectPrefab, pos, Quaternion.identity);

            float t = 0;

            SpriteRenderer spriteRenderer = target.GetComponentInChildren<SpriteRenderer>();
            // The effect keeps the sprite's own RGB and animates only alpha, from 0 to 1.
            Color colorStart = spriteRenderer.color;
            colorStart.a = 0;
            Color colorEnd = colorStart;
            colorEnd.a = 1;

            Vector2 scaleStart = new Vector2(0, 0);
            Vector2 scaleEnd = new Vector2(1, 1);

            // t accumulates frame time and can pass 1 on the last step. Unity's Lerp functions
            // clamp t, so the values settle at their end points.
            while (t < 1)
            {
                t += Time.deltaTime;
                spriteRenderer.color = Color.Lerp(colorStart, colorEnd, t);
                target.transform.localScale = Vector2.Lerp(scaleStart, scaleEnd, t);

                // Turns the effect from 0 to 180 degrees around the z axis as t goes from 0 to 1.
                target.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, 180), t);

                yield return new WaitForEndOfFrame();
            }

            // The bullet appears at the effect's position only once the fade-in has finished.
            Bullet bullet = CreateBullet(m_bulletPrefab, pos);
            bullet.penetration = true;
            bullet.speed = 0;
            bullet.destroyRange = new Vector2(1000, 1000);

            // Started before the fade-out, so the bullet grows while the effect shrinks.
            StartCoroutine(_BulletAnimation(bullet.gameObject));

            t = 0;
            while (t < 1)
            {
                t += Time.deltaTime;
                spriteRenderer.color = Color.Lerp(colorEnd, colorStart, t);
                target.transform.localScale = Vector2.Lerp(scaleEnd, scaleStart, t);
                // The rotation runs from 0 to 180 again, so the effect jumps back to 0 degrees
                // when the fade-out starts.
                target.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, 180), t);
                yield return new WaitForEndOfFrame();
            }

            // The effect is destroyed about two seconds after it was created.
            Destroy(target);
        }

        private IEnumerator _BulletAnimation(GameObject target)
        {
            float t = 0;

            {
                Vector2 start = new Vector2(0, 0);
                Vector2 end = new Vector2(1, 1);

                while (t < 1)
                {
                    t += Time.deltaTime;
                    target.transform.localScale = Vector2.Lerp(start, end, t);
                    yield return new WaitForEndOfFrame();
                }

                // Sets the final scale to exactly 1 after the loop.
                target.transform.localScale = end;
            }

            t = 0;
            {
                // Reads the SpriteRenderer on the bullet's root object, while the effect reads one
                // from its children.
                SpriteRenderer spriteRenderer = target.GetComponent<SpriteRenderer>();
                Color start = spriteRenderer.color;
                Color end = start;
                end.a = 0;
                while (t < 1)
                {
                    t += Time.deltaTime;
                    spriteRenderer.color = Color.Lerp(start, end, t);
                    yield return new WaitForEndOfFrame();
                }

                spriteRenderer.color = end;
            }

            // The bullet is destroyed after about one second of growing and one second of fading.
            Destroy(target);
        }
    }
}
