/*
 * Builds a scene around a Lattice component from a diameter and a list of room strings, then runs
 * it the way the engine would. Build wires up the Lattice fields: a part template carrying a
 * MeshFilter and a MeshCollider, a config object and an entities object. It then turns each room
 * string into a child of the config object. Main sends the Start message to the holder and reports
 * the mesh of each child the holder then has.
 */
using System;
using System.Globalization;
using UnityEngine;

// Plays the engine's part: builds the scene from the arguments, starts Lattice and prints the parts.
public static class Example
{
	public static GameObject Build(int diameter, string[] rooms)
	{
		GameObject holder = new GameObject();
		Lattice lattice = holder.AddComponent<Lattice>();
		lattice.diameter = diameter;
		lattice.asteroidpart = new GameObject();
		lattice.asteroidpart.AddComponent<MeshFilter>();
		lattice.asteroidpart.AddComponent<MeshCollider>();
		lattice.asteroidconfig = new GameObject();
		lattice.entities = new GameObject();

		foreach(string room in rooms)
		{
			string[] values = room.Split(',');
			// Every field, including an optional fifth one, must parse as a float.
			// InvariantCulture keeps "0.5" meaning one half under any locale.
			float[] numbers = Array.ConvertAll(values, value => float.Parse(value, CultureInfo.InvariantCulture));
			GameObject child = new GameObject();
			child.transform.parent = lattice.asteroidconfig.transform;
			child.transform.localPosition = new Vector3(numbers[0], numbers[1], numbers[2]);
			child.AddComponent<SphereCollider>().radius = numbers[3];
			// The fifth field is optional; "0,0,0,6" makes a room at the origin with radius 6 and
			// no RoomTexture.
			if(values.Length > 4)
				child.AddComponent<RoomTexture>().texture = int.Parse(values[4]);
		}
		return holder;
	}

	public static void Main(string[] args)
	{
		if(args.Length == 0)
		{
			Console.WriteLine("usage: dotnet run --project example -- DIAMETER [X,Y,Z,RADIUS[,TEXTURE] ...]");
			return;
		}

		// With "20 0,0,0,10,2", the diameter is 20 and the slice holds one room.
		GameObject holder = Build(int.Parse(args[0]), args[1..]);
		holder.SendMessage("Start");
		// Each child the holder has after Start is read as a mesh part with a MeshFilter.
		for(int i = 0; i < holder.transform.childCount; i++)
		{
			Mesh mesh = holder.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
			Console.WriteLine("part " + i + ": " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length/3 + " triangles");
		}
	}
}
