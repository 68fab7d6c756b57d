/*
 * Builds a grid mesh at runtime on a new GameObject, lying flat in XZ or upright in XY. The mesh
 * is split into segments, offset by an anchor point, and can be made two-sided and given a
 * BoxCollider. CreatePlane copies its arguments into the public fields and then calls
 * OnWizardCreate, which reads only those fields. Values set earlier, such as twoSided and
 * optionalName, therefore carry over between calls. The first instance registers itself as sInst
 * in Awake.
 */
using UnityEngine;
 
public class CreatePlaneObject : MonoBehaviour
{
	public static CreatePlaneObject sInst;
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public enum AnchorPoint
    {
        TopLeft,
		TopHalf,
		TopRight,
		RightHalf,
		BottomRight,
		BottomHalf,
		BottomLeft,
		LeftHalf,
		Center
    }

	private void Awake()
	{
		if (sInst == null)
		{
			sInst = this;
		}
		else
		{
			// A second instance only logs, and sInst keeps pointing at the first.
			Global.DebugLogError("Duplicate instance of singleton: " + gameObject.name);
		}
	}


	static Camera lastUsedCam;


	public int widthSegments = 1;
	public int lengthSegments = 1;
	public float width = 1.0f;
	public float length = 1.0f;
    public Orientation orientation = Orientation.Horizontal;
    public AnchorPoint anchor = AnchorPoint.Center;
	public bool twoSided = false;
	public bool addCollider = true;
	public string optionalName;

	public bool createAtOrigin = true;

	/// <summary>
	/// The arguments overwrite this component's fields and persist after the call. twoSided and
	/// optionalName are not parameters, so their current field values apply.
	/// </summary>
	public GameObject CreatePlane(bool _createAtOrigin, AnchorPoint _anchor, float _width, float _length, int _widthSegments, int _lengthSegments, Orientation _orientation, bool addCol)
	{
		createAtOrigin = _createAtOrigin;
		anchor = _anchor;
		width = _width;
		length = _length;
		widthSegments = _widthSegments;
		lengthSegments = _lengthSegments;
		orientation = _orientation;
		addCollider = addCol;

		return OnWizardCreate();
	}
	
