/*
 * Hull contract: it reports whether it is empty, yields a Mesh, and splits along a local plane
 * into two hulls.
 */
using UnityEngine;

public interface IHull {
	bool IsEmpty { get; }

	Mesh GetMesh();

	void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB);
}
