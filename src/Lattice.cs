/*
 * Builds a ball-shaped surface mesh with rooms carved out of it. Start samples each cell of a
 * cubic boolean grid against a sphere and the room colliders under asteroidconfig using InRoom,
 * then disables those rooms. For each solid cell, addMesh adds only the faces whose getnhood
 * neighbour is empty. The vertices are then cut into meshes of at most 65000 vertices, each placed
 * on a copy of asteroidpart. A cell's world position is its sample point doubled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class Lattice : MonoBehaviour 
{
    public GameObject prefab;
    public GameObject cavedragon;
	public GameObject coordtext;
	public GameObject asteroidpart;
	public GameObject asteroidconfig;
	public GameObject entities;

	/// <summary>
	/// Number of cells per grid side. The sphere test and the depth bands divide it as an integer,
	/// so odd values round down.
	/// </summary>
	public int diameter = 10;
	public int roomcount = 10;
	public int minroomsize = 3;
	public int maxroomsize = 5;


	private float[,] dodec_vertices = new float[,] {
		{0.0f, 2.0f, 0.0f},    // 0
		{-1.0f, 1.0f, -1.0f},  // 1 
		{1.0f, 1.0f, -1.0f},   // 2
		{1.0f, 1.0f, 1.0f},    // 3
		{-1.0f, 1.0f, 1.0f},   // 4
		{0.0f, 0.0f, -2.0f},   // 5
		{2.0f, 0.0f, 0.0f},    // 6
		{0.0f, 0.0f, 2.0f},    // 7
		{-2.0f, 0.0f, 0.0f},   // 8
		{-1.0f, -1.0f, -1.0f}, // 9
		{1.0f, -1.0f, -1.0f},  // 10
		{1.0f, -1.0f, 1.0f},   // 11
		{-1.0f, -1.0f, 1.0f},  // 12
		{0.0f, -2.0f, 0.0f}    // 13
	};

	
	/// <summary>
	/// Each row is one four-corner face, and row s faces neighbour s in getnhood's order. The two
	/// triangles share the edge between the first two entries.
	/// </summary>
	private int[,] dodec_tris = new int[,] 
	{
		{1, 2, 0, 5},
		{2, 3, 0, 6}, 
		{3, 4, 0, 7}, 
		{4, 1, 0, 8}, 
		{8, 5, 1, 9}, 
		{5, 6, 2, 10},
		{6, 7, 3, 11}, 
		{7, 8, 4, 12}, 
		{9, 10, 5, 13}, 
		{10, 11, 6, 13}, 
		{11, 12, 7, 13}, 
		{12, 9, 8, 13}
	};



	/// <summary>
	/// The ray runs from the cell's world position (point*2, the same centre that Start uses)
	/// toward the room's pivot. A hit within that distance means the collider's surface lies
	/// between them, so the point is outside the room. A ray that starts inside a collider does not
	/// hit it, so such a point counts as inside.
	/// </summary>
	bool InRoom(Collider room, Vector3 point, int x, int y, int z)
	{
		RaycastHit hit;
		Vector3 origin = point*2;

		Vector3 delta = room.transform.position-origin;
		if(room.Raycast(new Ray(origin, delta), out hit, delta.magnitude))
		    return false;

		RoomTexture rt = room.gameObject.GetComponent<RoomTexture>();
		if ( rt == null || rt.texture <= 0 ) 
			return true;

		// Texture 1 keeps cells solid where the x and z indices are both multiples of 3, e.g.
		// (3,k,6) for every k, which forms columns. Texture 2 requires all three indices to be
		// multiples of 3.
		switch(rt.texture)
		{
		case 1:
			if(x%3 == 0 && z %3 == 0)
				return false;
			return true;

		case 2:
			if(x%3 == 0 && y%3 ==0 && z %3 == 0)
				return false;
			return true;

		default:
			return true;

		}

	}


	void Start () 
	{
		if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
			Screen.showCursor = false;

		bool[,,] myGrid = new bool[diameter,diameter,diameter];

		Vector3 center = new Vector3(diameter/2, diameter/2, diameter/2);
		// Moves the rooms to the doubled grid centre so that they line up with the cell world
		// positions.
		asteroidconfig.transform.position = new Vector3(diameter, diameter, diameter);
		entities.transform.position = new Vector3(diameter, diameter, diameter);
		
		// get a list of all the rooms 
		Collider[] cols = asteroidconfig.GetComponentsInChildren<Collider>();

		for(int k = 0 ; k < myGrid.GetLength(1); k++)
		{		
			for(int j = 0 ; j < myGrid.GetLength(0); j++)
			{

				for(int i = 0 ; i < myGrid.GetLength(2); i++)
				{

					// Rows are staggered: an even j adds 1 to z and an even k adds 1 to x, while z
					// steps by 2. For example, cell (0,1,3) samples (0,1,7).
					Vector3 point = new Vector3(j,k,i*2);

					if(j%2 == 0)
						point.z += 1;
					if(k%2 == 0)
						point.x += 1;

					// check if the point is within 
					if(Vector3.Distance(point, center) > diameter/2) {
						myGrid[j,k,i] = false;
						continue;
					}

					// test room intersections
					bool solid = true;
					// A cell is carved out if any room claims it, and the loop stops at the first
					// such room.
					for(int r = 0 ; r < cols.Length; r++)
					{

						if(InRoom(cols[r], point, j, k, i)) {
							solid = false;
							break;
						}
					}

					if(UnityEngine.Random.Range(0,1000) == 0)
						Debug.Log ("in room");

					if(!solid)
					{
						myGrid[j,k,i] = false;
						continue;
					}

					myGrid[j,k,i] = true;
					
				}

			}
		}



		// disable the config object
		asteroidconfig.SetActiveRecursively(false);
		
		// Rooms are disabled only after sampling, because InRoom raycasts against their colliders.
		// Each face adds 4 vertices, 4 UVs and 6 indices.
		List<Vector3> verticies = new List<Vector3>();
		List<Vector2> uvarray = new List<Vector2>();
		List<int> tris = new List<int>();

		for(int y = 0; y < myGrid.GetLength(1); y++)
		{
			for(int x = 0; x < myGrid.GetLength(0); x++)
			{
				for(int z = 0; z < myGrid.GetLength(2); z++)
				{
					if(myGrid[x,y,z])
					{				
						Vector3 centre = new Vector3(2*x, 2*y, 4*z);
						
						if(x%2 == 0)
						   centre.z += 2;
						if(y%2 == 0)
						   centre.x += 2;
				
		            	        bool[] surroundings = getnhood(myGrid, x, y, z);

						// get the texture based on the depth 
						Vector2 meshCol;
						// Picks a 0.25-wide texture tile by distance from the grid centre. With
						// diameter 10 the integer limits are 1, 2, 5 and 7, so a cell at distance
						// 6 gets (0.50,0.25).
						float dist = Vector3.Distance(centre, new Vector3(2*diameter/2, 2*diameter/2, 2*diameter/2));
						if( dist < diameter/8 )
							meshCol = new Vector2(0.25f, 0.00f);
						else if( dist < diameter/4 )
							meshCol = new Vector2(0.00f, 0.25f);
						else if( dist < 2*diameter/4)
							meshCol = new Vector2(0.75f, 0.25f);
						else if( dist < 3*diameter/4)
							meshCol = new Vector2(0.50f, 0.25f);
						else 
							meshCol = new Vector2(0.75f, 0.75f);


						addMesh(ref verticies, ref uvarray, ref tris, centre, surroundings, meshCol);

					}
				}
			}
		}

		Debug.Log("VERTEX COUNT : " + verticies.Count);

		// 65000 is a multiple of 4, so no face is split across meshes, and vertex start sti maps
		// to index start sti/4*6. With 70000 vertices, mesh 1 takes vertices 65000–70000 and
		// indices 97500–105000, and each index is reduced by 65000. With no vertices, no mesh is
		// made.
		for(int m = 0 ; m < verticies.Count/65000f; m++) 
		{
			int sti = m*65000;
			int edi = Mathf.Min((m+1)*65000, verticies.Count);
			int count = edi-sti;
			int tsti = (sti/4)*6;
			int tedi = (edi/4)*6;
			int tcount = tedi-tsti;


			Vector3[] tVertices = new Vector3[count];
			for(int j = 0 ; j < count; j++)
				tVertices[j] = verticies[sti+j];
			
			Vector2[] tUvs = new Vector2[count];
			for(int j = 0 ; j < count; j++)
				tUvs[j] = uvarray[sti+j];
			
			int[] tTris = new int[tcount];
			for(int j = 0 ; j < tcount; j++)
				tTris[j] = tris[tsti+j] - sti;
			
			GameObject surface = Instantiate (asteroidpart, transform.position, Quaternion.identity) as GameObject;
			surface.transform.parent = gameObject.transform;
			// Vertices are assigned before triangles because triangles must index existing
			// vertices. The collider receives the finished mesh.
			Mesh m2 = surface.GetComponent<MeshFilter>().mesh;
			
			m2.Clear();
			m2.vertices = tVertices;
			m2.uv = tUvs;
			m2.triangles = tTris;
			m2.RecalculateNormals();
			m2.Optimize();
			surface.GetComponent<MeshCollider>().sharedMesh = m2;

		}

	}

	/// <summary>
	/// Cells outside the grid count as empty, so faces are emitted along the grid's edge.
	/// </summary>
	bool getcoord(bool[,,] myGrid, int x, int y, int z)
	{

		if(x < 0 || y< 0 || z < 0)
			return false;
		if(x >= myGrid.GetLength(0) || y>= myGrid.GetLength(1) || z >= myGrid.GetLength(2))
			return false;

		return myGrid[x,y,z];
	}

	/// <summary>
	/// Entries 0–3 lie in the layer above, 4–7 in the same layer and 8–11 in the layer below. a and
	/// altx are 1 for an even x, and mody is 1 for an even y, which undoes the stagger. For an even
	/// x, the same-layer neighbours are (x-1,z), (x+1,z), (x+1,z+1) and (x-1,z+1).
	/// </summary>
	bool[] getnhood(bool[,,] myGrid, int x, int y, int z)
	{
		bool[] nhood = new bool[12];
		int a = 0;
		for(int i = 0 ; i < 12; i++)
			nhood[i] = false;
		if(x%2 == 0)
			a++;

		int mody = y%2 == 0?1:0;
		int altx = x%2 == 0?1:0;

		nhood[ 0] = getcoord(myGrid, 2*mody+x-1 , y+1 , z-1+altx);
		nhood[ 1] = getcoord(myGrid, 2*mody+x-0 , y+1 , z-0);
		nhood[ 2] = getcoord(myGrid, 2*mody+x-1 , y+1 , z+altx);
		nhood[ 3] = getcoord(myGrid, 2*mody+x-2 , y+1 , z-0);

		nhood[ 4] = getcoord(myGrid, x-1, y, a+z-1);
		nhood[ 5] = getcoord(myGrid, x+1 , y , a+z-1);
		nhood[ 6] = getcoord(myGrid, x+1 , y , a+z-0);
		nhood[ 7] = getcoord(myGrid, x-1 , y , a+z-0);

		nhood[ 8] = getcoord(myGrid, 2*mody+x-1, y-1, z-1+altx);
		nhood[ 9] = getcoord(myGrid, 2*mody+x-0, y-1, z-0);
		nhood[10] = getcoord(myGrid, 2*mody+x-1, y-1, z+altx);
		nhood[11] = getcoord(myGrid, 2*mody+x-2, y-1, z-0);

		return nhood;

	}

	/// <summary>
	/// Adds one face per empty neighbour. A cell with all 12 neighbours solid adds nothing.
	/// </summary>
	private void addMesh(ref List<Vector3> vertexArray, ref List<Vector2> uvarray, ref List<int> triangleArray, Vector3 center, bool[] surroundings, Vector2 meshCol){
		bool all = true;
		for(int i = 0; i < surroundings.Length; i++)
			if(!surroundings[i])
				all = false;
		if(all)
			return;


		for(int s = 0; s < surroundings.Length; s++){
			if(surroundings[s])
			{				
				continue;
			}

			int firstVertex = vertexArray.Count;
			for(int i = 0; i < 4; i++)
				vertexArray.Add(new Vector3(dodec_vertices[dodec_tris[s,i],0] + center.x,  
				                            dodec_vertices[dodec_tris[s,i],1] + center.y, 
				                            dodec_vertices[dodec_tris[s,i],2] + center.z) );
			
			// Places the face as a diamond within the tile at meshCol: the first two corners sit
			// at the top and bottom centre, the last two at the left and right.
			uvarray.Add(meshCol+new Vector2(0.125f,0.000f));
			uvarray.Add(meshCol+new Vector2(0.125f,0.250f));
			uvarray.Add(meshCol+new Vector2(0.000f,0.125f));
			uvarray.Add(meshCol+new Vector2(0.250f,0.125f));
			
			// The shared edge runs in opposite directions in the two triangles, which keeps their
			// winding consistent.
			triangleArray.Add(firstVertex);
			triangleArray.Add(firstVertex+2);
			triangleArray.Add(firstVertex+1);
			
			triangleArray.Add(firstVertex);
			triangleArray.Add(firstVertex+1);
			triangleArray.Add(firstVertex+3);	
			
			
		}


	}


	// Update is called once per frame
	void Update () 
	{	
	}
}
