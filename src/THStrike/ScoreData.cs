/*
 * Serializable play statistics: clear and play counts per difficulty, records for most hits and
 * most damage with their character IDs, and play time fields. With no constructor, new instances
 * start with zero counts and null strings.
 */
namespace MelmeRa.THStrike
{
	[System.Serializable]
	public class ScoreData
	{
		public int EasyClearCount;
		public int NormalClearCount;
		public int HardClearCount;
		public int LunaticClearCount;
		public int ExtraClearCount;
		public int EasyPlayCount;
		public int NormalPlayCount;
		public int HardPlayCount;
		public int LunaticPlayCount;
		public int ExtraPlayCount;
		public int EvolutionCount;
		public int FantasyCount;
		public int GodCount;
		public int MaxLuckCount;
		public int MaxHitCount;
		public int MaxDamageCount;
		public int MaxHitCharaID;
		public int MaxDamageCharaID;
		public int NoContinueCount;
		public int TotalPlayTime;
		public string PlayStartDateTime;
		public string LastPlayDateTime;
	}
}
