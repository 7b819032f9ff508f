/*
 * Elemental attributes for actors and attacks, with None meaning no element.
 */
namespace MelmeRa.THStrike {
	public enum Attribute {
		None,
		Fire,
		Water,
		Wood,
		Light,
		Dark,
	}
}
