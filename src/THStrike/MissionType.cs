/*
 * Mission categories; UserRank is zero and therefore the default.
 */
namespace MelmeRa.THStrike{
	public enum MissionType {
		UserRank,
		QuestClear,
	}
}
