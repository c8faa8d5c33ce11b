// Stand-in for UnityEngine's pointer input and ray casting (Input, Touch, TouchPhase, Camera, Ray, RaycastHit,
// Physics, Collider, BoxCollider). There is no screen nor geometry here: the host clicks a collider (UnityHost.Click,
// the stand-in's own), which makes Input.GetMouseButtonDown(0) true during the next frame and GetMouseButtonUp(0) in
// the frame after, and a ray cast in the first frame hits that collider. There are no touches (touchCount is 0).
// Camera.main is the first active camera tagged "MainCamera"; a camera maps screen points to world points as they are.
namespace UnityEngine
{
	public static partial class UnityHost
	{
		internal static Collider s_clickTarget;
		internal static int s_clickFrame = -1;

		// The mouse's button 0 goes down during the next frame, over the given collider.
		public static void Click(Collider target)
		{
			s_clickTarget = target;
			s_clickFrame = s_frameCount + 1;
		}
	}

	public static class Input
	{
		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && Time.frameCount == UnityHost.s_clickFrame;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && Time.frameCount == UnityHost.s_clickFrame + 1;
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentException("Index out of bounds.");
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Collider target = UnityHost.s_clickTarget;
			if (Time.frameCount != UnityHost.s_clickFrame || !target || !target.gameObject.activeInHierarchy)
				return false;
			hitInfo.collider = target;
			return true;
		}
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position, Vector3.forward);
		}
	}
}
