/*
 * Each late frame, projects two corner markers through a source camera into screen space and fits
 * this camera's normalized viewport between them, scaling orthographic size by the viewport height
 * so the view keeps its world scale.
 */
using UnityEngine;

/// <summary>
/// UIViewport is a convenience script that makes it easy to shrink or grow the camera's viewport rectangle.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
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
        //此处要写成如下形式，而不能在开始直接就赋值，因为不知道Camera出现(Awake)的顺序
        mCam = GetComponent<Camera>();

        if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Screen y grows upward, so the bottom-right marker gives the bottom edge; e.g. on
			// 1000x500 with tl (100,400) and br (600,100) the rect is (0.1, 0.2, 0.5, 0.6).
			Rect rect = new Rect(
			    tl.x / Screen.width,
			    br.y / Screen.height,
			    (br.x - tl.x) / Screen.width,
			    (tl.y - br.y) / Screen.height);
			
			float size = fullSize * rect.height;
			
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
