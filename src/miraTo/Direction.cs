namespace miraTo
{
	// Clouds move Normal (+x) or Reverse (-x); the wind blows Left or Right: Right is Normal, Left is Reverse.
	public enum Direction
	{
		Normal,
		Reverse,
		Right = Normal,
		Left = Reverse,
	}
}
