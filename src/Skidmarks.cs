using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skidmarks Class to handle the generation and updating of Mesh to Handle Visual Feedback for Skids on the ground
/// </summary>

public class MarkSection
{
	public float intensity;
	public int lastIndex;
	public Vector3 pos = Vector3.zero;
	public Vector3 normal = Vector3.zero;
	public Vector4 tangent = Vector4.zero;
	public Vector3 posl = Vector3.zero;
	public Vector3 posr = Vector3.zero;
}

public class Skidmarks : MonoBehaviour
{
	public int MaxMarks = 1024;						// For Performance make sure it is also the Length of the Fixed length of the Array , Long arrays loops will generate long freezes.
	public float GroundOffset = 0.02f;					// Offset or to preven the skid work always over the ground
	public float MinDistance = 0.1f;					// Minimun Distance for the Array to add a new mark
	private List<MarkSection> SkidmarkData = new List<MarkSection>();	// Dynamic array to contain all the marks temporally.
	public static Skidmarks Instance;
	
	private int IndexShift = 0; 
	
	private int _LastSkidmarkUID = 0;					// Also the last skidmark uid , needed to allow it overwrite from the first in a circular way
	
	public int LastSkidmarkUID
	{
		get { return _LastSkidmarkUID; }
		set{ _LastSkidmarkUID = value;} 
	}
	
	private int LastUpdatedSkidID = 0;					// Records the last UID that have been Updated in the Meshj
	
	private int LastSkidmarkUpdateUID = 0;				// Keep track of the last SKidmark To be added
	
	private Vector3[]   CachedVertices;				// Cached vertices array
	private Vector3[]   CachedNormals;				// Cached normals array
	private Vector4[]   CachedTangents;				// Cached Tangents array
	private int[]       CachedTriangles;				// Cached Triangles array
	private Color[]   	CachedColors;					// Cached Colores array
	private Vector2[]   CachedUVs;					// Cached UVs Array
	
	private MeshFilter meshFilter;					// Meshfilter and Mesh are the values that should be generated on startup
	
    void Awake() 
	{
		Instance = this;			// Set the Static Instance for the Variable
		meshFilter = GetComponent<MeshFilter>();
		
		if(meshFilter != null) 
		{
			meshFilter.mesh = new Mesh();
			meshFilter.mesh.MarkDynamic();
		}
		
		// Initialize Insternal Arrays and Mesh Data Arrays
		
		Vector2[]   UVs     = new Vector2[MaxMarks*4+4];
		// Each mark slot owns one quad: four vertices and six indices. The arrays hold one slot
		// more than MaxMarks.
		int[]       Indices = new int[MaxMarks*6+6];
		
		for(int i = 0; i < MaxMarks; i++) 
		{
			
			UVs[i*4]	= new Vector2(0.0f, 0.0f);
			UVs[i*4+1]	= new Vector2(1.0f, 0.0f);
			UVs[i*4+2]	= new Vector2(0.0f, 1.0f);
			UVs[i*4+3]	= new Vector2(1.0f, 1.0f);
			
			// Two triangles per quad, (0,2,1) and (2,3,1). Their winding decides which side faces
			// the camera.
			Indices[i*6+0] = i*4 + 0;
			Indices[i*6+1]  = i*4 + 2;
			Indices[i*6+2]  = i*4 + 1;
			Indices[i*6+3]  = i*4 + 2;
			
			Indices[i*6+4]  = i*4 + 3;
			Indices[i*6+5]  = i*4 + 1;
		}
		
		// Set the Arrays as Cache Arrays
		
		CachedVertices  = new Vector3[MaxMarks*4+4];
		CachedNormals   = new Vector3[MaxMarks*4+4];
		CachedTangents  = new Vector4[MaxMarks*4+4];
		CachedTriangles = Indices;
		CachedColors 	= new Color[MaxMarks*4+4];
		CachedUVs       = UVs;
		
    }
	
