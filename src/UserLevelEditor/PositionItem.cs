/*
 * Holds two input fields for an X and a Y position and raises onDelete with the item itself; Start
 * is empty, so nothing here reads or fills the fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
	public class PositionItem : MonoBehaviour
	{
		#region public field.

		#endregion
		
		#region private field.

		#endregion

		#region serialize field.
		
		[SerializeField]
		InputField m_positionX = null;

		[SerializeField]
		InputField m_positionY = null;

		#endregion

		#region event field.

		public class Callback : UnityEngine.Events.UnityEvent<PositionItem> {}
		public Callback onDelete = new Callback();

		#endregion

		#region private method.

		/// <summary>
		/// 初期化.
		/// </summary>
		void Start()
		{
		}

		#endregion
	}
}
