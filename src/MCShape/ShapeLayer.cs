namespace MCShape
{
	// The layers of a shape mesh, from the back face (the polygon itself) to the inset front face.
	public enum ShapeLayer
	{
		SubLayer,
		BaseLayer,
		UpperLayer,
		SupperLayer
	}
}
