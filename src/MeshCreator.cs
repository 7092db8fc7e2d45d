/*
 * Builds and cuts a layered, bevelled slab mesh from a closed outline. Init turns the outline into
 * four vertex rings (sub at the outline's own z, down at -baseHeight, upper inset at
 * -realUpperHeight, supper inset further at -supperHeight), joined ring to ring by the edge rings
 * subEdges, firstEdges and secondEdges. BuildFacesOverVertices turns those lists into the
 * MeshFilter's mesh with three submeshes, normals and planar UVs. Cut slices every ring along one
 * line, moved sideways in proportion to each layer's depth, rewrites the edge rings around the new
 * intersection vertices, keeps the cut-away piece in the cp_ fields and rebuilds the mesh. Another
 * MeshCreator then adopts that piece through Create(MeshCreator), which clears the cp_ fields, and
 * snapshots let the list state be saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using miraTo;

using MCShape;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class MeshCreator : MonoBehaviour {

    /// <summary>
    /// Holds separate List instances for the seven vertex and edge lists that describe the shape;
    /// GetSnapShot fills it and LoadSnapShot copies it back, so adding to or removing from the
    /// creator's lists after a snapshot leaves the snapshot's lists alone. The cp_ lists and the
    /// texture state are not part of it.
    /// </summary>
    public class MeshSnapShot {

        public List<MCVertex> subVertices;
        public List<MCEdge> subEdges;

        public List<MCVertex> downVertices;

        public List<MCVertex> upperVertices;

        public List<MCVertex> supperVertices;

        public List<MCEdge> firstEdges;

        public List<MCEdge> secondEdges;
    }

    /// <summary>
    /// Derived in Init as realUpperHeight = baseHeight + upperHeight, supperHeight =
    /// realUpperHeight + bevelHeight and supperInset = upperInset + bevelInset; with the default
    /// settings and baseHeight forced to 0 that gives 0.05, 0.15 and 0.09.
    /// </summary>
    protected float realUpperHeight;
    protected float supperInset;
    protected float supperHeight;

    /// <summary>
    /// Default shape parameters; Init overwrites baseHeight with 0 before deriving the layer
    /// heights, so the aBaseHeight given here does not reach the derived values.
    /// </summary>
    public MeshCreatorSettings settings = new MeshCreatorSettings(
        aCornerBevel: 0.1f, aBaseHeight: 0.0f, anUpperHeight: 0.05f, anUpperInset: 0.05f, aBevelHeight: 0.1f, aBevelInset: 0.04f
    );

    /// <summary>
    /// Top ring: the outline with each non-reflex corner split into two bevel points. Right after
    /// Init, subEdges[i] joins subVertices[i] to downVertices[i].
    /// </summary>
    public List<MCVertex> subVertices;
    public List<MCEdge> subEdges = new List<MCEdge>(10); 

    /// <summary>
    /// Same layout as subVertices at z = -baseHeight; firstEdges join it to upperVertices.
    /// </summary>
    public List<MCVertex> downVertices;

    /// <summary>
    /// Ring inset by upperInset at z = -realUpperHeight, with one or two points per outline corner
    /// in the same order as downVertices.
    /// </summary>
    public List<MCVertex> upperVertices;

    /// <summary>
    /// Ring inset by supperInset at z = -supperHeight with one point per outline corner after Init;
    /// both bevel points of a corner in upperVertices connect to the same supper point.
    /// </summary>
    public List<MCVertex> supperVertices;

    /// <summary>
    /// The piece cut away by the last Cut, in the same layout as the live lists; filled by Cut,
    /// taken by Create(MeshCreator) and nulled by CleanUpRemovePieceData.
    /// </summary>
    public List<MCVertex> cp_subVertices;
    public List<MCEdge> cp_subEdges;

    public List<MCVertex> cp_downVertices;

    public List<MCVertex> cp_upperVertices;

    public List<MCVertex> cp_supperVertices;

    public List<MCEdge> cp_firstEdges;

    public List<MCEdge> cp_secondEdges;

    /// <summary>
    /// Edges from downVertices to upperVertices; each edge and its successor, wrapping at the end,
    /// bound one side quad in BuildFacesOverVertices.
    /// </summary>
    public List<MCEdge> firstEdges = new List<MCEdge>(10);

    /// <summary>
    /// Edges from upperVertices to supperVertices; a corner's two bevel edges share one supper
    /// vertex, so the quad between them has two coincident corners and renders as a triangle.
    /// </summary>
    public List<MCEdge> secondEdges = new List<MCEdge>(10);

    /// <summary>
    /// Sideways shift of the cut line per unit of layer depth: Cut moves each deeper layer's line
    /// by cutSlope times that layer's height, e.g. 0.75 * 0.15 = 0.1125 for the supper layer with
    /// default settings.
    /// </summary>
    public float cutSlope = 0.75f;
    /// <summary>
    /// Read only by totalTextureOffset; BuildFacesOverVertices adds the same 0.5 as literal values.
    /// </summary>
    private Vector2 baseTextureOffset = new Vector2(0.5f, 0.5f);

    public float textureScale = 0.1f;
    
    /// <summary>
    /// Range for an extra texture offset that keeps every UV of the first built mesh inside [0.05,
    /// 0.95]; computed once in BuildFacesOverVertices and guarded by textureOffsetLimitsSet.
    /// </summary>
    public Vector2 minTextureOffset;
    public Vector2 maxTextureOffset;
    private bool textureOffsetLimitsSet = false;

    /// <summary>
    /// maxZ is reset to minZ plus the mesh bounds' z size on every rebuild until textureOffsetSet
    /// becomes true; after that it stays fixed, so later pieces keep the same UV shift scale.
    /// </summary>
    public float minZ;
    public float maxZ;

    public Vector3[] debugDrawVertices;

    /// <summary>
    /// Supplies removeStart and removeEnd when HandleLayer runs with useOverrideCutResult.
    /// </summary>
    private CutResult overrideCutResult;

    /// <summary>
    /// Set once by InitMainShapeExtraTextureOffset and added to every UV that
    /// BuildFacesOverVertices computes.
    /// </summary>
    private Vector2 extraTextureOffset = new Vector2(0, 0);

    /// <summary>
    /// Once true, the extra offset cannot change again and maxZ is no longer recomputed.
    /// </summary>
    private bool textureOffsetSet = false;

    /// <summary>
    /// Builds new List instances from the current seven lists, so later Add, Insert and Remove
    /// calls on this creator's lists do not reach the snapshot's lists.
    /// </summary>
    public MeshSnapShot GetSnapShot() {
        MeshSnapShot snapShot = new MeshSnapShot() {
            subVertices = new List<MCVertex>(subVertices),
            downVertices = new List<MCVertex>(downVertices),
            upperVertices = new List<MCVertex>(upperVertices),
            supperVertices = new List<MCVertex>(supperVertices),
            subEdges = new List<MCEdge>(subEdges),
            firstEdges = new List<MCEdge>(firstEdges),
            secondEdges = new List<MCEdge>(secondEdges)
        };

        return snapShot;
    }

    /// <summary>
    /// Copies into fresh lists, so the same snapshot can be loaded again later; with render false
    /// the mesh keeps showing the previous state until the next rebuild.
    /// </summary>
    public void LoadSnapShot(MeshSnapShot snapShot, bool render = true) {

        subVertices = new List<MCVertex>(snapShot.subVertices);
        downVertices = new List<MCVertex>(snapShot.downVertices);
        upperVertices = new List<MCVertex>(snapShot.upperVertices);
        supperVertices = new List<MCVertex>(snapShot.supperVertices);
        subEdges = new List<MCEdge>(snapShot.subEdges);
        firstEdges = new List<MCEdge>(snapShot.firstEdges);
        secondEdges = new List<MCEdge>(snapShot.secondEdges);

        if(render) {
            BuildFacesOverVertices();

        }
    }

    /// <summary>
    /// extraTextureOffset plus (0.5, 0.5), the same constant shift BuildFacesOverVertices applies
    /// to every UV.
    /// </summary>
    public Vector2 totalTextureOffset {
        get {
            return extraTextureOffset + baseTextureOffset;
        }
    }

    /// <summary>
    /// Classifies the turn at v2 by the sign of the z component of (v3 - v2) x (v1 - v2); a
    /// positive z counts as reflex, so the answer depends on the winding of the input, and only x
    /// and y affect it.
    /// </summary>
    private bool IsReflexAngle(Vector3 v1, Vector3 v2, Vector3 v3) {

        Vector3 res = Vector3.Cross(v3 - v2, v1 - v2);

        return res.z > 0;
    }

    /// <summary>
    /// Rebuilds all four rings, all three edge rings and then the mesh from an outline. The outline
    /// passes through MCHelper.Reverse first, and every reflex test and bevel below uses the order
    /// after that call.
    /// </summary>
    public void Init(Vector3[] baseVertices) {

        MCHelper.Reverse(baseVertices);

        // baseHeight is forced to zero, so the down ring lies at z = 0 and, for an outline at z =
        // 0, sits on the same positions as the sub ring.
        settings.baseHeight = 0f;

        realUpperHeight = settings.baseHeight + settings.upperHeight;
        supperHeight = realUpperHeight + settings.bevelHeight;
        supperInset = settings.upperInset + settings.bevelInset;

        bool[] isReflexAngle = new bool[baseVertices.Length];
        for (int i = 0; i < isReflexAngle.Length; i++) {
            isReflexAngle[i] = IsReflexAngle(baseVertices.Prev(i), baseVertices[i], baseVertices.Next(i));
        }

        // Ring size: one point per reflex corner, two per other corner. A square has four
        // non-reflex corners and gets 8 points; an L shape with one reflex corner out of six gets
        // 1 + 5 * 2 = 11.
        int subVerticeCount = 0;
        int regularVerticeCount = baseVertices.Length;
        foreach(bool refl in isReflexAngle) {
            if(refl)
                subVerticeCount++;
            else
                subVerticeCount += 2;
        }

        firstEdges = new List<MCEdge>(subVerticeCount);
        secondEdges = new List<MCEdge>(subVerticeCount);
        subEdges = new List<MCEdge>(subVerticeCount);

        subVertices = new List<MCVertex>(subVerticeCount);

        downVertices = new List<MCVertex>(subVerticeCount);
        for (int i = 0; i < baseVertices.Length; i++) {

            // alpha is how far each bevel point slides from the corner along its two edges:
            // cornerBevel / sin(phi / 2) / 2. For a 90 degree corner and cornerBevel 0.1 that is
            // 0.1 * 1.414 / 2 = 0.0707. Vector3.Angle returns degrees in [0, 180], hence the
            // conversion to radians.
            float phi = Vector3.Angle(baseVertices.Prev(i) - baseVertices[i], baseVertices.Next(i) - baseVertices[i]);

            float theta = Mathf.Deg2Rad * phi;
            float h = 1 / (Mathf.Sin(theta / 2));

            float alpha = settings.cornerBevel * h / 2;

            // Reflex corners keep a single point, copied into the down ring at z = -baseHeight and
            // joined to it by one edge.
            if (isReflexAngle[i]) {
                Vector3 lowerTempInnerVector = baseVertices[i];
                lowerTempInnerVector.z = -settings.baseHeight;
                MCVertex lowerInnerVertex = new MCVertex(lowerTempInnerVector);
                downVertices.Add(lowerInnerVertex);

                MCVertex subVertex = new MCVertex(baseVertices[i]);
                subVertices.Add(subVertex);

                subEdges.Add(new MCEdge(subVertex, lowerInnerVertex, CutType.None));
            } else {

                // MoveTowards stops at its target, so an alpha longer than the edge puts the bevel
                // point on the neighbouring corner, not beyond it. The sub point keeps the
                // outline's z while the down copy gets -baseHeight.
                Vector3 tempBevelVectorOne = Vector3.MoveTowards(baseVertices[i], baseVertices.Prev(i), alpha);

                MCVertex tempBevelVertexOne = new MCVertex(tempBevelVectorOne);

                tempBevelVectorOne.z = -settings.baseHeight;
                MCVertex bevelVertexOne = new MCVertex(tempBevelVectorOne);

                Vector3 tempBevelVectorTwo = Vector3.MoveTowards(baseVertices[i], baseVertices.Next(i), alpha);

                MCVertex tempBevelVertexTwo = new MCVertex(tempBevelVectorTwo);
                tempBevelVectorTwo.z = -settings.baseHeight;
                MCVertex bevelVertexTwo = new MCVertex(tempBevelVectorTwo);

                // The point toward the previous corner always comes first, then the one toward the
                // next, in both rings and in subEdges, which keeps the three lists index-aligned.
                downVertices.Add(bevelVertexOne);
                downVertices.Add(bevelVertexTwo);

                subVertices.Add(tempBevelVertexOne);
                subVertices.Add(tempBevelVertexTwo);
                
                subEdges.Add(new MCEdge(tempBevelVertexOne, bevelVertexOne, CutType.None));
                subEdges.Add(new MCEdge(tempBevelVertexTwo, bevelVertexTwo, CutType.None));
            }

        }

        // One supper point per corner, on the bisector and supperInset away from both edge lines,
        // whatever the corner type.
        supperVertices = new List<MCVertex>(regularVerticeCount);

        for (int i = 0; i < baseVertices.Length; i++) {

            Vector3 prev = baseVertices.Prev(i);
            Vector3 next = baseVertices.Next(i);

            Vector3 upperInnerBevelPoint = Vector3.zero;
            upperInnerBevelPoint = UpperPoint(prev, baseVertices[i], next, supperInset);
            upperInnerBevelPoint.z = -supperHeight;

            if (isReflexAngle[i]) {
                supperVertices.Add(new MCVertex(upperInnerBevelPoint));
            } else {
                supperVertices.Add(new MCVertex(upperInnerBevelPoint));
            }
        }


        // Inset outline at upperInset, kept as plain positions so the next loop can measure corner
        // angles on the inset shape rather than on the original outline.
        Vector3[] upperVerticesTemp = new Vector3[baseVertices.Length];
        for (int i = 0; i < baseVertices.Length; i++) {
            Vector3 prev = baseVertices.Prev(i);
            Vector3 next = baseVertices.Next(i);

            Vector3 upperInnerBevelPoint = UpperPoint(prev, baseVertices[i], next, settings.upperInset);
            upperInnerBevelPoint.z = -realUpperHeight;
            upperVerticesTemp[i] = upperInnerBevelPoint;
        }


        upperVertices = new List<MCVertex>(subVerticeCount);
        for ( int i = 0; i < baseVertices.Length; i++) {

            float phi = Vector3.Angle(upperVerticesTemp.Prev(i) - upperVerticesTemp[i], upperVerticesTemp.Next(i) - upperVerticesTemp[i]);

            float theta = Mathf.Deg2Rad * phi;
            float h = 1 / (Mathf.Sin(theta / 2));

            float alpha = settings.cornerBevel * h / 2;

            // alpha is capped at 0.8 because 1 / sin(phi / 2) grows without bound at very sharp
            // corners and would throw the bevel points far along the edges; the down ring has no
            // such cap.
            if (alpha > 0.8f) {
                alpha = 0.8f;
            }
            
            if (isReflexAngle[i]) {
                Vector3 lowerTempInnerVector = baseVertices[i];
                lowerTempInnerVector.z = -realUpperHeight;

                lowerTempInnerVector = upperVerticesTemp[i];

                // lowerTempInnerVector was just set to upperVerticesTemp[i], so v - (v - v) is
                // that inset point itself and the base-vertex value assigned two lines earlier has
                // no effect.
                MCVertex lowerInnerVertex = new MCVertex(lowerTempInnerVector - ( upperVerticesTemp[i] - lowerTempInnerVector ));
                upperVertices.Add(lowerInnerVertex);

                // downVertices and upperVertices grow by the same count per corner in the same
                // order, so upperVertices.Count - 1 is the index of the matching down point.
                firstEdges.Add(new MCEdge(downVertices[upperVertices.Count - 1], lowerInnerVertex, CutType.None));
                secondEdges.Add(new MCEdge(lowerInnerVertex, supperVertices[i], CutType.None));
            } else {

                MCVertex lowerBevelVertexOne = new MCVertex(Vector3.MoveTowards(upperVerticesTemp[i], upperVerticesTemp.Prev(i), alpha));
                MCVertex lowerBevelVertexTwo = new MCVertex(Vector3.MoveTowards(upperVerticesTemp[i], upperVerticesTemp.Next(i), alpha));

                upperVertices.Add(lowerBevelVertexOne);
                upperVertices.Add(lowerBevelVertexTwo);

                // Count - 2 and Count - 1 are the down ring's two bevel points added for this same
                // corner.
                firstEdges.Add(new MCEdge(downVertices[upperVertices.Count - 2], lowerBevelVertexOne, CutType.None));
                firstEdges.Add(new MCEdge(downVertices[upperVertices.Count - 1], lowerBevelVertexTwo, CutType.None));

                // Both bevel points meet the corner's single supper vertex.
                secondEdges.Add(new MCEdge(lowerBevelVertexOne, supperVertices[i], CutType.None));
                secondEdges.Add(new MCEdge(lowerBevelVertexTwo, supperVertices[i], CutType.None));

            }
        }

        BuildFacesOverVertices();
    }

    /// <summary>
    /// Replaces the mesh contents with faces built from the current lists: the sub ring and the
    /// supper ring are triangulated, and every neighbouring pair of edges in subEdges, firstEdges
    /// and secondEdges becomes a quad. It then sets normals and UVs, deriving maxZ and, on the
    /// first call only, the texture offset limits.
    /// </summary>
    void BuildFacesOverVertices() {

        MeshFilter filter = GetComponent<MeshFilter>();


        // MeshFilter.mesh gives this object its own mesh instance, so clearing it does not touch a
        // shared mesh asset.
        Mesh mesh = filter.mesh;
        mesh.Clear();

        List<int> indexTemp = new List<int>();
        // Boundary index pairs walk the ring backwards and close the loop at the end; for 4 points
        // the list is 3,2, 2,1, 1,0, 0,3.
        for (int i = subVertices.Count - 1; i >= 0; i--) {
            indexTemp.Add(i);
            if (i - 1 < 0) {
                indexTemp.Add(subVertices.Count - 1);
            } else {
                indexTemp.Add(i - 1);
            }
        }

        // topSubMeshTriangles goes to submesh 2 at the end without any offset, so it relies on the
        // sub vertices staying at the front of the combined vertex array, where the Meshling below
        // places them.
        Triangulator triangulator = new Triangulator(subVertices.ConvertToVectorArray(), indexTemp, new Vector3(0, 0, 1));

        int[] topTriangles, topSubMeshTriangles, topSecondSubMeshTriangles;
        triangulator.Fill(out topTriangles, out topSubMeshTriangles, out topSecondSubMeshTriangles);

        Vector3[] topNormals = new Vector3[subVertices.Count];

        for (int i = 0; i < subVertices.Count; i++) {
            topNormals[i] = new Vector3(0, 0, -1);
        }

        // Starts the combined Meshling with the sub ring and no triangles; every later block is
        // appended after it.
        Meshling topMeshling = new Meshling(subVertices.ConvertToVectorArray(), null, topNormals, null);


        if (supperVertices != null) {

            // Drops each supper point equal to the point directly before it, while indexArray
            // remembers the original index of each kept point. Only neighbours are compared and
            // the first point is always kept, so the list must not be empty. Example: positions A,
            // A, B, C give A, B, C with indexArray 0, 2, 3.
            List<Vector3> distinctSupperArray = new List<Vector3>(supperVertices.ConvertToVectorArray());
            List<Vector3> distinctSupperArrayTemp = new List<Vector3>();
            List<int> indexArray = new List<int>();

            distinctSupperArrayTemp.Add(distinctSupperArray[0]);
            indexArray.Add(0);

            for (int i = 1; i < distinctSupperArray.Count; i++) {

                if (distinctSupperArray[i] != distinctSupperArray[i - 1]) {
                    distinctSupperArrayTemp.Add(distinctSupperArray[i]);
                    indexArray.Add(i);
                }
            }
            
            // Forward ring pairs 0,1, 1,2, ..., n-1,0, the opposite direction to the sub ring,
            // matched with the opposite facing vector passed to the triangulator.
            List<int> supperIndexTemp = new List<int>();
            for (int i = 0; i < distinctSupperArrayTemp.Count; i++) {
                supperIndexTemp.Add(i);
                if (i + 1 == distinctSupperArrayTemp.Count) {
                    supperIndexTemp.Add(0);
                } else {
                    supperIndexTemp.Add(i + 1);
                }
            }

            Triangulator triangulatorSupper = new Triangulator(distinctSupperArrayTemp.ToArray(), supperIndexTemp, new Vector3(0, 0, -1));

            int[] newSupperTriangles, newSupperSubMeshTriangles, newSupperSecondSubMeshTriangles;
            triangulatorSupper.Fill(out newSupperTriangles, out newSupperSubMeshTriangles, out newSupperSecondSubMeshTriangles);


            // Maps the triangulator's indices from the deduplicated list back to positions in
            // supperVertices, so they match the full ring appended below; with indexArray 0, 2, 3
            // a triangle 0,1,2 becomes 0,2,3.
            for (int i = 0; i < newSupperSubMeshTriangles.Length; i++) {
                newSupperSubMeshTriangles[i] = indexArray[newSupperSubMeshTriangles[i]];
            }
            
            Vector3[] topNormals2 = new Vector3[supperVertices.Count];

            for (int i = 0; i < supperVertices.Count; i++) {
                topNormals2[i] = new Vector3(0, 0, 1);
            }

            topMeshling = MCHelper.AppendMeshling(topMeshling, new Meshling(supperVertices.ConvertToVectorArray(), newSupperSubMeshTriangles, topNormals2, null));

        }

        // Each edge and its successor, wrapping to the first, bound one quad with corners
        // first.v1, second.v1, second.v2, first.v2.
        if (subEdges != null) {
            for (int i = 0; i < subEdges.Count; i++) {
                MCEdge firstEdge = subEdges[i];
                MCEdge secondEdge = subEdges[(i + 1) % subEdges.Count];

                Vector3[] verts = new Vector3[]{
                        firstEdge.v1.pos,
                        secondEdge.v1.pos,
                        secondEdge.v2.pos,
                        firstEdge.v2.pos
                    };

                int[] newQuadTriangles;
                Vector3[] newQuadNormals;
                MCHelper.MakeQuad(out newQuadTriangles, out newQuadNormals, verts);

                // A quad between a clockwise-cut edge and a counter-clockwise-cut edge is the face
                // opened by a cut; its triangles go in the Meshling's fourth slot instead of the
                // second, so cut faces end up in a different triangle list from ordinary side
                // walls.
                bool edgesAreClockwise = firstEdge.IsCutClockWise() && secondEdge.IsCutCounterClockWise();
                Meshling quadMeshling = edgesAreClockwise ? new Meshling(verts, null, newQuadNormals, newQuadTriangles) : new Meshling(verts, newQuadTriangles, newQuadNormals, null);

                topMeshling = MCHelper.AppendMeshling(topMeshling, quadMeshling);
            }
        }

        // Same quad construction for the ring between the down and upper vertices.
        if (firstEdges != null) {
            for (int i = 0; i < firstEdges.Count; i++) {
                MCEdge firstEdge = firstEdges[i];
                MCEdge secondEdge = firstEdges[(i + 1) % firstEdges.Count];

                Vector3[] verts = new Vector3[]{
                    firstEdge.v1.pos,
                    secondEdge.v1.pos,
                    secondEdge.v2.pos,
                    firstEdge.v2.pos
                };
                int[] newQuadTriangles;
                Vector3[] newQuadNormals;
                MCHelper.MakeQuad(out newQuadTriangles, out newQuadNormals, verts);

                bool edgesAreClockwise = firstEdge.IsCutClockWise() && secondEdge.IsCutCounterClockWise();
                Meshling quadMeshling = edgesAreClockwise ? new Meshling(verts, null, newQuadNormals, newQuadTriangles) : new Meshling(verts, newQuadTriangles, newQuadNormals, null);

                topMeshling = MCHelper.AppendMeshling(topMeshling, quadMeshling);
            }
        }

        // Same quad construction for the ring between the upper and supper vertices.
        if (secondEdges != null) {
            for (int i = 0; i < secondEdges.Count; i++) {
                MCEdge firstEdge = secondEdges[i];
                MCEdge secondEdge = secondEdges[(i + 1) % secondEdges.Count];

                Vector3[] verts = new Vector3[]{
                    firstEdge.v1.pos,
                    secondEdge.v1.pos,
                    secondEdge.v2.pos,
                    firstEdge.v2.pos
                };

                int[] newQuadTriangles;
                Vector3[] newQuadNormals;
                MCHelper.MakeQuad(out newQuadTriangles, out newQuadNormals, verts);

                bool edgesAreClockwise = firstEdge.IsCutClockWise() && secondEdge.IsCutCounterClockWise();
                Meshling quadMeshling = edgesAreClockwise ? new Meshling(verts, null, newQuadNormals, newQuadTriangles) : new Meshling(verts, newQuadTriangles, newQuadNormals, null);

                topMeshling = MCHelper.AppendMeshling(topMeshling, quadMeshling);
            }
        }

        // normals are reversed
        for (int i = 0; i < topMeshling.normals.Length; i++) {
            topMeshling.normals[i] *= -1;
        }

        // Vertices and normals are assigned before SetTriangles, because Unity checks triangle
        // indices against the mesh's current vertex array.
        mesh.vertices = topMeshling.vertices;
        mesh.normals = topMeshling.normals;

        // Submeshes 0 and 1 take the combined Meshling's two triangle lists and submesh 2 the sub
        // ring triangulation; a null second list becomes an empty array first.
        mesh.subMeshCount = 3;
        mesh.SetTriangles(topMeshling.triangles, 0);

        if (topMeshling.subMeshTriangles == null) {
            topMeshling.subMeshTriangles = new int[0];
        }

        mesh.SetTriangles(topMeshling.subMeshTriangles, 1);
        mesh.SetTriangles(topSubMeshTriangles, 2);
        
        int vertCount = mesh.vertices.Length;

        Vector2[] uvMap = new Vector2[vertCount];

        // Until an extra texture offset is set, maxZ follows the current mesh height from minZ;
        // RecalculateBounds is needed because the vertices were just replaced.
        if (!textureOffsetSet) {
            mesh.RecalculateBounds();
            maxZ = minZ + mesh.bounds.size.z;
        }

        Vector3[] vertArray = mesh.vertices;
        for (int i = 0; i < vertCount; i++) {

            // Each UV starts from the vertex's x and y, is pushed against its flattened normal by
            // 2 * (maxZ - |z|), scaled by textureScale and centred with 0.5 plus the extra offset.
            // Faces whose normals point along z flatten to a zero vector, which normalizes to
            // zero, so they get no push. Example: a side vertex at z = -0.05 with maxZ 0.15 moves
            // 0.2 units before the 0.1 scale.
            Vector2 uv = (Vector2)vertArray[i];
            
            float distanceToEnd = maxZ - Mathf.Abs(topMeshling.vertices[i].z);
            
            Vector3 shift = topMeshling.normals[i];
            shift.z = 0;
            shift = shift.normalized * distanceToEnd * -2;

            uv.x += shift.x;
            uv.y += shift.y;

            uv *= textureScale;

            uv.x += 0.5f + extraTextureOffset.x;
            uv.y += 0.5f + extraTextureOffset.y;

            uvMap[i] = uv;
        }

        // Runs only for the first mesh this creator builds. The start bounds of 10 and -10 assume
        // UVs lie inside that range. Example: x UVs spanning 0.3 to 0.7 give minTextureOffset.x =
        // -0.25 and maxTextureOffset.x = 0.25, and any extra x offset between them keeps all x UVs
        // within [0.05, 0.95].
        if (!textureOffsetLimitsSet) {

            float minTransX = 10, minTransY = 10, maxTransX = -10, maxTransY = -10;

            for (int i = 0; i < vertCount; i++) {

                Vector2 uv = uvMap[i];

                if (uv.x > maxTransX)
                    maxTransX = uv.x;
                if (uv.x < minTransX)
                    minTransX = uv.x;
                if (uv.y > maxTransY)
                    maxTransY = uv.y;
                if (uv.y < minTransY)
                    minTransY = uv.y;
            }
            
            minTextureOffset = new Vector2(-minTransX + 0.05f, -minTransY + 0.05f);
            maxTextureOffset = new Vector2(0.95f - maxTransX, 0.95f - maxTransY);

            textureOffsetLimitsSet = true;
        }


        mesh.uv = uvMap;
    }

    /// <summary>
    /// Wraps the last index to 0; length must be positive.
    /// </summary>
    int NextIndex(int index, int length) {
        return (index + 1) % length;
    }

    /// <summary>
    /// Wraps index 0 to length - 1; index is expected in [0, length).
    /// </summary>
    int PrevIndex(int index, int length) {
        int temp = index - 1;
        if (temp < 0) {
            temp = temp + length;
        }
        return temp;
    }


    /// <summary>
    /// This function says on which side of a line segmnet a point resides
    /// </summary>
    /// <param name="linePoint1">Line point1.</param>
    /// <param name="linePoint2">Line point2.</param>
    /// <param name="point">Point.</param>
    /// <returns>0 if point is on line segment, 1 if point before segment, 2 if point after segmen</returns>
    public static int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point) {
        // Meant for points already on the line: the dot product tells whether the point is ahead
        // of linePoint1, and the length comparison whether it passes linePoint2. A point exactly
        // at linePoint1 gives dot 0 and counts as before. Example: for segment (0,0)-(4,0), point
        // (2,0) gives 0, (5,0) gives 2 and (-1,0) gives 1.
        Vector3 lineVec = linePoint2 - linePoint1;
        Vector3 pointVec = point - linePoint1;

        float dot = Vector3.Dot(pointVec, lineVec);

        if (dot > 0) {
            if (pointVec.magnitude <= lineVec.magnitude)
                return 0;
            else
                return 2;
        } else
            return 1;
    }

    /// <summary>
    /// Projects a point on a line
    /// </summary>
    /// <param name="linePoint">Line point.</param>
    /// <param name="lineVec">Line vec.</param>
    /// <param name="point">Point.</param>
    public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point) {
        // lineVec must have unit length, because the dot product is used directly as the distance
        // along the line; a longer vector would scale the result by its squared length.
        // ProjectPointOnLineSegment normalizes before calling.
        Vector3 pointVec = point - linePoint;

        float dot = Vector3.Dot(pointVec, lineVec);

        return linePoint + lineVec * dot;
    }

    /// <summary>
    /// Projects a point on line segment.
    /// </summary>
    /// <returns>Projected point on line segment</returns>
    /// <param name="linePoint1">Line point1.</param>
    /// <param name="linePoint2">Line point2.</param>
    /// <param name="point">Point.</param>
    public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point) {

        Vector3 lineVec = linePoint2 - linePoint1;

        // Clamps the projection to the segment: a point projecting before linePoint1 snaps to it,
        // one beyond linePoint2 snaps to that end.
        Vector3 projectedPoint = ProjectPointOnLine(linePoint1, lineVec.normalized, point);

        int res = PointOnWhichSideOfLineSegment(linePoint1, linePoint2, projectedPoint);

        if (res == 0)
            return projectedPoint;
        else if (res == 1)
            return linePoint1;
        else if (res == 2)
            return linePoint2;

        return Vector3.zero;
    }

    /// <summary>
    /// An edge is affected by a cut when its v1 lies in the lower layer's cut range or its v2 in
    /// the higher layer's. The ranges are list positions computed in HandleLayer, so this relies on
    /// the vertex index fields having been refreshed by MCHelper.Indexify on the same lists.
    /// </summary>
    bool IsEdgeProblem(LayerCutInfo lowerCutInfo, LayerCutInfo upperCutInfo, MCEdge edge) {
        return MCHelper.CircularContainedInRange(edge.v1.index, lowerCutInfo.cutStartIndex, lowerCutInfo.cutEndIndex)
            || MCHelper.CircularContainedInRange(edge.v2.index, upperCutInfo.cutStartIndex, upperCutInfo.cutEndIndex);
    }

    /// <summary>
    /// Rewrites one edge ring joining a lower and a higher vertex ring after they were sliced. It
    /// finds where the run of affected edges begins and ends, then either replaces that run with
    /// two bridge edges between the new intersection vertices (both layers cut) or redirects the
    /// affected edges to the new vertices of the one cut layer. It returns the updated ring;
    /// complementEdges gets the removed edges followed by the new ones in reverse, and stays null
    /// when nothing is affected or neither layer was cut.
    /// </summary>
    List<MCEdge> HandleEdges(List<MCEdge> mainEdges, LayerCutInfo lowerCutInfo,  LayerCutInfo higherCutInfo, MCVertex lowerAdd1, MCVertex lowerAdd2, MCVertex higherAdd1, MCVertex higherAdd2, List<MCVertex> lowerVertices, List<MCVertex> higherVertices, out List<MCEdge> complementEdges) {

        List<MCEdge> newMainEdges = new List<MCEdge>(mainEdges);
        List<MCEdge> newEdges = new List<MCEdge>(2);
        complementEdges = null;

        int mainEdgeStart = -1;
        int mainEdgeEnd = -1;
        bool alternate = true;

        // mainEdgeStart is the first affected edge whose predecessor is not affected; index 0 is
        // checked first against the last edge, then the rest in order.
        if (!IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[mainEdges.Count - 1]) && IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[0])) {
            mainEdgeStart = 0;
        }

        for (int i = 1; i < mainEdges.Count && mainEdgeStart == -1; i++) {
            if (!IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[i - 1]) && IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[i])) {
                mainEdgeStart = i;
            }
        }

        // mainEdgeEnd is the affected edge whose successor is not affected; the last edge is
        // checked first against edge 0.
        if (IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[mainEdges.Count - 1]) && !IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[0])) {
            mainEdgeEnd = mainEdges.Count - 1;
        }

        for (int i = 0; i < mainEdges.Count - 1 && mainEdgeEnd == -1; i++) {
            if (!IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[i + 1]) && IsEdgeProblem(lowerCutInfo, higherCutInfo, mainEdges[i])) {
                mainEdgeEnd = i;
            }
        }

        // we are all in luck: no need to do anything
        if (mainEdgeStart == -1 && mainEdgeEnd == -1) {
            // Returns the input list itself, not a copy, with complementEdges null; this also
            // happens when every edge is affected, since there is then no boundary between
            // affected and unaffected edges.
            return mainEdges;
        }

        MCEdge mainEdgeOne = mainEdges[mainEdgeStart];
        MCEdge mainEdgeTwo = mainEdges[mainEdgeEnd];

        bool goDownFoundData = lowerCutInfo.cutSuccess;
        bool goUpFoundData = higherCutInfo.cutSuccess;

        List<MCEdge> edgesToRemove = new List<MCEdge>(2);

        bool abort = false;

        if (goDownFoundData && goUpFoundData) {
            // Walks the ring once through MCHelper.CircularIndexMove, starting at mainEdgeStart,
            // so the affected run is met first.
            for(int i = 0; i < mainEdges.Count; i++) {
                int ind = MCHelper.CircularIndexMove(mainEdges, mainEdgeStart, i);
                MCEdge mainEdge = mainEdges[ind];
                bool v1InDownRange = MCHelper.CircularContainedInRange(mainEdge.v1.index, lowerCutInfo.cutStartIndex, lowerCutInfo.cutEndIndex);
                bool v2InDownRange = MCHelper.CircularContainedInRange(mainEdge.v2.index, higherCutInfo.cutStartIndex, higherCutInfo.cutEndIndex);

                if(v2InDownRange && v1InDownRange) {
                    // mainEdge completely within range

                    if (alternate) {

                        // The first fully affected edge met is replaced by the bridge edges
                        // lowerAdd1-higherAdd1 and lowerAdd2-higherAdd2, tagged clockwise and
                        // counter-clockwise so BuildFacesOverVertices treats the quad between them
                        // as a cut face; every fully affected edge is dropped later through
                        // edgesToRemove.
                        MCEdge additionalEdge = new MCEdge(
                            lowerAdd1,
                            higherAdd1,
                            MCEdge.CombineCutTypes(mainEdgeOne.cutType, CutType.Clockwise)
                            );

                        MCEdge secondAdditionalEdge = new MCEdge(
                            lowerAdd2,
                            higherAdd2,
                            MCEdge.CombineCutTypes(mainEdgeTwo.cutType, CutType.CounterClockwise)
                            );

                        newMainEdges.Insert(ind, additionalEdge);
                        newMainEdges.Insert(ind + 1, secondAdditionalEdge);

                        alternate = false;

                        newEdges.Add(additionalEdge);
                        newEdges.Add(secondAdditionalEdge);

                    }

                    edgesToRemove.Add(mainEdge);
                } else if(v2InDownRange) {
                    // at upper end

                    int indexInNew = newMainEdges.IndexOf(mainEdge);
                    // Edges with only one end in a cut range keep the other end and are redirected
                    // to the first new vertex while alternate is still true, i.e. before the
                    // bridge edges were inserted, and to the second one afterwards. Insertions
                    // shift positions, which is why the slot is found with IndexOf.
                    mainEdge = new MCEdge(mainEdge.v1, alternate ? higherAdd1 : higherAdd2, MCEdge.CombineCutTypes(mainEdge.cutType, alternate ? CutType.Clockwise : CutType.CounterClockwise));

                    newMainEdges[indexInNew] = mainEdge;
                    
                } else if (v1InDownRange) {
                    // at lower end

                    int indexInNew = newMainEdges.IndexOf(mainEdge);
                    mainEdge = new MCEdge(alternate ? lowerAdd1 : lowerAdd2, mainEdge.v2, MCEdge.CombineCutTypes(mainEdge.cutType, alternate ? CutType.Clockwise : CutType.CounterClockwise));

                    newMainEdges[indexInNew] = mainEdge;
                }
            }
        } else if(goDownFoundData || goUpFoundData){

            // Only one layer was cut, so edges are redirected on that layer's side alone, chosen
            // through isLower.
            LayerCutInfo cutInfo = goDownFoundData ? lowerCutInfo : higherCutInfo;
            MCVertex add1 = goDownFoundData ? lowerAdd1 : higherAdd1;
            MCVertex add2 = goDownFoundData ? lowerAdd2 : higherAdd2;
            bool isLower = goDownFoundData ? true : false;

            List<MCEdge> internalConnectionEdges = new List<MCEdge>(2);
            List<int> internalConnectionIndeces = new List<int>(2);

            // Collects, in walk order from mainEdgeStart, each edge whose vertex on the cut layer
            // lies in that layer's cut range.
            for(int i = 0; i < mainEdges.Count; i++) {
                int ind = MCHelper.CircularIndexMove(mainEdges, mainEdgeStart, i);
                MCEdge mainEdge = mainEdges[ind];

                if(MCHelper.CircularContainedInRange(mainEdge.GetVertex(isLower).index, cutInfo.cutStartIndex, cutInfo.cutEndIndex)) {
                    internalConnectionEdges.Add(mainEdge);
                    internalConnectionIndeces.Add(ind);
                }
            }


            // alternate is never set false in this branch, so the first edge always takes add1. A
            // single affected edge is reattached to add1, and a second edge from add2 to the same
            // opposite vertex is inserted right after it, giving the pair that frames the cut
            // face.
            if (internalConnectionEdges.Count == 1) {
                int mainEdgeIndex = newMainEdges.IndexOf(internalConnectionEdges[0]);
                internalConnectionEdges[0] = internalConnectionEdges[0].CopyWithChangedVertex(isLower, alternate ? add1 : add2);
                internalConnectionEdges[0].cutType = MCEdge.CombineCutTypes(internalConnectionEdges[0].cutType, CutType.Clockwise);
                newMainEdges[mainEdgeIndex] = internalConnectionEdges[0];
                newMainEdges.Insert(mainEdgeIndex + 1, new MCEdge(
                    alternate ? add2 : add1,
                    internalConnectionEdges[0].GetVertex(!isLower),
                    MCEdge.CombineCutTypes(internalConnectionEdges[0].cutType, CutType.CounterClockwise)
                    ));
                newEdges.Add(internalConnectionEdges[0]);
            } else if(internalConnectionEdges.Count >= 2) {

                // With two or more affected edges, the first is reattached to add1 and the last to
                // add2, and the edges between them are removed from the ring.
                int mainEdgeIndex = newMainEdges.IndexOf(internalConnectionEdges[0]);
                MCEdge newMainEdge = internalConnectionEdges[0].CopyWithChangedVertex(isLower, alternate ? add1 : add2);
                newMainEdge.cutType = MCEdge.CombineCutTypes(internalConnectionEdges[0].cutType, CutType.Clockwise);
                newMainEdges[mainEdgeIndex] = newMainEdge;

                mainEdgeIndex = newMainEdges.IndexOf(internalConnectionEdges[internalConnectionEdges.Count - 1]);
                MCEdge newMainEdgeTwo = internalConnectionEdges[internalConnectionEdges.Count - 1].CopyWithChangedVertex(isLower, alternate ? add2 : add1);
                newMainEdgeTwo.cutType = MCEdge.CombineCutTypes(internalConnectionEdges[internalConnectionEdges.Count - 1].cutType, CutType.CounterClockwise);
                newMainEdges[mainEdgeIndex] = newMainEdgeTwo;

                newEdges.Add(newMainEdge);
                newEdges.Add(newMainEdgeTwo);

                for (int i = 1; i < internalConnectionEdges.Count - 1; i++) {
                    newMainEdges.Remove(internalConnectionEdges[i]);
                }
            }
        } else {
            // this case should not be possible ...
            abort = true;
        }

        if (!abort) {
            // The complement lists the removed edges and then the new edges backwards, which is
            // the ring of edges handed to the cut-away piece.
            complementEdges = new List<MCEdge>(edgesToRemove);

            for(int i = newEdges.Count - 1; i >= 0; i--) {
                complementEdges.Add(newEdges[i]);
            }
        }

        // Fully affected edges leave the ring only now, after all insertions and replacements are
        // done.
        foreach(MCEdge edgeToRemove in edgesToRemove) {
            newMainEdges.Remove(edgeToRemove);
        }
        
        return newMainEdges;
    }

    /// <summary>
    /// Lengthens the segment by lengthToAdd in total, half at each end, with multiplier = 1 +
    /// lengthToAdd / (2 * dist). Example: a segment of length 4 with 2 added gets multiplier 1.25
    /// and ends up 6 long.
    /// </summary>
    public static void AddLengthToLineSegment(ref Vector2 point1, ref Vector2 point2, float lengthToAdd) {

        float dist = Vector2.Distance(point1, point2);

        float multiplier = 1 + lengthToAdd / dist * 0.5f;

        MultiplyLineSegment(ref point1, ref point2, multiplier);
    }

    /// <summary>
    /// Vector3 form of the same calculation.
    /// </summary>
    public static void AddLengthToLineSegment(ref Vector3 point1, ref Vector3 point2, float lengthToAdd) {

        float dist = Vector3.Distance(point1, point2);

        float multiplier = 1 + lengthToAdd / dist * 0.5f;

        MultiplyLineSegment(ref point1, ref point2, multiplier);
    }

    /// <summary>
    /// Scales the segment about its midpoint: each end moves outward by (multiplier - 1) times the
    /// length, so the new length is (2 * multiplier - 1) times the old. Example: length 10 with
    /// multiplier 1.01 moves each end 0.1 and gives 10.2. Each temp point lies beyond the opposite
    /// end, hence the crossed assignment; multiplier 1 leaves the points as they were and values
    /// below 0.5 swap the ends.
    /// </summary>
    public static void MultiplyLineSegment(ref Vector3 point1, ref Vector3 point2, float multiplier) {
        Vector3 tempPointOne = (point1 + multiplier * (point2 - point1));

        Vector3 tempPointTwo = (point2 + multiplier * (point1 - point2));

        point1 = tempPointTwo;
        point2 = tempPointOne;
    }

    /// <summary>
    /// Vector2 form of the same scaling.
    /// </summary>
    public static void MultiplyLineSegment(ref Vector2 point1, ref Vector2 point2, float multiplier) {
        Vector2 tempPointOne = (point1 + multiplier * (point2 - point1));

        Vector2 tempPointTwo = (point2 + multiplier * (point1 - point2));

        point1 = tempPointTwo;
        point2 = tempPointOne;
    }


    /// <summary>
    /// Inputs for slicing one layer: the primary cut line, a backup line tried when the primary
    /// slice fails (Cut passes the line the previous layer actually used), the layer's z, and two
    /// flags passed through to MeshCreatorHelper.Slice.
    /// </summary>
    public struct HandleLayerData {
        public Vector3 cutPointOne, cutPointTwo;
        public Vector3 backupCutPointOne, backupCutPointTwo;
        public float z;
        public bool usingFirstShape;
        public bool firstShapeIsToTheRightOfCut;

        public HandleLayerData(Vector3 _cutPointOne, Vector3 _cutPointTwo, Vector3 _backupCutPointOne, Vector3 _backupCutPointTwo, float _z, bool _usingFirstShape, bool _firstShapeIsToTheRightOfCut) {
            cutPointOne = _cutPointOne;
            cutPointTwo = _cutPointTwo;
            backupCutPointOne = _backupCutPointOne;
            backupCutPointTwo = _backupCutPointTwo;
            z = _z;
            usingFirstShape = _usingFirstShape;
            firstShapeIsToTheRightOfCut = _firstShapeIsToTheRightOfCut;
        }
    }

    /// <summary>
    /// Cuts all four layers along one line and rebuilds the mesh. Layers are sliced from z 0
    /// downwards, each layer's used line becoming the next one's backup, and deeper layers' lines
    /// are shifted sideways by cutSlope times their depth so the cut face slopes. Afterwards the
    /// three edge rings are rewritten with HandleEdges, the cut-away parts are copied into the cp_
    /// fields, and each removed vertex range is replaced by its two intersection points.
    /// </summary>
    public void Cut(Vector3[] remainingBaseVertices, ShapePoint[] removedBoundaryShapePoints, Vector3 cutPointOne, Vector3 cutPointTwo, bool usingFirstShape, bool firstShapeIsToTheRightOfCut) {

        // Stretches the cut line by 1% of its length at each end before any layer uses it.
        MultiplyLineSegment( ref cutPointOne, ref cutPointTwo, 1.01f );
        
        // Refreshes the vertex index fields that IsEdgeProblem later compares with the cut ranges.
        MCHelper.Indexify(subVertices);
        MCHelper.Indexify(downVertices);
        MCHelper.Indexify(upperVertices);
        MCHelper.Indexify(supperVertices);

        Vector3 tempCutPointOne = cutPointOne;
        Vector3 tempCutPointTwo = cutPointTwo;

        HandleLayerData handleLayerData = new HandleLayerData(
            cutPointOne,
            cutPointTwo,
            tempCutPointOne,
            tempCutPointTwo,
            0,
            usingFirstShape, 
            firstShapeIsToTheRightOfCut
            );
        // The sub layer uses its own line as backup and runs without the override, so its range
        // comes from the points the slice removed.
        LayerCutInfo subLayerInfo = HandleLayer( handleLayerData, removedBoundaryShapePoints, subVertices, false, "subLayer", ShapeLayer.SubLayer);
        tempCutPointOne = subLayerInfo.actualCutPointUsed1;
        tempCutPointTwo = subLayerInfo.actualCutPointUsed2;

        // perpendicular is the cut direction turned 90 degrees in the xy plane; its sign flips
        // when firstShapeIsToTheRightOfCut equals usingFirstShape, and every layer shift below
        // uses the result.
        Vector3 perpendicular = Vector3.Cross(new Vector3(0, 0, 1), cutPointTwo - cutPointOne).normalized;
        bool firstShapesAndCutMatch = (firstShapeIsToTheRightOfCut == usingFirstShape);
        Vector3 nicePerpendicular;
        if (firstShapesAndCutMatch)
            nicePerpendicular = -1 * perpendicular;
        else
            nicePerpendicular = perpendicular;


        Vector3 realLowerCutPointOne = cutPointOne;
        Vector3 realLowerCutPointTwo = cutPointTwo;
        // At baseHeight 0, as Init sets it, the base layer uses the unshifted line; otherwise the
        // line is shifted and stretched by another 2% at each end.
        if (settings.baseHeight > 0) {
            Vector3 lowerShift = nicePerpendicular * cutSlope * settings.baseHeight;
            realLowerCutPointOne = cutPointOne + lowerShift;
            realLowerCutPointTwo = cutPointTwo + lowerShift;

            MultiplyLineSegment(ref realLowerCutPointOne, ref realLowerCutPointTwo, 1.02f);
        }
        HandleLayerData downlayerHandleLayerData = new HandleLayerData(
            realLowerCutPointOne,
            realLowerCutPointTwo,
            tempCutPointOne,
            tempCutPointTwo,
            -settings.baseHeight,
            usingFirstShape, 
            firstShapeIsToTheRightOfCut
            );
        LayerCutInfo lowerLayerInfo = HandleLayer( downlayerHandleLayerData, removedBoundaryShapePoints, downVertices, true, "downLayer", ShapeLayer.BaseLayer);

        // Without a base cut the vertex and edge lists are left as they were and any earlier
        // removed-piece data is cleared.
        if (!lowerLayerInfo.cutSuccess) {
            CleanUpRemovePieceData();
            return;
        }

        tempCutPointOne = lowerLayerInfo.actualCutPointUsed1;
        tempCutPointTwo = lowerLayerInfo.actualCutPointUsed2;

        // A first supper pass with initialTest true (no backup retry, no error log) only decides
        // concernValues: if the sloped supper line fails or tangles the main shape, the upper and
        // final supper passes use the unsloped line. With default settings the slopes are 0.75 *
        // 0.05 = 0.0375 for upper and 0.75 * 0.15 = 0.1125 for supper.
        bool concernValues = true;

        // Supper Layer

        Vector3 supperLowerShift = nicePerpendicular * cutSlope * supperHeight;
        Vector3 realSupperLowerCutPointOne = cutPointOne + supperLowerShift;
        Vector3 realSupperLowerCutPointTwo = cutPointTwo + supperLowerShift;

        MultiplyLineSegment(ref realSupperLowerCutPointOne, ref realSupperLowerCutPointTwo, 1.01f);

        HandleLayerData supperLayerHandleLayerData = new HandleLayerData(
            realSupperLowerCutPointOne,
            realSupperLowerCutPointTwo,
            tempCutPointOne,
            tempCutPointTwo,
            -supperHeight,
            usingFirstShape, 
            firstShapeIsToTheRightOfCut
            );

        // Only this result's success and tangling flags are read; the new supper vertices come
        // from the second supper pass below.
        LayerCutInfo supperLayerInfo = HandleLayer( supperLayerHandleLayerData, removedBoundaryShapePoints, supperVertices, true, "supperLayer", ShapeLayer.SupperLayer, true);

        if (!supperLayerInfo.cutSuccess || supperLayerInfo.mainShapeTangled) {
            concernValues = false;
        }

        // Upper Layer

        Vector3 upperLowerShift = nicePerpendicular * cutSlope * realUpperHeight;
        Vector3 realUpperLowerCutPointOne = cutPointOne + upperLowerShift;
        Vector3 realUpperLowerCutPointTwo = cutPointTwo + upperLowerShift;

        MultiplyLineSegment(ref realUpperLowerCutPointOne, ref realUpperLowerCutPointTwo, 1.01f);
        
        if (!concernValues) {
            realUpperLowerCutPointOne = cutPointOne;
            realUpperLowerCutPointTwo = cutPointTwo;
        }

        HandleLayerData upperLayerHandleLayerData = new HandleLayerData(
            realUpperLowerCutPointOne,
            realUpperLowerCutPointTwo,
            tempCutPointOne,
            tempCutPointTwo,
            -(realUpperHeight),
            usingFirstShape,
            firstShapeIsToTheRightOfCut
            );


        // The upper layer's used line becomes the backup for the final supper pass.
        LayerCutInfo upperLayerInfo = HandleLayer( upperLayerHandleLayerData, removedBoundaryShapePoints, upperVertices, true, "upperLayer", ShapeLayer.UpperLayer );
        tempCutPointOne = upperLayerInfo.actualCutPointUsed1;
        tempCutPointTwo = upperLayerInfo.actualCutPointUsed2;

        // Recomputes the same sloped supper line; this pass runs with backup retry, and its
        // intersections become the new supper vertices.
        supperLowerShift = nicePerpendicular * cutSlope * supperHeight;
        Vector3 realSupperLowerCutPointOne2 = cutPointOne + supperLowerShift;
        Vector3 realSupperLowerCutPointTwo2 = cutPointTwo + supperLowerShift;

        MultiplyLineSegment(ref realSupperLowerCutPointOne2, ref realSupperLowerCutPointTwo2, 1.01f);

        if (!concernValues) {
            realSupperLowerCutPointOne2 = cutPointOne;
            realSupperLowerCutPointTwo2 = cutPointTwo;
        }

        HandleLayerData supperTwoLayerHandleLayerData = new HandleLayerData(
            realSupperLowerCutPointOne2,
            realSupperLowerCutPointTwo2,
            tempCutPointOne,
            tempCutPointTwo,
            -supperHeight,
            usingFirstShape, 
            firstShapeIsToTheRightOfCut
            );

        LayerCutInfo supperTwoLayerInfo = HandleLayer( supperTwoLayerHandleLayerData, removedBoundaryShapePoints, supperVertices, true, "supperLayer", ShapeLayer.SupperLayer );

        MCHelper.Indexify(subVertices);
        MCHelper.Indexify(downVertices);
        MCHelper.Indexify(upperVertices);
        MCHelper.Indexify(supperVertices);

        // New vertices at each layer's z from the two slice intersections; only x and y of the
        // intersections are kept.
        MCVertex newSubVertexOne = new MCVertex( new Vector3(subLayerInfo.intersection1.x, subLayerInfo.intersection1.y, 0 ) );
        MCVertex newSubVertexTwo = new MCVertex( new Vector3(subLayerInfo.intersection2.x, subLayerInfo.intersection2.y, 0 ) );

        MCVertex newDownVertexOne = new MCVertex( new Vector3(lowerLayerInfo.intersection1.x, lowerLayerInfo.intersection1.y, -(settings.baseHeight)) );
        MCVertex newDownVertexTwo = new MCVertex( new Vector3(lowerLayerInfo.intersection2.x, lowerLayerInfo.intersection2.y, -(settings.baseHeight)) );

        MCVertex newUpVertexOne = new MCVertex( new Vector3(upperLayerInfo.intersection1.x, upperLayerInfo.intersection1.y, -(realUpperHeight)) );
        MCVertex newUpVertexTwo = new MCVertex( new Vector3(upperLayerInfo.intersection2.x, upperLayerInfo.intersection2.y, -(realUpperHeight)) );

        MCVertex newSupperVertexOne = new MCVertex( new Vector3(supperTwoLayerInfo.intersection1.x, supperTwoLayerInfo.intersection1.y, -(supperHeight)) );
        MCVertex newSupperVertexTwo = new MCVertex( new Vector3(supperTwoLayerInfo.intersection2.x, supperTwoLayerInfo.intersection2.y, -(supperHeight)) );

        // Each edge ring is rewritten against the two layers it joins, and its complement ring
        // goes into the matching cp_ field.
        subEdges = HandleEdges(subEdges, subLayerInfo, lowerLayerInfo, 
            newSubVertexOne, newSubVertexTwo, 
            newDownVertexOne, newDownVertexTwo, 
            subVertices, downVertices, out cp_subEdges);
        
        firstEdges = HandleEdges(firstEdges, lowerLayerInfo, upperLayerInfo, 
            newDownVertexOne, newDownVertexTwo, 
            newUpVertexOne, newUpVertexTwo, 
            downVertices, upperVertices, out cp_firstEdges);
        
        secondEdges = HandleEdges(secondEdges, upperLayerInfo, supperTwoLayerInfo, 
            newUpVertexOne, newUpVertexTwo, 
            newSupperVertexOne, newSupperVertexTwo, 
            upperVertices, supperVertices, out cp_secondEdges);

        MCHelper.Indexify(subVertices);
        MCHelper.Indexify(downVertices);
        MCHelper.Indexify(upperVertices);
        MCHelper.Indexify(supperVertices);

        // Copy off removed pieces
        if (subLayerInfo.cutSuccess)
        {
            // Copies must happen before the removal below, which drops these vertices. The copied
            // range gets the intersection points appended as two, then one, so the piece's ring
            // runs back across the cut.
            cp_subVertices = MCHelper.CircularCopyRange(subVertices, subLayerInfo.cutStartIndex, subLayerInfo.cutEndIndex);
            cp_subVertices.Add(newSubVertexTwo);
            cp_subVertices.Add(newSubVertexOne);
        }
        if (lowerLayerInfo.cutSuccess)
        {
            // A failing range copy for the down layer is logged with the sub and down cut indices
            // instead of stopping the cut.
            try
            {
                cp_downVertices = MCHelper.CircularCopyRange(downVertices, lowerLayerInfo.cutStartIndex, lowerLayerInfo.cutEndIndex);
                cp_downVertices.Add(newDownVertexTwo);
                cp_downVertices.Add(newDownVertexOne);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError(subLayerInfo.cutStartIndex + ", " + subLayerInfo.cutEndIndex + "---" + lowerLayerInfo.cutStartIndex + ", " + lowerLayerInfo.cutEndIndex);
            }
        }
        if (upperLayerInfo.cutSuccess)
        {
            cp_upperVertices = MCHelper.CircularCopyRange(upperVertices, upperLayerInfo.cutStartIndex, upperLayerInfo.cutEndIndex);
            cp_upperVertices.Add(newUpVertexTwo);
            cp_upperVertices.Add(newUpVertexOne);
        }
        if (supperTwoLayerInfo.cutSuccess)
        {
            cp_supperVertices = MCHelper.CircularCopyRange(supperVertices, supperTwoLayerInfo.cutStartIndex, supperTwoLayerInfo.cutEndIndex);
            cp_supperVertices.Add(newSupperVertexTwo);
            cp_supperVertices.Add(newSupperVertexOne);
        }

        if (subLayerInfo.cutSuccess)
            MCHelper.CircularRemoveRangeAndAdd(subVertices, subLayerInfo.cutStartIndex, subLayerInfo.cutEndIndex, newSubVertexOne, newSubVertexTwo);
        // No cutSuccess check for the down layer: Cut already returned when it failed.
        MCHelper.CircularRemoveRangeAndAdd(downVertices, lowerLayerInfo.cutStartIndex, lowerLayerInfo.cutEndIndex, newDownVertexOne, newDownVertexTwo);
        if (upperLayerInfo.cutSuccess)
            MCHelper.CircularRemoveRangeAndAdd(upperVertices, upperLayerInfo.cutStartIndex, upperLayerInfo.cutEndIndex, newUpVertexOne, newUpVertexTwo);
        if (supperTwoLayerInfo.cutSuccess)
            MCHelper.CircularRemoveRangeAndAdd(supperVertices, supperTwoLayerInfo.cutStartIndex, supperTwoLayerInfo.cutEndIndex, newSupperVertexOne, newSupperVertexTwo);

        // Ring lengths changed, so the index fields are refreshed before the rebuild.
        MCHelper.Indexify(subVertices);
        MCHelper.Indexify(downVertices);
        MCHelper.Indexify(upperVertices);
        MCHelper.Indexify(supperVertices);

        BuildFacesOverVertices();
    }
    
    /// <summary>
    /// Checks whether a cut along this line would go through, using the same 1% stretched line as
    /// Cut: slices the sub ring and then the supper ring at z 0, without backup retry or error
    /// logging, and only reads the returned cut infos. A cut is allowed when the sub slice is
    /// valid, succeeds and finds both range ends, and the supper slice does not tangle the main
    /// shape.
    /// </summary>
    public bool DoesAllowCut(Vector3 cutPointOne, Vector3 cutPointTwo, bool usingFirstShape, bool firstShapeIsToTheRightOfCut) {

        MCHelper.Indexify(subVertices);
        MCHelper.Indexify(downVertices);
        MCHelper.Indexify(upperVertices);
        MCHelper.Indexify(supperVertices);

        //	CUT DOWN (BASE MESH) -------------------

        MultiplyLineSegment(ref cutPointOne, ref cutPointTwo, 1.01f);

        HandleLayerData subLayerHandleData = new HandleLayerData(
            cutPointOne,
            cutPointTwo,
            cutPointOne,
            cutPointTwo,
            0,
            usingFirstShape, 
            firstShapeIsToTheRightOfCut
            );

        LayerCutInfo subLayerInfo = HandleLayer( subLayerHandleData, null, subVertices, false, "subLayer", ShapeLayer.SubLayer, true);

        bool valid = (subLayerInfo.valid && subLayerInfo.cutSuccess && subLayerInfo.cutStartIndex != -1 && subLayerInfo.cutEndIndex != -1);

        if (valid) {
            // supper checking!
            HandleLayerData supperLayerHandleData = new HandleLayerData(
                cutPointOne,
                cutPointTwo,
                cutPointOne,
                cutPointTwo,
                0,
                usingFirstShape, 
                firstShapeIsToTheRightOfCut
                );
            LayerCutInfo supperLayerInfo = HandleLayer(supperLayerHandleData, null, supperVertices, false, "supperLayer", ShapeLayer.SupperLayer, true);
            if (supperLayerInfo.mainShapeTangled) {
                valid = false;
            }
        }

        return valid;
    }
    
    /// <summary>
    /// Slices one layer's ring with MeshCreatorHelper.Slice and turns the result into a
    /// LayerCutInfo. If the primary line fails and this is not an initial test, the backup line is
    /// tried and recorded as the line used. A failed slice without the override returns early with
    /// valid and cutSuccess false; otherwise the cut range is found by matching ring points against
    /// the slice's removed points.
    /// </summary>
    LayerCutInfo HandleLayer( HandleLayerData handleLayerData, ShapePoint[] removedBoundaryShapePoints, List<MCVertex> inVertices, bool useOverrideCutResult, string layerName, ShapeLayer shapeLayer, bool initialTest = false ) {

        Vector3 cutPointOne = handleLayerData.cutPointOne;
        Vector3 cutPointTwo = handleLayerData.cutPointTwo;
        Vector3 backupCutPointOne = handleLayerData.backupCutPointOne;
        Vector3 backupCutPointTwo = handleLayerData.backupCutPointTwo;

        float z = handleLayerData.z;

        bool usingFirstShape = handleLayerData.usingFirstShape;
        bool firstShapeIsToTheRightOfCut = handleLayerData.firstShapeIsToTheRightOfCut;

        
        ShapePoint[] inVerticesArray = MCHelper.ShapePointsFromMCVertexList(inVertices, false);

        ShapePoint[] remainingArrayShapePoints;
        ShapePoint[] removedArrayShapePoints;

        IntersectionPoint intersection1, intersection2;

        LayerCutInfo layerCutInfo = new LayerCutInfo();


		// Deeper layers pass a larger extra value to Slice, 5 times the depth: 0.75 at z = -0.15,
		// and 0 for the sub layer at z 0.
		float extra = 0;
		if( z < 0f ) { // this is a lower layer which needs to fit to the higher layers
			float boxLengthMultiplier = 1f;
			extra = 5f * (-z) * boxLengthMultiplier;
		}


		MeshCreatorHelper.SliceResult sliceResult = MeshCreatorHelper.Slice(cutPointOne, cutPointTwo, usingFirstShape, firstShapeIsToTheRightOfCut, inVerticesArray, removedBoundaryShapePoints, out remainingArrayShapePoints, out removedArrayShapePoints, out intersection1, out intersection2, shapeLayer, this, extra );
        layerCutInfo.mainShapeTangled = sliceResult.mainShapeTangled;
        
        // With initialTest true there is no retry, and the primary line is reported as used even
        // when its slice failed.
        if (!initialTest && !sliceResult.success) {

            sliceResult = MeshCreatorHelper.Slice(backupCutPointOne, backupCutPointTwo, usingFirstShape, firstShapeIsToTheRightOfCut, inVerticesArray, removedBoundaryShapePoints, out remainingArrayShapePoints, out removedArrayShapePoints, out intersection1, out intersection2, shapeLayer, this, extra );
            layerCutInfo.mainShapeTangled = sliceResult.mainShapeTangled;
            layerCutInfo.actualCutPointUsed1 = backupCutPointOne;
            layerCutInfo.actualCutPointUsed2 = backupCutPointTwo;
        } else {
            layerCutInfo.actualCutPointUsed1 = cutPointOne;
            layerCutInfo.actualCutPointUsed2 = cutPointTwo;
        }
        
        
        // Layers using the override go on past a failed slice and report cutSuccess false together
        // with the computed indices.
        if (!sliceResult.success && !useOverrideCutResult)
        {
            if (!initialTest)
                Debug.LogError(layerName + ": MeshCreatorHelper - No success, no override");
            layerCutInfo.valid = false;
            layerCutInfo.cutSuccess = false;
            layerCutInfo.mainShapeTangled = sliceResult.mainShapeTangled;
            return layerCutInfo;
        }

        int removeStart = -1, removeEnd = -1;
        int actCutPointOne = -1, actCutPointTwo = -1;

        // The override branch takes removeStart and removeEnd from overrideCutResult and fills
        // actCutPointOne and actCutPointTwo from the point matching; the other branch fills only
        // removeStart and removeEnd from the matching.
        if (useOverrideCutResult) {
            removeStart = overrideCutResult.removeStartIndex;
            removeEnd = overrideCutResult.removeEndIndex;

            bool[] overrideBoolArray = new bool[inVerticesArray.Length];

            if(removedArrayShapePoints != null) {
                int removedPoints = 0;

                for (int i = 0; i < inVerticesArray.Length; i++) {
                    ShapePoint p = inVerticesArray[i];
                    overrideBoolArray[i] = false;
                    foreach(ShapePoint rp in removedArrayShapePoints) {
                        // Matching uses exact float equality, so a ring point counts as removed
                        // only if Slice returned its coordinates unchanged.
                        if (p.x == rp.x && p.y == rp.y) {
                            overrideBoolArray[i] = true;
                            removedPoints++;
                        }
                    }
                }


                // Same boundary search as in the branch below, stored in actCutPointOne and
                // actCutPointTwo.
                for (int i = 0, dim = overrideBoolArray.Length; i < dim; i++) {
                    if (overrideBoolArray[i] && !overrideBoolArray[NextIndex(i, dim)])
                        actCutPointOne = NextIndex(i, dim);
                    if (overrideBoolArray[i] && !overrideBoolArray[PrevIndex(i, dim)])
                        actCutPointTwo = PrevIndex(i, dim);
                }
            }
        } else {
            bool[] overrideBoolArray = new bool[inVerticesArray.Length];

            for (int i = 0; i < inVerticesArray.Length; i++) {
                ShapePoint p = inVerticesArray[i];
                overrideBoolArray[i] = false;
                foreach (ShapePoint rp in removedArrayShapePoints) {
                    if (p.x == rp.x && p.y == rp.y) {
                        overrideBoolArray[i] = true;
                    }
                }
            }

            // Start is the first unmatched point after a run of matched points, end the last
            // unmatched point before such a run, so circularly start..end spans the unmatched
            // points. Example: 6 points with 1 and 2 matched give start 3 and end 0, covering 3,
            // 4, 5, 0. With several runs the later ones in index order overwrite earlier ones;
            // with none or all matched both stay -1.
            for (int i = 0, dim = overrideBoolArray.Length; i < dim; i++) {
                if (overrideBoolArray[i] && !overrideBoolArray[NextIndex(i, dim)])
                    removeStart = NextIndex(i, dim);
                if (overrideBoolArray[i] && !overrideBoolArray[PrevIndex(i, dim)])
                    removeEnd = PrevIndex(i, dim);
            }

        }

        // The sub layer reports the indices from the non-override search and other layers those
        // from the override search, so a non-sub layer run without the override, as in
        // DoesAllowCut's supper check, reports -1.
        if (shapeLayer == ShapeLayer.SubLayer) {
            layerCutInfo.cutStartIndex = removeStart;
            layerCutInfo.cutEndIndex = removeEnd;
        } else {
            layerCutInfo.cutStartIndex = actCutPointOne;
            layerCutInfo.cutEndIndex = actCutPointTwo;
        }
        
        layerCutInfo.cutSuccess = sliceResult.success;
        layerCutInfo.mainShapeTangled = sliceResult.mainShapeTangled;

        layerCutInfo.intersection1 = intersection1;
        layerCutInfo.intersection2 = intersection2;

        layerCutInfo.addChildIntersection1 = false;
        layerCutInfo.addChildIntersection2 = false;

        layerCutInfo.repeatStartIndex = -1;
        layerCutInfo.repeatEndIndex = -1;

        layerCutInfo.valid = true;

        // A successful slice with a missing range end is only logged; DoesAllowCut checks for -1
        // itself.
        if (layerCutInfo.cutSuccess) {
            if (layerCutInfo.cutStartIndex == -1 || layerCutInfo.cutEndIndex == -1 ) {
                if(!initialTest)
                    Debug.LogWarning( "cutSuccess but -1 index, mainShapeTangled: " + layerCutInfo.mainShapeTangled );
            }
        }

        return layerCutInfo;
    }

    /// <summary>
    /// Forgets the removed piece so Create(MeshCreator) cannot adopt it twice; Cut calls it when
    /// the base layer fails, and Create calls it on the source after taking the piece.
    /// </summary>
    public void CleanUpRemovePieceData() {
        cp_subVertices = null;
        cp_downVertices = null;
        cp_upperVertices = null;
        cp_supperVertices = null;

        cp_subEdges = null;
        cp_firstEdges = null;
        cp_secondEdges = null;
    }
    
    /// <summary>
    /// Turns this creator into the piece cut from mainMeshCreator by taking its cp_ list objects
    /// themselves, not copies, then clears them on the source and builds the mesh. When the source
    /// has no removed sub ring, subVertices is left null and null is returned; otherwise the
    /// piece's sub ring positions are returned.
    /// </summary>
    public Vector3[] Create( MeshCreator mainMeshCreator ) {
        
        subVertices = mainMeshCreator.cp_subVertices;
        if (subVertices == null) {
            return null;
        }

        subEdges = mainMeshCreator.cp_subEdges;
        downVertices = mainMeshCreator.cp_downVertices;
        upperVertices = mainMeshCreator.cp_upperVertices;
        supperVertices = mainMeshCreator.cp_supperVertices;

        firstEdges = mainMeshCreator.cp_firstEdges;
        secondEdges = mainMeshCreator.cp_secondEdges;

        mainMeshCreator.CleanUpRemovePieceData();

        BuildFacesOverVertices();

        return subVertices.ConvertToVectorArray();
    }

    /// <summary>
    /// Builds a fresh shape with Init and returns the resulting sub ring positions, bevel points
    /// included.
    /// </summary>
    public Vector3[] Create( Vector3[] someInputVertices ) {

        Init( someInputVertices );

        return subVertices.ConvertToVectorArray();
    }
    
    /// <summary>
    /// Copies the down, upper and supper rings and the first and second edge rings into new lists;
    /// subVertices and subEdges are not touched, and a null source changes nothing.
    /// </summary>
    public void CloneFrom(MeshCreator mainMeshCreator) {

        if( mainMeshCreator != null ) {

            downVertices = new List<MCVertex>(mainMeshCreator.downVertices);

            upperVertices = new List<MCVertex>(mainMeshCreator.upperVertices);

            supperVertices = new List<MCVertex>(mainMeshCreator.supperVertices);

            firstEdges = new List<MCEdge>(mainMeshCreator.firstEdges);

            secondEdges = new List<MCEdge>(mainMeshCreator.secondEdges);
        }

    }

    /// <summary>
    /// Removal range that HandleLayer reads through overrideCutResult.
    /// </summary>
    private struct CutResult {
        public int removeStartIndex;
        public int removeEndIndex;
    }

    /// <summary>
    /// Forwards to the six-argument Cut; areVerticesCut and mainMeshCreator are not passed on.
    /// </summary>
    public void Cut( Vector3[] someInputVertices, ShapePoint[] removedShapePoints, int[] areVerticesCut, Vector3 point1, Vector3 point2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut, MeshCreator mainMeshCreator = null) {

        Cut(someInputVertices, removedShapePoints, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);
    }
    
    /// <summary>
    /// Applies an extra UV offset once: it is added to the current mesh UVs now and, through
    /// extraTextureOffset, to every later rebuild, while maxZ stops being recomputed. Later calls
    /// do nothing.
    /// </summary>
    public void InitMainShapeExtraTextureOffset(Vector2 anExtraTextureOffset) {
        
        if(!textureOffsetSet) {

            textureOffsetSet = true;

            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter.mesh;
            Vector2[] uvMap = mesh.uv;

            extraTextureOffset = anExtraTextureOffset;

            for (int i = 0, dim = mesh.uv.Length; i < dim; i++) {

                uvMap[i].x += extraTextureOffset.x;
                uvMap[i].y += extraTextureOffset.y;
            }

            mesh.uv = uvMap;
        }
    }

	/// <summary>
	/// Finds the point at the corner current that is one inset away from one edge line and the
	/// other inset away from the other, an inset corner with a different inset per side. The
	/// arguments are swapped at the start, so inside the method prev and next mean the opposite
	/// arguments, and usePrev is flipped for that swap and flipped again for angles over 90
	/// degrees.
	/// </summary>
	private Vector3 UpperPointCutEdge(Vector3 next, float tmpNextInset, Vector3 current, Vector3 prev, float tmpPrevInset, bool usePrev, bool debug = false)
	{
		double nextInset = tmpNextInset;
		double prevInset = tmpPrevInset;
		usePrev = !usePrev;
		Vector3 tmpNext = next;
		double tmp = nextInset;
		next = prev;
		nextInset = prevInset;
		prev = tmpNext;
		prevInset = tmp;

		// Corner angle in degrees, in [0, 180].
		double theta = Vector3.Angle(prev - current, next - current);
		float diffDebugPerp = 1f;

		if (theta > 90)
		{
			usePrev = !usePrev;
		}

		Vector3 prevDir = next - current;
		Vector3 nextDir = prev - current;
		prevDir.Normalize();
		nextDir.Normalize();

		// With one inset zero, the point lies on one edge line at distance inset / sin(theta) from
		// the corner, which puts it the non-zero inset away from the other edge line; the theta >
		// 90 branch gets the same value as inset / cos(theta - 90). Example: theta 30 and inset
		// 0.1 give 0.2 along that edge.
		if (prevInset == 0 && nextInset != 0)
		{
			if (theta > 90)
			{
				theta = theta - 90;
				float sinPrevInset = (float)(nextInset / System.Math.Cos(Mathf.Deg2Rad * theta));
				return current + (nextDir * sinPrevInset);
			}
			else if (theta == 90)
			{
				float sinPrevInset1 = (float)nextInset;
				return current + (nextDir * sinPrevInset1);
			}
			float sinPrevInset2 = (float)(nextInset / System.Math.Sin(Mathf.Deg2Rad * theta));
			return current + (nextDir * sinPrevInset2);
		}
		else if (nextInset == 0 && prevInset != 0)
		{
			if (theta > 90)
			{
				theta = theta - 90;
				float sinNextInset = (float)(prevInset / System.Math.Cos(Mathf.Deg2Rad * theta));
				return current + (prevDir * sinNextInset);
			}
			else if (theta == 90)
			{
				float sinNextInset1 = (float)prevInset;
				return current + (prevDir * sinNextInset1);
			}
			float sinNextInset2 = (float)(prevInset / System.Math.Sin(Mathf.Deg2Rad * theta));
			return current + (prevDir * sinNextInset2);
		}
		else if (nextInset == 0 && prevInset == 0)
		{
			return current;
		}

		// alpha is the supplement of theta, and c is the squared distance from the corner to the
		// point lying prevInset from one edge line and nextInset from the other; other1 and other2
		// are that point's distances along each edge to the foot of its perpendicular. Example:
		// theta 90 with both insets 0.1 gives c = 0.02 and other1 = other2 = 0.1.
		double alpha = (180f - theta) * Mathf.Deg2Rad;

		double c = ((System.Math.Pow(prevInset, 2) + System.Math.Pow(nextInset, 2)) - 2 * prevInset * nextInset * System.Math.Cos(alpha)) / (System.Math.Pow(System.Math.Sin(alpha), 2));

		double other1 = System.Math.Sqrt(c - System.Math.Pow(nextInset, 2));
		double other2 = System.Math.Sqrt(c - System.Math.Pow(prevInset, 2));

		Vector3 cent = new Vector3(0, 0, 1);

		// Each candidate walks along one edge by its foot distance and then off it by the matching
		// inset along that edge's normal in the xy plane; usePrev picks which construction is
		// returned.
		Vector3 prevOrth = Vector3.Cross(cent, prevDir);
		Vector3 nextOrth = Vector3.Cross(-cent, nextDir);
		prevOrth.Normalize();
		nextOrth.Normalize();

		Vector3 xPrev = ((current + nextDir * (float)other2) + nextOrth * (float)prevInset * diffDebugPerp);
		Vector3 xNext = ((current + prevDir * (float)other1) + prevOrth * (float)nextInset * diffDebugPerp);

		Vector3 intersect = (usePrev) ? xPrev : xNext;

		return intersect;
	}

	/// <summary>
	/// Returns the point on the corner's bisector that is inset away from both edge lines, at
	/// distance inset / sin(half the corner angle) from current. Example: a 90 degree corner with
	/// inset 0.09 gives 0.09 / 0.707 = 0.127 along the bisector.
	/// </summary>
	private Vector3 UpperPoint(Vector3 next, Vector3 current, Vector3 prev, float inset)
	{
		float infrontTriangle = Vector3.Angle(prev - current, next - current);
		// Half the corner angle in radians, with pi written as a literal.
		float phi = 3.1415926535897931f * (infrontTriangle / 2 / 180);
		float insetSpecial = inset;
		float x = insetSpecial / Mathf.Sin(phi);

		// RotateTowards with maxMagnitudeDelta 0 turns prev - current by half the corner angle
		// toward next - current, which is the bisector direction. The cross product sign flips it
		// when the turn goes the other way, so convex and reflex corners are offset to the same
		// side of the outline, and the point is current minus the scaled direction.
		Vector3 d = Vector3.RotateTowards(prev - current, next - current, phi, 0f);

		if (Vector3.Cross(prev - current, next - current).z < 0) {
			d *= -1;
		}

		d = d / d.magnitude;

		d *= x;

		Vector3 upperInnerBevelPoint = current - d;
		
		return upperInnerBevelPoint;
	}
}
