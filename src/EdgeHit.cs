/// <summary>
/// A plain value struct that pairs a float scalar with two Edge fields, splitA and splitB.
/// </summary>
public struct EdgeHit {
	public float scalar;
	public Edge splitA;
	public Edge splitB;
}
