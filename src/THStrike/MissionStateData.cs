using System.Collections.Generic;

namespace MelmeRa.THStrike
{
	/// <summary>
	/// The mission section of the save: the state of every mission opened so far.
	/// </summary>
	[System.Serializable]
	public class MissionStateData
	{
		public List<MissionState> list;

		/// <summary>
		/// Creates the list so a fresh save has no missions, never a null list.
		/// </summary>
		public MissionStateData()
		{
			list = new List<MissionState>();
		}
	}
}
