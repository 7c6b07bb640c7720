using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it consistent across screens of different sizes. It's usually used to display the 3D world behind the GUI and make it fit the GUI no matter the resolution or aspect ratio.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;

		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen points are turned into 0..1 viewport fractions; y starts at the bottom, so
			// the bottom-right corner gives the rect's y and top minus bottom gives its height.
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			// Scaling the ortho size by the rect height keeps world units per pixel constant, e.g.
			// fullSize 1 and height 0.5 gives size 0.5.
			float size = fullSize * rect.height;

			// Only assigned on change so the camera is not dirtied every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
