// Stand-in for Unity's physics as the game uses it: rays from the camera hitting the nearest active
// BoxCollider on the mask's layers (axis-aligned boxes; rotation is not applied).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
		public Vector3 point;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
				{
					continue;
				}
				Vector3 scale = box.transform.lossyScale;
				Vector3 centre = box.transform.position + Vector3.Scale(box.center, scale);
				Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
				float distance;
				if (Hit(ray, centre, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)), out distance)
					&& distance <= maxDistance && (!found || distance < hitInfo.distance))
				{
					found = true;
					hitInfo.collider = box;
					hitInfo.distance = distance;
					hitInfo.point = ray.origin + ray.direction * distance;
				}
			}
			return found;
		}

		// Slab test of a ray against an axis-aligned box.
		static bool Hit(Ray ray, Vector3 centre, Vector3 half, out float distance)
		{
			// Because near starts at 0, a ray whose origin is inside a box hits it at distance 0,
			// whereas Unity's raycasts do not detect colliders the ray starts inside.
			float near = 0.0f;
			float far = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] c = { centre.x, centre.y, centre.z };
			float[] h = { half.x, half.y, half.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < c[i] - h[i] || o[i] > c[i] + h[i])
					{
						distance = 0.0f;
						return false;
					}
					continue;
				}
				float t1 = (c[i] - h[i] - o[i]) / d[i];
				float t2 = (c[i] + h[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}
	}
}
