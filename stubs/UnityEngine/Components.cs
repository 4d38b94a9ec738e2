// Stand-in for Unity's built-in components and assets: sprites, renderers, audio, 2D physics, camera.
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object { internal Sprite(string n) { _name = n; } }
	public class AudioClip : Object { internal AudioClip(string n) { _name = n; } }

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	/// <summary>Records its state only; nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	public class Rigidbody2D : Component { public bool isKinematic; }

	/// <summary>A unit box around the object, scaled with it.</summary>
	public class BoxCollider2D : Behaviour
	{
		internal bool Holds(Vector2 p)
		{
			Transform t = transform;
			Vector3 l = t.InverseTransformPoint(new Vector3(p.x, p.y, t.position.z));
			return System.Math.Abs(l.x) <= 0.5f && System.Math.Abs(l.y) <= 0.5f;
		}
	}

	/// <summary>Only held (set from an int); nothing reads it.</summary>
	public struct LayerMask
	{
		public static implicit operator LayerMask(int v) => default;
	}

	public struct RaycastHit2D
	{
		public BoxCollider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		/// <summary>With a zero direction this is a point query: every enabled box collider on an active object holding the point.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) =>
			Engine.Hit(origin).Select(c => new RaycastHit2D { collider = c }).ToArray();
	}

	/// <summary>The camera maps screen to world 1:1.</summary>
	public class Camera : Behaviour
	{
		public static Camera main { get; } = new Camera();
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
	}
}