	/// <param name="pos">Position</param>
	/// <param name="normal">Normal.</param>
	/// <param name="intensity">Intensity.</param>
	/// <param name="LastIndex">Last index.</param>
	/// <param name="width">Width.</param>
	/// <description>This Function Adds a new Skid to the Mesh</description>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int LastIndex, float width = 0.275f) 
	{
		// Only the upper bound matters here. A negative intensity adds nothing and returns -1.
		intensity = Mathf.Clamp(intensity,float.MinValue,1.0f);
		if(intensity<0)
		return -1;
		
		SkidmarkData.Add(new MarkSection());
		LastSkidmarkUID++;
		
		// The list count and LastSkidmarkUID rise together only here, so this is the entry just
		// added.
		MarkSection skid    = SkidmarkData[LastSkidmarkUID-1];
		
		skid.pos            = pos + normal * GroundOffset;
		skid.normal         = normal;
		skid.intensity      = intensity;
		skid.lastIndex      = LastIndex;
		
		// A lastIndex of -1 starts a new strip and gets no edges of its own.
		if(skid.lastIndex != -1) 
		{
			MarkSection lastSkid = SkidmarkData[skid.lastIndex];
			
			Vector3 dir         = skid.pos - lastSkid.pos;
			// Crossing travel with the normal gives the sideways axis. A width of 0.275 puts each
			// edge 0.1375 from the centre.
			Vector3 sideDir = Vector3.Cross(dir, normal).normalized;
			
			skid.posl = skid.pos + sideDir * width * 0.5f;
			skid.posr = skid.pos - sideDir * width * 0.5f;
			skid.tangent = new Vector4(sideDir.x,sideDir.y,sideDir.z, 1);
			
			// A strip start had no direction, so it takes this point's edges and tangent.
			if(lastSkid.lastIndex == -1) {
				lastSkid.tangent = skid.tangent;
				lastSkid.posl = skid.pos + sideDir * width * 0.5f;
				lastSkid.posr = skid.pos - sideDir * width * 0.5f;
			}
		}
		
		// Callers pass this back as LastIndex to continue the strip.
		return LastSkidmarkUID-1;
    }
	
	
	/// <summary>
	/// Updates the Mesh
	/// </summary>
	void LateUpdate() 
	{
		if(SkidmarkData.Count == 0)
		return;
		
		// This is the number of marks added since the last mesh upload.
		int CurLength = LastSkidmarkUID - LastSkidmarkUpdateUID ;
					
		if(CurLength <= 0)
		return;
		
		Mesh mesh = meshFilter.mesh;

		mesh.Clear();
		
		for(int i = 0; i < CurLength; i++) 
		{
			
			MarkSection curSkid = SkidmarkData[LastSkidmarkUpdateUID];
		
			// A quad joins a mark to its predecessor. Strip starts leave their slot's old data
			// unchanged.
			if(curSkid.lastIndex != -1 && curSkid.lastIndex > LastUpdatedSkidID - MaxMarks) 
			{
				MarkSection lastSkid = SkidmarkData[curSkid.lastIndex];

				// A zero edge means it was never set, so it borrows the current edges.
				if(lastSkid.posl == Vector3.zero)
				lastSkid.posl = curSkid.posl;
				if(lastSkid.posr == Vector3.zero)
				lastSkid.posr = curSkid.posr;
			
				CachedVertices[LastUpdatedSkidID*4+0] = lastSkid.posl;
				CachedVertices[LastUpdatedSkidID*4+1] = lastSkid.posr;
				CachedVertices[LastUpdatedSkidID*4+2] = curSkid.posl;
				CachedVertices[LastUpdatedSkidID*4+3] = curSkid.posr;
				
				CachedNormals[LastUpdatedSkidID*4+0] = lastSkid.normal;
				CachedNormals[LastUpdatedSkidID*4+1] = lastSkid.normal;
				CachedNormals[LastUpdatedSkidID*4+2] = curSkid.normal;
				CachedNormals[LastUpdatedSkidID*4+3] = curSkid.normal;
				
				CachedTangents[LastUpdatedSkidID*4+0] = lastSkid.tangent;
				CachedTangents[LastUpdatedSkidID*4+1] = lastSkid.tangent;
				CachedTangents[LastUpdatedSkidID*4+2] = curSkid.tangent;
				CachedTangents[LastUpdatedSkidID*4+3] = curSkid.tangent;
				
				// The fade runs from 0 to 1 as lastIndex goes from slot-MaxMarks to
				// slot-MaxMarks/2, clamped. With MaxMarks 1024, slot 600 and lastIndex 44, fit is
				// 0.5.
				float fit = Mathf.InverseLerp(LastUpdatedSkidID-MaxMarks, LastUpdatedSkidID-MaxMarks/2.0f, curSkid.lastIndex);
				CachedColors[LastUpdatedSkidID*4+0] = new Color(0,0,0,lastSkid.intensity*fit);
				CachedColors[LastUpdatedSkidID*4+1] = new Color(0,0,0,lastSkid.intensity*fit);
				CachedColors[LastUpdatedSkidID*4+2] = new Color(0,0,0,curSkid.intensity*fit);
				CachedColors[LastUpdatedSkidID*4+3] = new Color(0,0,0,curSkid.intensity*fit);
				
				
				}
			
			// The slot advances even for skipped marks and wraps to 0, overwriting the oldest
			// quads.
			LastUpdatedSkidID   = LastUpdatedSkidID + 1 < MaxMarks ?  LastUpdatedSkidID + 1: 0;
			LastSkidmarkUpdateUID += 1;
		}
		
		
		
		// Vertices go in before triangles, because the triangle indices must fit the vertex count
		// after Clear.
		mesh.vertices   = CachedVertices;
		mesh.normals    = CachedNormals;
		mesh.tangents   = CachedTangents;
		mesh.triangles  = CachedTriangles;
		mesh.colors     = CachedColors;
		mesh.uv         = CachedUVs;
		mesh.RecalculateBounds();
		
    }
}
