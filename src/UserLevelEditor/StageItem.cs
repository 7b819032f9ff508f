/*
 * A stage row that forwards its click, delete and duplicate presses as events carrying itself;
 * StageEditor fills its stage, index, text and image and listens to these events.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
	public class StageItem : MonoBehaviour
	{
		public Text stageText = null;
		public LevelFileData.Stage stage = null;
		public Image image = null;
		public int index = 0;
		public class Callback : UnityEngine.Events.UnityEvent<StageItem> { }
		public Callback onDelete = new Callback();
		public Callback onClick = new Callback();
		public Callback onDuplicate = new Callback();

		void Start()
		{
		}

		public void OnClick()
		{
			onClick.Invoke(this);
		}

		public void OnDelete()
		{
			onDelete.Invoke(this);
		}

		public void OnDuplicate()
		{
			onDuplicate.Invoke(this);
		}
	}
}
