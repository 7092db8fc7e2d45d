using System;

namespace MCShape
{
	// Which side of a cut an edge borders; an edge may border both (the values combine).
	[Flags]
	public enum CutType
	{
		None = 0,
		Clockwise = 1,
		CounterClockwise = 2
	}
}
