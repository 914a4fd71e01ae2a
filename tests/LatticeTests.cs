/*
 * Drives Lattice the same way Main does, through Example.Build followed by a Start message. The
 * tests then inspect the meshes on the holder's children. Depth measures distance from (diameter,
 * diameter, diameter), the point the tests treat as the ball's centre. At diameter 20, the config
 * object is expected at x 20.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test starts Lattice as the engine does, through the scene that example/ builds.
public class LatticeTests
{
	static GameObject Start(int diameter, params string[] rooms)
	{
		GameObject holder = Example.Build(diameter, rooms);
		holder.SendMessage("Start");
		return holder;
	}

	static Mesh[] Parts(GameObject holder)
	{
		Mesh[] parts = new Mesh[holder.transform.childCount];
		for(int i = 0; i < parts.Length; i++)
			parts[i] = holder.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
		return parts;
	}

	static Vector3[] Vertices(int diameter, params string[] rooms)
	{
		return Parts(Start(diameter, rooms)).SelectMany(part => part.vertices).ToArray();
	}

	static float Depth(Vector3 vertex, int diameter)
	{
		return Vector3.Distance(vertex, new Vector3(diameter, diameter, diameter));
	}

	[Fact]
	public void AsteroidIsOneMeshedPartOfOuterFaces()
	{
		GameObject holder = Start(10);
		Transform part = holder.transform.GetChild(0);
		Mesh mesh = part.GetComponent<MeshFilter>().mesh;

		Assert.Equal(1, holder.transform.childCount);
		Assert.Same(mesh, part.GetComponent<MeshCollider>().sharedMesh);
		// Four vertices and six indices per quad, so every quad makes two triangles.
		Assert.Equal(mesh.vertices.Length / 4 * 6, mesh.triangles.Length);
		Assert.All(mesh.vertices, vertex => Assert.InRange(Depth(vertex, 10), 4f, 13f));
		// Outer faces are expected to use the upper-right corner of the texture, while cavity
		// faces use the lower half.
		Assert.All(mesh.uv, uv => Assert.True(uv.x >= 0.75f && uv.y >= 0.75f));
	}

	[Fact]
	public void RoomEmptiesItsCellsFromTheCentre()
	{
		GameObject holder = Start(20, "0,0,0,6");
		Lattice lattice = holder.GetComponent<Lattice>();
		Mesh mesh = Parts(holder)[0];
		int[] cavity = Enumerable.Range(0, mesh.vertices.Length).Where(i => Depth(mesh.vertices[i], 20) < 8f).ToArray();

		Assert.Equal(20f, lattice.asteroidconfig.transform.position.x);
		Assert.Equal(20f, lattice.entities.transform.position.z);
		// After Start, the room config is expected to be switched off.
		Assert.False(lattice.asteroidconfig.activeSelf);
		Assert.NotEmpty(cavity);
		Assert.All(cavity, i => Assert.True(Depth(mesh.vertices[i], 20) > 4f && mesh.uv[i].y <= 0.5f));
	}

	[Fact]
	public void RoomTextureLeavesPillarsOrCellsOrNothing()
	{
		int hollow = Vertices(20, "0,0,0,10").Length;
		int pillars = Vertices(20, "0,0,0,10,1").Length;
		int cells = Vertices(20, "0,0,0,10,2").Length;

		// Texture 1 leaves the most geometry, texture 2 less, and no texture the least. Values 0
		// and 7 fall back to the hollow case.
		Assert.True(pillars > cells && cells > hollow, pillars + " " + cells + " " + hollow);
		Assert.Equal(hollow, Vertices(20, "0,0,0,10,0").Length);
		Assert.Equal(hollow, Vertices(20, "0,0,0,10,7").Length);
	}

	[Fact]
	public void StartHidesTheCursorOutsideTheEditor()
	{
		// Setting it true first means the assertion proves Start cleared it.
		Screen.showCursor = true;
		Start(4);
		Assert.False(Screen.showCursor);
	}

	[Fact]
	public void SurfaceIsClosed()
	{
		Dictionary<(Vector3, Vector3), int> edges = new Dictionary<(Vector3, Vector3), int>();
		foreach(Mesh part in Parts(Start(20, "0,0,0,10,2")))
			for(int t = 0; t < part.triangles.Length; t++)
			{
				// Wraps within a triangle, so index 5 pairs with 3.
				int next = t % 3 == 2 ? t - 2 : t + 1;
				(Vector3, Vector3) edge = (part.vertices[part.triangles[t]], part.vertices[part.triangles[next]]);
				edges[edge] = edges.GetValueOrDefault(edge) + 1;
			}

		// Edges are keyed by vertex positions rather than indices, so edges shared across split
		// parts still match. A closed surface has every directed edge balanced by its reverse.
		Assert.All(edges, edge => Assert.Equal(edge.Value, edges.GetValueOrDefault((edge.Key.Item2, edge.Key.Item1))));
	}

	[Fact]
	public void CutKeepsEveryIndexInsideItsOwnPart()
	{
		Mesh[] parts = Parts(Start(50));

		Assert.Equal(2, parts.Length);
		// At diameter 50, the first part is filled to exactly 65000 vertices, which is 16250
		// quads, and the rest spills into a second part.
		Assert.Equal(65000, parts[0].vertices.Length);
		foreach(Mesh part in parts)
		{
			Assert.Equal(part.vertices.Length / 4 * 6, part.triangles.Length);
			Assert.All(part.triangles, index => Assert.InRange(index, 0, part.vertices.Length - 1));
		}
	}

	[Fact]
	public void RoomOutsideTheBallChangesNothing()
	{
		// A room at x 25 with radius 5 lies wholly outside a ball of diameter 10.
		Assert.Equal(Vertices(10), Vertices(10, "25,0,0,5"));
	}
}
