namespace MelmeRa.StateMachine
{
	/// <summary>
	/// Per-frame state machine keyed by the state type T. GameMaster creates one and ticks it
	/// every frame; the game registers no state in it, so there is nothing to run yet.
	/// </summary>
	public class StateMachine<T>
	{
		public StateMachine()
		{
		}

		/// <summary>
		/// Runs one frame of the current state. With no state registered it does nothing.
		/// </summary>
		public void Update()
		{
		}
	}
}
