/*
 * Three success grades; Normal is zero and therefore the default.
 */
namespace MelmeRa.THStrike {
	public enum SuccessType {
		Normal,
		Super,
		Ultra,
	}
}
