/*
 * Status ailment kinds; MAX_AILMENTS equals the count of entries before it.
 */
namespace MelmeRa.THStrike {
	public enum StatusAilment {
		None,
		Paralysis,
		Poison,
		Sleep,
		Swoon,
		AbilityLock,
		Attack,
		Defense,
		Speed,
		MAX_AILMENTS,
	}
}
