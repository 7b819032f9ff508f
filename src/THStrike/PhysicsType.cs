/*
 * Whether a shot reflects or penetrates; Reflection is the zero default.
 */
namespace MelmeRa.THStrike{
	public enum PhysicsType {
		Reflection,
		Penetration,
	}
}
