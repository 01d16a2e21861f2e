// Stand-in of the Unity engine, written for this project's calls: Camera (orthographic projection only, draws nothing).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture { get; set; }

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		public void Render()
		{
		}

		// Viewport: x, y from 0 to 1 across the view; z = distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(p.x / (orthographicSize * aspect) * 0.5f + 0.5f, p.y / orthographicSize * 0.5f + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(pos.x / pixelWidth, pos.y / pixelHeight, 0.3f));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}
	}
}
