namespace MelmeRa.THStrike {
	// どの成長段階なのか
	public enum GrowthType {
		None,

		Evolution,	// 擬人化
		God,		// 神化
		Fantasy,	// 幻想郷入り
	}
}
