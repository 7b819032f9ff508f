/*
 * Item categories, including characters, two coin kinds and score.
 */
namespace MelmeRa.THStrike{
	public enum ItemType {
		Item,
		Character,
		GoldCoin,
		CopperCoin,
		Score,
	}
}
