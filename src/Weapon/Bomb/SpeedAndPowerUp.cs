/*
 * Launches the ball between BombStart and BombEnd and waits for it to stop, adding nothing else of
 * its own.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class SpeedAndPowerUp : BombBase
    {
        public override IEnumerator Fire(Ball ball, float angle)
        {
			BombStart(ball);

            ball.AddForce(angle);

            yield return StartCoroutine(WaitForBallStop(ball));

			BombEnd(ball);
        }
    }
}
