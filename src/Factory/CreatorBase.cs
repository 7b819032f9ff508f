/*
 * Factory contract whose Create produces a value of type Base.
 */
namespace MelmeRa.Factory {
	public interface CreatorBase<Base> {
		Base Create();
	}
}
