/*
 * Quest categories; Normal is zero, so it is the default value.
 */
namespace MelmeRa.THStrike {
	public enum QuestType {
		Normal,
		Story,
		Event,
		UserEdit,
	}
}
