/*
 * Lists the ability kinds held in actor and bullet slots, with None for no ability.
 */
namespace MelmeRa.THStrike {
	public enum Ability {
		None,
		AntiDamageWall,
		AntiGravity,
		AntiWarp,
		AntiBlock,
		AntiMagic,
		AntiMine,
		Flight,
		Barrier,
		Sukima,
		Killer,
		CounterKiller,
		Resist,
		AllResist,
		AntiWind,
		Drain,
	}
}
