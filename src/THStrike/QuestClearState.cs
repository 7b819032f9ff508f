/*
 * Serializable per-quest clear records; the container's constructor makes sure its list exists.
 */
namespace MelmeRa.THStrike
{
	[System.Serializable]
	public class QuestClearState
	{
		public int    clearTime;
		public bool   clear;
		public string guid = string.Empty;	// guid.
	}


	[System.Serializable]
	public class QuestClearStateData
	{
		public System.Collections.Generic.List<QuestClearState> questClearStateList;

		public QuestClearStateData()
		{
			// The list starts empty rather than null.
			questClearStateList = new System.Collections.Generic.List<QuestClearState>();
		}
	}

}
