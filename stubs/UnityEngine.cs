// A plain stand-in for the Unity engine, which these machines lack: only the members that src/,
// example/ and tests/ call, each doing the engine's plain work so the scripts can run outside it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x*x + y*y + z*z); }
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a-b).magnitude;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x*d, a.y*d, a.z*d);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x+b.x, a.y+b.y);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity
		{
			get { return new Quaternion(); }
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			// A zero direction gives NaN components here, where Unity's normalizing leaves it
			// zero.
			this.direction = direction*(1f/direction.magnitude);
		}
	}

	public struct RaycastHit
	{
	}

	public static class Mathf
	{
		public static int Min(int a, int b)
		{
			return Math.Min(a, b);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		WindowsEditor,
		LinuxPlayer
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			// Always LinuxPlayer in this stub, unlike Unity, which reports the real platform.
			get { return RuntimePlatform.LinuxPlayer; }
		}
	}

	public static class Screen
	{
		public static bool showCursor = true;
	}

	public class Object
	{
		/// <summary>
		/// This stub ignores the rotation and copies no child objects, unlike Unity, which clones
		/// the whole hierarchy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = new GameObject();
			copy.transform.position = position;
			foreach(Component component in ((GameObject)original).components)
			{
				if(component is Transform)
					continue;
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		public GameObject()
		{
			transform = AddComponent<Transform>();
		}

		public Transform transform { get; private set; }

		public bool activeSelf { get; private set; } = true;

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach(Component component in components)
				if(component is T found)
					return found;
			return default(T);
		}

		/// <summary>
		/// Inactive objects are included here, unlike Unity's default, which skips them.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			foreach(Component component in components)
				if(component is T match)
					found.Add(match);
			for(int i = 0; i < transform.childCount; i++)
				found.AddRange(transform.GetChild(i).gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public void SetActiveRecursively(bool state)
		{
			activeSelf = state;
			for(int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).gameObject.SetActiveRecursively(state);
		}

		/// <summary>
		/// A name no component has is silently ignored here, whereas Unity logs an error by
		/// default.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach(Component component in components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null)
					method.Invoke(component, null);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		private List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 position
		{
			// Parent rotation and scale are not applied here, unlike Unity.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if(parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null)
					value.children.Add(this);
				position = world;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}
	}

	public abstract class Collider : Component
	{
		public abstract bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		// A ray that starts inside the sphere hits nothing, as in the engine.
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 offset = ray.origin - transform.position;
			float along = offset.x*ray.direction.x + offset.y*ray.direction.y + offset.z*ray.direction.z;
			float outside = offset.x*offset.x + offset.y*offset.y + offset.z*offset.z - radius*radius;
			float discriminant = along*along - outside;
			if(outside <= 0 || discriminant < 0)
				return false;
			float distance = -along - (float)Math.Sqrt(discriminant);
			return distance >= 0 && distance <= maxDistance;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which computes the normals.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		public void Optimize()
		{
		}
	}

	public class MeshFilter : Component
	{
		private Mesh ownMesh;
		private MeshFilter meshHolder;

		// Each filter gets its own mesh, also when it was copied from another by Instantiate.
		public Mesh mesh
		{
			get
			{
				if(meshHolder != this)
				{
					// The new mesh starts empty, whereas Unity copies the shared mesh.
					ownMesh = new Mesh();
					meshHolder = this;
				}
				return ownMesh;
			}
		}
	}

	public class MeshCollider : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
