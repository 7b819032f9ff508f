/*
 * Instantiates m_prefab once in Awake under m_parent; Spawn is virtual and returns the new object
 * for subclasses.
 */
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// シーン開始時にプレハブを生成するコンポーネント
	/// </summary>
	public class Spawner : MonoBehaviour
	{
		[SerializeField]
		protected GameObject m_prefab = null;
		[SerializeField]
		protected Transform m_parent = null;
		private void Awake()
		{
			Spawn();
		}

		public virtual GameObject Spawn()
		{
			// worldPositionStays false keeps the prefab's local position relative to m_parent.
			var obj = GameObject.Instantiate(m_prefab, m_parent, false);

			return obj;
		}
	}
}
