using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ArcMesh : MonoBehaviour
{
    public bool planar;
    public int segments = 64;
    public float arcAngle = 90f;
    public float depth = 0.5f;
    public float radius = 1f;

    public Material material;

    private Mesh mesh;

    private Vector3[] verts;
    private int[] tris;
    private Vector3[] normals;
    private Vector2[] uv;

    // Use this for initialization
    void Start()
    {
        Construct();
    }
	
    // Update is called once per frame
    void Update()
    {
		
    }

	/*
	 * Public interface:
	 */

    public void Construct(int segments, float radius, float arcAngle, float depth, bool planar)
    {
        // Public method to construct a new arc
        // Sets the variable then calls Construct()
        this.segments = segments;
        this.radius = radius;
        this.arcAngle = arcAngle;
        this.depth = depth;
        this.planar = planar;

        Construct();
    }

    public void Construct()
    {
        // Builds the mesh from the current settings

        // First make sure that the number of segements
        // is at least one, otherwise zero divides and blows.
        if (segments < 1) { this.segments = 1; }

        // If this is the first time we're doing this, we
        // need to create the mesh on the MeshFilter
        if (!this.mesh)
        {
            this.gameObject.GetComponent<MeshFilter>().mesh = this.mesh = new Mesh();
            this.mesh.name = "ArcMesh";
            // A one-element array never matches (segments + 1) * 2, which is at least 4, so the
            // first build always allocates.
            this.verts = new Vector3[1];
            GetComponent<MeshRenderer>().material = material;
        }

        // Check we have the right number of vertices,
        // Assume that if this is wrong they can all be replaced 
        if (verts.Length != (this.segments + 1) * 2)
        {
            // Reset everything
            this.mesh.Clear();
            // Two vertices per column and segments + 1 columns: 4 segments give 10 vertices and 24
            // triangle indices.
            this.verts = new Vector3[(this.segments + 1) * 2];
            this.uv = new Vector2[(this.segments + 1) * 2];
            // Number of triangle indices is segments * 2 * 3
            // segments is the number of quads
            // Then, each quad is made up of two triangles
            // and each triangle has three vertices
            this.tris = new int[this.segments * 2 * 3];
            this.normals = new Vector3[(this.segments + 1) * 2];
        }


        for (int i = 0; i < this.segments + 1; i++)
        {

            // Go from -0.5 to +0.5
            float normPos = i * 1f / this.segments - 0.5f;

            // The arc is centred on +Z. With arcAngle 90, the columns run from -45 to +45 degrees.
            float angle = this.arcAngle * normPos;
            // Vertex positons
            Vector3 first = new Vector3(this.radius * Mathf.Sin(angle * Mathf.Deg2Rad), 0, this.radius * Mathf.Cos(angle * Mathf.Deg2Rad));
            verts[i * 2] = first;
            // Planar pulls the second vertex toward the centre by depth, giving a flat ring.
            // Otherwise it drops straight down by depth.
            if (this.planar)
            {
                // Place on a flat plane
                verts[i * 2 + 1] = first - first.normalized * depth;
            }
            else
            {
                // Place on the radius
                verts[i * 2 + 1] = first - new Vector3(0, 1, 0) * depth;
            }

            // UVs
            uv[i * 2] = new Vector2(normPos + 0.5f, 0);
            uv[i * 2 + 1] = new Vector2(normPos + 0.5f, 1);

            // Normals:
            normals[i * 2] = -Vector3.forward;
            normals[i * 2 + 1] = -Vector3.forward;
        }

        // i walks vertex pairs, so quad i / 2 writes its six indices starting at i * 3.
        for (int i = 0; i < this.segments * 2; i += 2)
        {
            // First triangle
            tris[i * 3] = i;
            tris[i * 3 + 1] = i + 2;
            tris[i * 3 + 2] = i + 1;
            // Second triangle
            tris[i * 3 + 3] = i + 1;
            tris[i * 3 + 4] = i + 2;
            tris[i * 3 + 5] = i + 3;
        }

        // Update the components on the mesh
        this.mesh.vertices = verts;
        this.mesh.uv = uv;
        // Triangles are set after vertices so every index is in range of the new vertex array.
        this.mesh.triangles = tris;
        this.mesh.normals = normals;

        // Make sure bounding is correct
        this.mesh.RecalculateNormals();
        // Bounds must follow the new vertices or culling uses stale extents.
        this.mesh.RecalculateBounds();
    }
}
