namespace MelmeRa.THStrike {
	/// <summary>
	/// Stage gimmick kinds. Wind1 and Wind2 differ by direction.
	/// </summary>
	public enum GimmickType {
		DamageWall,
		Gravity,
		Warp,
		RandomWarp,
		Mine,
		Wind1,		// 東風
		Wind2,		// 西風
		LaserBarrierAll,	// レーザー結界
		LaserBarrier,		// 個人用レーザー結界
	}
}
