/*
 * Shows a rank as a row of star objects cloned from one template star kept among the children.
 */
namespace MelmeRa.BridavoUI {
	using MelmeRa.Manager;
	using UnityEngine;

	/// <summary>
	/// キャラクターランク
	/// </summary>
	public class CharacterRank : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_starObj = null;

		void Start()
		{

		}

		public void SetRank(int rank)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i);
				if (child.gameObject != m_starObj)
				{
					Destroy(child.gameObject);
				}
			}

			// Rank 0 hides the template, rank 1 shows it alone, and negative ranks leave it as it
			// was; rank 3 shows the template plus two clones.
			if (rank <= 1)
			{
				if (rank >= 0)
				{
					m_starObj.SetActive(rank == 1);
				}
				return;
			}
			m_starObj.SetActive(true);
			for (int i = 0; i < rank - 1; i++)
			{
				var child = Instantiate(m_starObj);
				child.transform.SetParent(transform, false);
			}
		}
	}
}
