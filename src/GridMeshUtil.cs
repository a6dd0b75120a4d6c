/*
 * Builds a flat grid-line mesh in a unit square centred on the origin. The cell counts are the
 * source transform's localScale x and z, rounded. Refresh places a small quad at each grid
 * intersection, then bridges neighbouring intersection quads along rows and columns to draw the
 * lines. Edge intersections and border lines can be left out. Each intersection owns four
 * consecutive vertices, located by GetLinkQuadFirstId, and AddQuad appends two triangles. Reset
 * fills in the references from the parent transform and this object's MeshFilter.
 */
using UnityEngine;

public class GridMeshUtil : MonoBehaviour
{
    [SerializeField]
    private Transform m_sizeSource;
    [SerializeField]
    private MeshFilter m_meshFilter;

    [SerializeField]
    private float m_thickness = 1f / 32f;
    [SerializeField]
    private bool m_skipEdgesQuads = true;
    [SerializeField]
    private bool m_flipUV = true;

    private void Reset()
    {
        m_sizeSource = transform.parent;
        m_meshFilter = GetComponent<MeshFilter>();
    }

    public void Refresh()
    {
        Mesh mesh = m_meshFilter.mesh;
        // Clears the old vertex and index data before the new arrays are assigned.
        mesh.Clear();

        Vector3 size = m_sizeSource.localScale;
        int intSizeX = Mathf.RoundToInt(size.x);
        int intSizeZ = Mathf.RoundToInt(size.z);

        // Four vertices per intersection. A 3x2 grid has 4*3 = 12 intersections, so 48 vertices.
        Vector3[] vertices = new Vector3[(intSizeX + 1) * (intSizeZ + 1) * 4];
        Vector2[] uvMap = new Vector2[vertices.Length];
        // Counts intersection quads plus row and column bridges, times 6 indices. For a 3x2 grid
        // with edges skipped: 2*1 + 3*1 + 2*2 = 9 quads, or 54 indices.
        int[] triangles = new int[((m_skipEdgesQuads ? (intSizeX - 1) * (intSizeZ - 1) : (intSizeX + 1) * (intSizeZ + 1))
            + (m_skipEdgesQuads ? intSizeX * (intSizeZ - 1) : intSizeX * (intSizeZ + 1))
            + (m_skipEdgesQuads ? intSizeZ * (intSizeX - 1) : intSizeZ * (intSizeX + 1))) * 2 * 3];

        // Coordinates are first normalised to 0..1 per axis, so one cell spans 1/intSizeX. The
        // final vertices subtract 0.5 to centre the grid.
        float sizeXRatio = 1f / intSizeX;
        float sizeZRatio = 1f / intSizeZ;

        int triangleId = 0;
        for (int j = 0; j <= intSizeZ; j++)
            for (int i = 0; i <= intSizeX; i++)
            {
                int vertexId = GetLinkQuadFirstId(i, j, intSizeX);

                // Each quad starts one thickness before its grid line and is clamped at the
                // borders. For example, with 4 cells and thickness 1/32, i = 1 starts at
                // 0.25*(31/32).
                float xStart = Mathf.Clamp01(sizeXRatio * (i - m_thickness));
                float zStart = Mathf.Clamp01(sizeZRatio * (j - m_thickness));

                bool extremeX = i == 0 || i == intSizeX;
                bool extremeZ = j == 0 || j == intSizeZ;

                // Border quads lose the half that would lie outside 0..1, so their width is one
                // thickness instead of two.
                float xWidth = (extremeX ? 1f : 2f) * m_thickness * sizeXRatio;
                float zWidth = (extremeZ ? 1f : 2f) * m_thickness * sizeZRatio;

                // Vertices
                vertices[vertexId] = new Vector3(xStart - .5f, 0f, zStart - .5f);
                uvMap[vertexId] = GetUV(xStart, zStart);

                vertices[vertexId + 1] = new Vector3(xStart + xWidth - .5f, 0f, zStart - .5f);
                uvMap[vertexId + 1] = GetUV(xStart + xWidth, zStart);

                vertices[vertexId + 2] = new Vector3(xStart - .5f, 0f, zStart + zWidth - .5f);
                uvMap[vertexId + 2] = GetUV(xStart, zStart + zWidth);

                vertices[vertexId + 3] = new Vector3(xStart + xWidth - .5f, 0f, zStart + zWidth - .5f);
                uvMap[vertexId + 3] = GetUV(xStart + xWidth, zStart + zWidth);

                if (!m_skipEdgesQuads || !(extremeX || extremeZ))
                    triangleId = AddQuad(vertexId, vertexId + 1, vertexId + 2, vertexId + 3, triangles, triangleId);
            }

        // Connect rows
        for (int j = m_skipEdgesQuads ? 1 : 0; j <= (m_skipEdgesQuads ? intSizeZ - 1 : intSizeZ); j++)
        {
            for (int i = 0; i < intSizeX; i++)
            {
                // Joins the right edge (vertices 1 and 3) of one intersection quad to the left
                // edge (vertices 0 and 2) of the next one along x.
                int vertex2Id = GetLinkQuadFirstId(i, j, intSizeX) + 1;
                int vertex3Id = GetLinkQuadFirstId(i + 1, j, intSizeX);
                triangleId = AddQuad(vertex2Id, vertex3Id, vertex2Id + 2, vertex3Id + 2, triangles, triangleId);
            }
        }

        // Connect columns
        for (int i = 0; i < intSizeZ; i++)
        {
            for (int j = m_skipEdgesQuads ? 1 : 0; j <= (m_skipEdgesQuads ? intSizeX - 1 : intSizeX); j++)
            {
                // Here i walks z and j walks x. This joins the top edge (vertices 2 and 3) of one
                // quad to the bottom edge (vertices 0 and 1) of the next one along z.
                int vertex1Id = GetLinkQuadFirstId(j, i, intSizeX) + 2;
                int vertex3Id = GetLinkQuadFirstId(j, i + 1, intSizeX);
                triangleId = AddQuad(vertex1Id, vertex1Id + 1, vertex3Id, vertex3Id + 1, triangles, triangleId);
            }
        }

        // Vertices are assigned before triangles, because Unity checks triangle indices against
        // the current vertex count.
        mesh.vertices = vertices;
        mesh.uv = uvMap;
        mesh.triangles = triangles;
    }

    private Vector2 GetUV(float x, float y)
    {
        if (!m_flipUV)
            return new Vector2(x, y);
        // Flipping mirrors both axes, which rotates the texture by 180 degrees.
        return new Vector2(1f - x, 1f - y);
    }

    private static int GetLinkQuadFirstId(int x, int y, int sizeX)
    {
        // Intersections are stored row by row, with sizeX + 1 per row. In a 3-wide grid, (1, 2)
        // maps to 4*(1 + 8) = 36.
        return 4 * (x + y * (sizeX + 1));
    }

    private static int AddQuad(int v1, int v2, int v3, int v4, int[] triangles, int triangleId)
    {
        // The vertex order v1, v3, v2 is clockwise when seen from +y, which Unity treats as
        // front-facing, so the grid faces up.
        triangles[triangleId++] = v1;
        triangles[triangleId++] = v3;
        triangles[triangleId++] = v2;

        triangles[triangleId++] = v3;
        triangles[triangleId++] = v4;
        triangles[triangleId++] = v2;

        return triangleId;
    }
}
