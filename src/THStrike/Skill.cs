namespace MelmeRa.THStrike {
	/// <summary>
	/// Active skill effects.
	/// </summary>
	public enum Skill {
		None,
		Critical,	// 打撃力上昇
		Guard,		// 守備力上昇
		SpeedUp,	// 加速
		Healing,	// 回復
		WeaponCritical,	// バルカン打撃力上昇
		Counterattack,	// 反撃
		Avoid,		// 回避
	}
}
