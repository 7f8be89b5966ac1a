/*
 * Builds a sagging tube mesh between the two assigned transforms and gives it to the MeshFilter.
 * UpdateCable checks the endpoints and the filter, then CreateNewMesh computes Segments+1 rings of
 * Edges vertices each along a downward parabola. It joins each pair of neighbouring rings with two
 * triangles per edge and flattens both into the Mesh arrays using the index ring*Edges+edge. Ring
 * centres go through InverseTransformPoint, so when the mesh is built it meets the endpoints
 * wherever this object sits. In play mode the mesh is built once at Start, and in the editor it is
 * rebuilt every frame while not playing.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class Cable : MonoBehaviour
{
    public Transform StartPosition;
    public Transform EndPosition;
    /// <summary>
    /// Number of vertices around each ring, so the cross-section is a regular polygon with this
    /// many sides.
    /// </summary>
    [Range(3, 12)]
    public int Edges = 4;
    /// <summary>
    /// Number of bands along the cable; there is one more ring than this, and SegmentVector divides
    /// the straight span by it.
    /// </summary>
    [Range(1, 16)]
    public int Segments = 4;
    /// <summary>
    /// Scales the parabolic droop: the midpoint drops by span length * Sag * 0.25, e.g. a 2-unit
    /// span with Sag 0.2 drops 0.1 units.
    /// </summary>
    [Range(0, 10)]
    public float Sag = 0.2f;
    [Range(0, 1)]
    public float ThicknessRadius = 0.02f;
    /// <summary>
    /// Multiplied component-wise into each UV: U is length along the cable, V runs around it.
    /// </summary>
    public Vector2 UVMultiplier = new Vector2(1, 1);

    /// <summary>
    /// Mesh from the last rebuild; it is destroyed and replaced on every rebuild.
    /// </summary>
    private Mesh CableMesh;
    /// <summary>
    /// Found or added on first use by ConfirmMeshFilter, then reused.
    /// </summary>
    private MeshFilter CableMeshFilter;

    /// <summary>
    /// One cross-section: Edges positions in this object's local space with their matching UVs,
    /// both indexed by edge number.
    /// </summary>
    private class VertexRing
    {
        public Vector3[] Verticies;
        public Vector2[] UVs;
    }

    /// <summary>
    /// The 6*Edges triangle indices joining one ring to the next, two triangles per edge.
    /// </summary>
    private class CableSegment
    {
        public int[] TriangleIndices;
    }

    private VertexRing[] VertexRings;
    private CableSegment[] CableSegments;
    private const int PointsPerEdge = 6;

    /// <summary>
    /// World position of the start transform, or the world origin when it is unassigned.
    /// </summary>
    private Vector3 StartPositionVec
    {
        get
        {
            if (StartPosition != null)
                return StartPosition.position;
            return new Vector3(0, 0, 0);
        }
    }

    private Vector3 EndPositionVec
    {
        get
        {
            if (EndPosition != null)
                return EndPosition.position;
            return new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// World-space step from one ring's straight-line position to the next, before sag is added.
    /// </summary>
    private Vector3 SegmentVector
    {
        get
        {
            return (EndPositionVec - StartPositionVec) / Segments;
        }
    }

    private void Start()
    {
        UpdateCable();
    }

    private void Update()
    {
        // ExecuteInEditMode makes Update run in the editor, so this rebuilds the mesh each editor
        // frame to follow moved endpoints or edited fields; in play mode only Start builds it, and
        // endpoints moved at runtime keep the old shape.
        if ((Application.isEditor) && !Application.isPlaying)
        {
            UpdateCable();
        }
    }

    private void UpdateCable()
    {
        // Fails when an endpoint is missing or no MeshFilter can be found or added; the previous
        // mesh is then left in place.
        if (!CheckData())
        {
            Debug.LogError("Issue checking cable data (" + gameObject.name + ")");
            return;
        }
        if (!CreateNewMesh())
        {
            Debug.LogError("Issue creating cable mesh (" + gameObject.name + ")");
            return;
        }
    }

    private bool CheckData()
    {
        if (!ConfirmPositionsSet())
        {
            Debug.LogError("Cable does not have both end points");
            return false;
        }
        if (!ConfirmMeshFilter())
        {
            Debug.LogError("Cannot assign mesh");
            return false;
        }
        return true;
    }

    private bool CreateNewMesh()
    {
        // DestroyImmediate is needed because Destroy is not allowed in edit mode; without it each
        // editor frame would leave another orphaned Mesh behind.
        if (CableMesh != null)
        {
            DestroyImmediate(CableMesh);
            CableMesh = null;
        }
        CableMesh = new Mesh();
        if (CableMesh == null)
        {
            Debug.LogError("Cannot create mesh");
            return false;
        }
        if (!CreateVertexRings())
        {
            Debug.LogError("Cannot create vertex rings");
            return false;
        }
        if (!CreateCableSegments())
        {
            Debug.LogError("Cannot create segments");
            return false;
        }

        CableMesh.name = gameObject.name + "_mesh";
        // Vertices must be assigned before triangles, because Unity rejects triangle indices
        // beyond the current vertex count; the UV array has the same length as the vertex array.
        CableMesh.vertices = CreateVertexArray();
        CableMesh.uv = CreateUVArray();
        CableMesh.triangles = CreateTriangleArray();
        CableMeshFilter.mesh = CableMesh;

        return true;
    }

    private bool CreateVertexRings()
    {
        // Segments+1 rings, so even a single segment has a ring at each end.
        VertexRings = new VertexRing[Segments + 1];
        if (VertexRings == null)
            return false;
        for (int i = 0; i < Segments + 1; ++i)
            VertexRings[i] = CreateVertexRing(i);
        return true;
    }

    /// <summary>
    /// Places ring index on the curve: the straight-line point plus a vertical offset of
    /// -h*Sag*t*(1-t), where t is the fraction of the span to the nearer endpoint. Since t*(1-t) is
    /// equal for t and 1-t, the result is a symmetric parabola. Example: Segments 4, span 2, Sag
    /// 0.2; index 2 gives t 0.5 and offset -0.1, and index 1 gives t 0.25 and offset -0.075.
    /// </summary>
    private Vector3 GetRingLocation(int index)
    {
        Vector3 v = StartPositionVec + SegmentVector * index;
        float h = Vector3.Distance(StartPositionVec, EndPositionVec);
        float temp = Mathf.Min(Vector3.Distance(v, StartPositionVec), Vector3.Distance(v, EndPositionVec)) / h;
        // Index Segments+1 is only asked for as the point past the last ring. Negating t there (to
        // -1/Segments) gives an upward offset that continues the curve's rising slope. At index
        // Segments t is 0, so the sign has no effect.
        if (index >= Segments)
            temp = -temp;
        v += new Vector3(0, -1 * h * Sag * temp * (1 - temp), 0);
        return v;
    }

    private VertexRing CreateVertexRing(int ringIndex)
    {
        // The neighbouring positions give the tangent; indices -1 and Segments+1 lie one step past
        // the ends.
        Vector3 pointCenter = GetRingLocation(ringIndex);
        Vector3 pointNext = GetRingLocation(ringIndex + 1);
        Vector3 pointBefore = GetRingLocation(ringIndex - 1);

        // directionBefore points from this ring toward the next, and directionAfter from the
        // previous ring to this one. Ring 0 orients along directionBefore only, so the point at
        // index -1 never affects it.
        Vector3 directionBefore = (pointNext - pointCenter).normalized;
        Vector3 directionAfter = (pointCenter - pointBefore).normalized;

        VertexRing ret = new VertexRing();
        ret.Verticies = new Vector3[Edges];
        for (int n = 0; n < Edges; ++n)
        {
            // Vertex n lies on a circle of radius ThicknessRadius in the XY plane, starting at +Y
            // and stepping toward -X; with 4 edges the points are (0,r), (-r,0), (0,-r), (r,0).
            Vector3 vert = new Vector3(
                -1 * Mathf.Sin(2 * Mathf.PI / Edges * n) * ThicknessRadius,
                Mathf.Cos(2 * Mathf.PI / Edges * n) * ThicknessRadius,
                0);
            Quaternion look;
            // LookRotation turns the circle's +Z normal onto the local-space tangent, with
            // Vector3.up as the up hint. End rings use their single tangent, and inner rings blend
            // the incoming and outgoing rotations halfway so the ring sits between both segment
            // directions.
            if (ringIndex == 0)
                look = Quaternion.LookRotation(transform.InverseTransformVector(directionBefore), Vector3.up);
            else if (ringIndex == Segments)
                look = Quaternion.LookRotation(transform.InverseTransformVector(directionAfter), Vector3.up);
            else
            {
                Quaternion lookBefore = Quaternion.LookRotation(transform.InverseTransformVector(directionBefore), Vector3.up);
                Quaternion lookAfter = Quaternion.LookRotation(transform.InverseTransformVector(directionAfter), Vector3.up);
                look = Quaternion.Lerp(lookBefore, lookAfter, 0.5f);
            }
            vert = look * vert;
            // Mesh vertices are local, so the world-space centre is converted to match the local
            // offset.
            ret.Verticies[n] = transform.InverseTransformPoint(pointCenter) + vert;
        }
        ret.UVs = new Vector2[Edges];
        for (int n = 0; n < Edges; ++n)
        {
            // U is the arc length from the start ring, summed over the sagged ring positions.
            float lengthAt = GetLengthAt(ringIndex);
            // V steps by 2n/Edges, and values above 1 are folded back down; with 4 edges V is 0,
            // 0.5, 1 and 1-1.5*0.5*0.5 = 0.625.
            float circumfrence = 1.0f / Edges * n * 2;
            if (circumfrence > 1.0f) //emulate triangular wave (smooth UVs going back and forth around cable circumference)
                circumfrence = 1 - (circumfrence) * (circumfrence - 1) * 0.5f;
            ret.UVs[n] = new Vector2(lengthAt, circumfrence) * UVMultiplier;
        }
        
        return ret;
    }

    private bool CreateCableSegments()
    {
        // One segment for each gap between consecutive rings.
        CableSegments = new CableSegment[Segments];
        if (CableSegments == null)
            return false;
        for (int i = 0; i < Segments; ++i)
            CableSegments[i] = CreateCableSegment(i);
        return true;
    }

    private CableSegment CreateCableSegment(int segmentIndex)
    {
        CableSegment ret = new CableSegment();
        // Six indices per edge, forming the two triangles of the quad between edge n and the next
        // edge on this ring and the next ring.
        ret.TriangleIndices = new int[Edges * 6];
        for (int n = 0; n < Edges; ++n)
        {
            // On the last edge edgeNext is -1, so edgeNext+1 wraps to vertex 0 and closes the tube
            // without a duplicate seam vertex; with Edges 4, segment 0, n 3 the triangles are
            // (7,3,4) and (3,0,4).
            int edgeNext = (n == Edges - 1) ? -1 : n;
            // Vertex index is ring*Edges+edge, the same layout that CreateVertexArray and
            // CreateUVArray write.
            ret.TriangleIndices[n * 6 + 0] = (segmentIndex + 1) * Edges + n;
            ret.TriangleIndices[n * 6 + 1] = segmentIndex * Edges + n;
            ret.TriangleIndices[n * 6 + 2] = (segmentIndex + 1) * Edges + edgeNext + 1;
            ret.TriangleIndices[n * 6 + 3] = segmentIndex * Edges + n;
            ret.TriangleIndices[n * 6 + 4] = segmentIndex * Edges + edgeNext + 1;
            ret.TriangleIndices[n * 6 + 5] = (segmentIndex + 1) * Edges + edgeNext + 1;
        }
        return ret;
    }

    private Vector3[] CreateVertexArray()
    {
        Vector3[] ret = new Vector3[(Segments + 1) * Edges];
        for (int i = 0; i < Segments + 1; ++i)
        {
            for (int n = 0; n < Edges; ++n)
            {
                ret[i * Edges + n] = VertexRings[i].Verticies[n];
            }
        }
        return ret;
    }

    private int[] CreateTriangleArray()
    {
        // Segments are appended in order, each copying its 6*Edges indices unchanged.
        int[] ret = new int[Segments * Edges * 6];
        for (int i = 0; i < Segments; ++i)
        {
            for (int n = 0; n < Edges; ++n)
            {
                ret[i * Edges * 6 + n * 6 + 0] = CableSegments[i].TriangleIndices[n * 6 + 0];
                ret[i * Edges * 6 + n * 6 + 1] = CableSegments[i].TriangleIndices[n * 6 + 1];
                ret[i * Edges * 6 + n * 6 + 2] = CableSegments[i].TriangleIndices[n * 6 + 2];
                ret[i * Edges * 6 + n * 6 + 3] = CableSegments[i].TriangleIndices[n * 6 + 3];
                ret[i * Edges * 6 + n * 6 + 4] = CableSegments[i].TriangleIndices[n * 6 + 4];
                ret[i * Edges * 6 + n * 6 + 5] = CableSegments[i].TriangleIndices[n * 6 + 5];
            }
        }
        return ret;
    }

    /// <summary>
    /// Adds up the straight distances between consecutive sagged ring positions from ring 0 to ring
    /// index, so ring 0 gets 0; every call starts again from ring 0.
    /// </summary>
    private float GetLengthAt(int index)
    {
        float ret = 0;
        for (int n = 0; n < index; ++n)
        {
            Vector3 one = GetRingLocation(n);
            Vector3 two = GetRingLocation(n + 1);
            ret += (Vector3.Distance(one, two));
        }
        return ret;
    }

    private Vector2[] CreateUVArray()
    {
        Vector2[] ret = new Vector2[(Segments + 1) * Edges];
        for (int i = 0; i < Segments + 1; ++i)
        {
            for (int n = 0; n < Edges; ++n)
            {
                ret[i * Edges + n] = VertexRings[i].UVs[n];
            }
        }
        return ret;
    }

    bool ConfirmPositionsSet()
    {
        if (StartPosition == null || EndPosition == null)
            return false;
        return true;
    }

    /// <summary>
    /// Returns the cached filter, else an existing MeshFilter, else adds one; RequireComponent only
    /// guarantees the MeshRenderer.
    /// </summary>
    bool ConfirmMeshFilter()
    {
        if (CableMeshFilter != null)
            return true;
        CableMeshFilter = GetComponent<MeshFilter>();
        if (CableMeshFilter != null)
            return true;
        CableMeshFilter = gameObject.AddComponent<MeshFilter>();
        if (CableMeshFilter != null)
            return true;
        return false;
    }
}
