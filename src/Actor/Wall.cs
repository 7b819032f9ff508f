/*
 * A wall that slows and marks each tagged object that hits it; every wall registers itself in a
 * shared static list.
 */
using MelmeRa.THStrike;

using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 壁クラス
	/// </summary>
	public class Wall : MonoBehaviour
	{
		[SerializeField] Vector3 m_normal;			// 法線ベクトル
		[SerializeField] GameObject m_hitEffectPrefab;
		[SerializeField] float m_deceleration = 0.9f;		// 減速率
		[SerializeField] string m_targetTag = "Player";
		/// <summary>
		/// The list is static, so it outlives a scene; OnDestroy removes each wall as its scene
		/// unloads, except during application quit.
		/// </summary>
		static List<Wall> g_wallList = new List<Wall>();	// ステージ内壁リスト(static)

		private bool m_isAppQuit = false;

		public Vector3 normal { get { return m_normal; } }

		private void Start()
		{
			g_wallList.Add(this);
		}

		private void OnApplicationQuit()
		{
			m_isAppQuit = true;
		}

		private void OnDestroy()
		{
			if(!m_isAppQuit)
			{
				g_wallList.Remove(this);	// リストから削除
			}
		}

		private void CreateHitEffect(Vector2 pos)
		{
			if (m_hitEffectPrefab != null)
			{
				Instantiate(m_hitEffectPrefab, pos, Quaternion.Euler(new Vector3(0, 0, Random.Range(0f, 360f))));
			}
		}

		private void OnCollisionEnter2D(Collision2D col)
		{
			if (col.gameObject.tag == m_targetTag)		// Tagがプレイヤーだったら
			{
				CreateHitEffect(col.gameObject.transform.position);

				// The tagged object needs a Rigidbody2D; with m_deceleration 0.9, a speed of 10
				// becomes 9 after each hit.
				col.gameObject.GetComponent<Rigidbody2D>().velocity *= m_deceleration;

				GameAudioManager.Instance.wallHitSE.Play();
			}
		}
	}
}
