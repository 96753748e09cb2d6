/// <summary>
/// Nine positions of a three-by-three grid, valued 0 to 8 row by row.
/// </summary>
public enum ScreenPosition
{
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,
	Middle,
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight
} 
