/*
 * Copies the movement direction of another ForceRing-tagged BallForce onto this body at a fixed
 * speed of 2, but only while isRun is false.
 */
using UnityEngine;

namespace MelmeRa.Actor {
	[RequireComponent(typeof(CircleCollider2D))]
	public class BallForce : MonoBehaviour {

		const float VELOCITY_SCALE = 2.0f;

		[SerializeField]Rigidbody2D m_body = null;
		[SerializeField]bool m_run = true;

		void OnTriggerEnter2D(Collider2D col){

			if (m_run) {
				return;
			}

			//ボール以外にぶつかったら処理を抜ける
			if (col.gameObject.tag != "ForceRing") {
				return;
			}

			BallForce targetForce = col.gameObject.GetComponent<BallForce> ();

			// The direction comes from the other body, but the speed is always VELOCITY_SCALE,
			// whatever this body had before.
			m_body.velocity = targetForce.m_body.velocity.normalized * VELOCITY_SCALE;
			m_body.WakeUp ();

		}

		public bool isRun { get { return m_run;} set { m_run = value;} }

	}

}
