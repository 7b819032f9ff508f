using UnityEngine;
using UnityEngine.EventSystems;
using MelmeRa.UserLevelEditor;

namespace Bridavo.Host
{
	/// <summary>
	/// Stands in for the editor canvas's EventTrigger: each pointer event goes to LevelEditor first, then EnemyEditor
	/// (the snapped drag reads the cursor LevelEditor has just moved).
	/// </summary>
	public class EditorCanvasInput : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public void OnPointerDown(PointerEventData e)
		{
			LevelEditor.Instance.OnPointerDown(e);
			EnemyEditor.Instance.OnPointerDown(e);
		}

		public void OnDrag(PointerEventData e)
		{
			LevelEditor.Instance.OnDrag(e);
			EnemyEditor.Instance.OnDrag(e);
		}

		public void OnPointerUp(PointerEventData e)
		{
			LevelEditor.Instance.OnPointerUp(e);
			EnemyEditor.Instance.OnPointerUp(e);
		}
	}
}
