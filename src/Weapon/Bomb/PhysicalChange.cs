/*
 * Switches the ball to the configured physics type for one launch, then restores the type it had
 * before.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class PhysicalChange : BombBase
    {
        [SerializeField]
        private PhysicsType m_physicsType;

        public override IEnumerator Fire(Ball ball, float angle)
        {
			BombStart(ball);

            // The previous type is saved first, so the ball gets it back after it stops.
            PhysicsType physicsTypeBackup = ball.physicsType;

            ball.ChangePhysicsType(m_physicsType);
            ball.AddForce(angle);

            yield return StartCoroutine(WaitForBallStop(ball));

            ball.ChangePhysicsType(physicsTypeBackup);
			BombEnd(ball);
        }
    }
}
