/*
 * A list row for one enemy; its buttons raise events that carry the row itself, so one listener
 * can tell which enemy was clicked, duplicated or deleted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MelmeRa.UserLevelEditor
{
	public class EnemyItem : MonoBehaviour
	{
		public LevelFileData.ObjectData enemyData;	// MasterDataだと編集不能なので複製のEnemyDataを持つ
		public int index;
		public Image characterImage;
		public Text editName;
		public Callback onClick = new Callback();
		public Callback onDuplicate = new Callback();
		public Callback onDelete = new Callback();


		/// <summary>
		/// A concrete subclass, because Unity cannot serialize a generic UnityEvent directly.
		/// </summary>
		public class Callback : UnityEvent<EnemyItem> {}


		private void Start()
		{
		}

		public void OnClick()
		{
			onClick.Invoke( this );
		}

		public void OnDuplicate()
		{
			onDuplicate.Invoke( this );
		}

		public void OnDelete()
		{
			onDelete.Invoke( this );
		}
	}
}
