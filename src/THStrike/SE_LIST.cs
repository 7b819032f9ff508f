/*
 * Sound effects are named by index, so inserting an entry shifts every later value and changes the
 * meaning of any stored numbers.
 */
namespace MelmeRa.THStrike {
	public enum SE_LIST {
		Cancel,
		Ok,
		Reflection,
		Pentration,
    Laser,
    Shot,
		RapidShot,
		ShowDialog,
		Slash,
		Death,
		Explosion,
		Gravity,
		BulletHit,
		OverHit,
		Wall,
		Invalid,
		BombButton,
		BombShot,
		Holy,
		Meteor,
		Thunder,
		DmgWall,
		Burn,
		Warp,
		Sale,
		Chain,
	}
}
