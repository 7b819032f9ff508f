namespace MelmeRa
{
	public partial class GameMaster
	{
		/// <summary>
		/// States of GameMaster's state machine. The game registers none.
		/// </summary>
		public enum State
		{
		}
	}
}
