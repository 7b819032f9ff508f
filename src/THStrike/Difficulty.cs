/*
 * Difficulty holds a single level, while DifficultyFlags gives each level its own bit so that
 * several levels can be combined with bitwise OR.
 */
namespace MelmeRa.THStrike {
	// 難易度
	public enum Difficulty {
		Easy, Normal, Hard, Lunatic, Extra,
	}
	// 2値のためビットフラグを使用する
	// 初期値が 0 なのは未選択の状態が 0 にしたかったから 
	[System.Flags]
	public enum DifficultyFlags {
		Easy 	    = 1 << 0,
		Normal 	    = 1 << 1,
		Hard 	    = 1 << 2,
		Lunatic 	= 1 << 3,
		Extra 	    = 1 << 4
	}
}
