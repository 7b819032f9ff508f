/*
 * Four battle style categories; Balance is zero and so the default.
 */
namespace MelmeRa.THStrike{
	public enum BattleType {
		Balance,
		Power,
		Shelling,
		Speed,
	}
}
