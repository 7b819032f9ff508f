/*
 * Makes a sprite obstacle that fades its sprite in on spawn and reflects balls. When an object
 * with the target tag enters its trigger, its Ball velocity is reflected off the box collider at
 * the same speed. A solid collision instead scales that object's velocity down. A static list
 * shared by every Block tracks the target objects now inside a trigger, so each is reflected once
 * per stay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MelmeRa.Actor {

	public class Block : GimmickBase {

		[SerializeField]SpriteRenderer m_renderer = null;
		[SerializeField]float m_deceleration = 0.9f;
		[SerializeField]string m_targetTag = "Player";

		/// <summary>
		/// Shared by all Block instances: an object inside one Block's trigger is not reflected by
		/// another Block until some Block reports its exit.
		/// </summary>
		static List<GameObject> s_stayList = new List<GameObject> ();

		protected override void Start(){

			base.Start ();

			if (m_renderer != null) {
				StartCoroutine (FadeOutAnimation ());
			}
		}

		/// <summary>
		/// Goes from the original color at alpha 0 to the original color; t grows by 1.5 per
		/// second, so it ends after about 0.67 s on the exact end color.
		/// </summary>
		IEnumerator FadeOutAnimation(){

			float t = 0;
			Color start = m_renderer.color;
			Color end = start;
			start.a = 0;

			while (true) {
				t += Time.deltaTime * 1.5f;
				if (t > 1.0f) {
					t = 1.0f;
					m_renderer.color = Color.Lerp (start, end, t);
					break;
				}
				m_renderer.color = Color.Lerp (start, end, t);
				yield return new WaitForEndOfFrame ();
			}
		}

		void OnTriggerEnter2D(Collider2D col){
			//プレイヤー以外のキャラが衝突した場合は処理を抜ける
			if (col.gameObject.tag != m_targetTag) {
				return;
			}


			GameObject find = s_stayList.Find (o => o == col.gameObject);

			if (find != null) {
				return;
			}

			if (!s_stayList.Contains (col.gameObject)) {
				s_stayList.Add (col.gameObject);
			}

			Ball target = col.gameObject.GetComponent<Ball> ();

			Vector2 targetVec = target.body.velocity.normalized;

			bool hit = false;
			Vector2 reflect = target.BallReflect (GetComponent<BoxCollider2D> (), targetVec, ref hit);

			// The reflection uses the unit direction and is then scaled by the old speed, so a
			// speed of 5 is still 5 afterwards.
			float magnitude = target.body.velocity.magnitude;
			target.body.velocity = reflect * magnitude;

			CreateHitEffect (col.transform);

		}

		void OnTriggerExit2D(Collider2D col){
			//プレイヤー以外のキャラが衝突した場合は処理を抜ける
			if(col.gameObject.tag != m_targetTag) {	return; }

			s_stayList.Remove (col.gameObject);

		}

		void OnTriggerStay2D(Collider2D col){

			//プレイヤー以外のキャラが衝突した場合は処理を抜ける
			if (col.gameObject.tag != m_targetTag) {
				return;
			}

			//リストに値がなければ足す
			if (!s_stayList.Contains (col.gameObject)) {
				// Puts back objects whose entry was skipped or whose entry another Block's exit
				// removed, so they are still not reflected twice.
				s_stayList.Add (col.gameObject);
			}

		}

		void OnCollisionEnter2D(Collision2D col){
			//プレイヤー以外の衝突は処理を抜ける
			if (col.gameObject.tag != m_targetTag) {
				return;
			}

			Rigidbody2D playerRigidBody = col.gameObject.GetComponent<Rigidbody2D> ();
			CreateHitEffect (col.transform);
			// With the default 0.9, a speed of 10 drops to 9 on each hit.
			playerRigidBody.velocity *= m_deceleration;

		}
	}
}
