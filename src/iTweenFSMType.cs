/// <summary>
/// Categories of iTween animation, with all as the zero value.
/// </summary>
public enum iTweenFSMType {
	all,
	move,
	rotate,
	scale,
	shake,
	position,
	value,
	look,
}
