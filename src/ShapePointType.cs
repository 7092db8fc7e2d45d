// The kind of the edge that starts at a shape point.
public enum ShapePointType : int {
	Normal,
	Iron,
}