	private GameObject OnWizardCreate()
	{
		// Create new standard GameObject
		GameObject go = new GameObject();
		
		// Use the specified name or use "Plane" as default
		if (!string.IsNullOrEmpty(optionalName))
		{
			go.name = optionalName;
		}
		else
		{
			go.name = "Plane";
		}
		
		// Reset the object's position
		go.transform.position = Vector3.zero;
		
		// Calculate the starting vertex based off the plane's specified anchor point
        Vector2 offsetVector2 = Vector2.zero;
        
        // The offset is later subtracted from every vertex, which puts the anchor at local origin.
        // For example, with width 2 and TopLeft the offset is (-1, length/2), so x runs from 0 to
        // 2 and the far edge sits at 0.
        switch (anchor)
        {
            case AnchorPoint.TopLeft:
                offsetVector2 = new Vector2(-width / 2, length / 2);
                break;
            case AnchorPoint.TopHalf:
                offsetVector2 = new Vector2(0, length / 2);
                break;
            case AnchorPoint.TopRight:
                offsetVector2 = new Vector2(width / 2, length / 2);
                break;
            case AnchorPoint.RightHalf:
                offsetVector2 = new Vector2(width / 2, 0);
                break;
            case AnchorPoint.BottomRight:
                offsetVector2 = new Vector2(width / 2, - length / 2);
                break;
            case AnchorPoint.BottomHalf:
                offsetVector2 = new Vector2(0, - length / 2);
                break;
            case AnchorPoint.BottomLeft:
                offsetVector2 = new Vector2(-width / 2, - length / 2);
                break;
            case AnchorPoint.LeftHalf:
                offsetVector2 = new Vector2(-width / 2, 0);
                break;
            case AnchorPoint.Center:
                offsetVector2 = Vector2.zero;
                break;
        }
		
		
		// Set up renderer components and add a mesh filter
		MeshFilter mf = (MeshFilter)go.AddComponent(typeof(MeshFilter));
		MeshRenderer mr = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
		
		// This gives names such as "Plane2x3W1L1.asset", built from the segment counts and sizes;
		// it is used as the mesh name.
		string nameOfMeshFile = go.name + widthSegments + "x" + lengthSegments + "W" + width + "L" + length + ".asset";
		
		// Setup the mesh
		Mesh m = new Mesh ();
		m.MarkDynamic ();
		m.name = nameOfMeshFile;
		
		// 2x3 segments give 3x4 = 12 vertices and 2*3*6 = 36 triangle indices, or 72 when
		// two-sided; numTriangles counts indices, not triangles.
		int hCount2 = widthSegments + 1;
		int vCount2 = lengthSegments + 1;
		int numTriangles = widthSegments * lengthSegments * 6;
		if (twoSided)
		{
			numTriangles *= 2;
		}
		int numVertices = hCount2 * vCount2;
		
		Vector3[] vertices = new Vector3[numVertices];
		Vector2[] uvs = new Vector2[numVertices];
		int[] triangles = new int[numTriangles];
		Color32[] colours = new Color32[numVertices];

		for (int i=0; i<numVertices; i++)
		{
			colours[i] = new Color32 (255, 255, 255, 255);
		}
		
		int index = 0;
		// Segment counts must be at least 1. A zero count makes these divisions infinite and the
		// vertex positions NaN.
		float uvFactorY = 1.0f / lengthSegments;
		float scaleX = width / widthSegments;
		float scaleY = length / lengthSegments;
		// Vertices fill row by row, so vertex (w, h) lands at h*hCount2 + w, which is the layout
		// the triangle indices below assume.
		for (float h = 0; h < vCount2; h++)
		{
			for (float w = 0; w < hCount2; w++)
			{
				// need special handling for the first column
				float zOffset = (w == 0) ? -0.001f : 0;

				if (orientation == Orientation.Horizontal)
				{
					vertices [index] = new Vector3 (w * scaleX - width / 2 - offsetVector2.x, zOffset, h * scaleY - length / 2 - offsetVector2.y);
				}
				else
				{
					vertices [index] = new Vector3 (w * scaleX - width / 2 - offsetVector2.x, h * scaleY - length / 2 - offsetVector2.y, zOffset);
				}
				// U stays 0 while V runs from 0 to 1 along the length, so the texture is sampled
				// along a single column.
				uvs [index] = new Vector2 (0, h * uvFactorY);
				index++;
			}
		}
		
		index = 0;
		
		for (int y = 0; y < lengthSegments; y++)
		{
			for (int x = 0; x < widthSegments; x++)
			{	
				// Triangle 1 - Counter clockwise - Z
				triangles [index] = (y * hCount2) + x;
				triangles [index + 1] = ((y + 1) * hCount2) + x;
				triangles [index + 2] = (y * hCount2) + x + 1;
				// Triangle 2 - Counter clockwise - Z
				triangles [index + 3] = ((y + 1) * hCount2) + x;
				triangles [index + 4] = ((y + 1) * hCount2) + x + 1;
				triangles [index + 5] = (y * hCount2) + x + 1;

				index += 6;
			}

			if (twoSided)
			{
				// The back faces reuse the same vertices with reversed winding, for example 0,1,3
				// and 3,1,4. They are written right after each row's front faces.
				for (int x = 0; x < widthSegments; x++)
				{	
					// Triangle 1
					triangles [index] = (y * hCount2) + x;
					triangles [index + 1] = (y * hCount2) + x + 1;
					triangles [index + 2] = ((y + 1) * hCount2) + x;		
					
					// Triangle 2
					triangles [index + 3] = ((y + 1) * hCount2) + x;
					triangles [index + 4] = (y * hCount2) + x + 1;
					triangles [index + 5] = ((y + 1) * hCount2) + x + 1;
					index += 6;
				}
			}
		}
		
		
		m.vertices = vertices;
		m.uv = uvs;
		m.triangles = triangles;
		m.colors32 = colours;
		m.RecalculateNormals();
		m.RecalculateBounds();
		
		mf.mesh = m;

		if (addCollider)
		{
			// The collider is added after the mesh is assigned, so it can size itself to the mesh
			// bounds.
			go.AddComponent (typeof(BoxCollider));
		}

		return go;
	}
}
