/*
 * Letterboxes or pillarboxes the camera's viewport to show targetAspect, recomputing the
 * normalized rect at Start and before each render so window resizes are picked up.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AspectRatioController : MonoBehaviour
{
	[Header("Target Aspect Ratio")]
	public float targetAspect = 16.0f / 9.0f;

	private void Start()
	{
		AdjustCamera();
	}

	private void AdjustCamera()
	{
		float windowAspect = (float)Screen.width / Screen.height;

		// Example: a 4:3 window against 16:9 gives 1.333 / 1.778 = 0.75, so the rect is full
		// width, 0.75 high and starts at y 0.125.
		float scaleHeight = windowAspect / targetAspect;

		Camera camera = GetComponent<Camera>();

		if (scaleHeight < 1.0f)
		{
			Rect rect = camera.rect;

			rect.width = 1.0f;
			rect.height = scaleHeight;
			rect.x = 0;
			rect.y = (1.0f - scaleHeight) / 2.0f;

			camera.rect = rect;
		}
		else
		{
			float scaleWidth = 1.0f / scaleHeight;

			Rect rect = camera.rect;

			rect.width = scaleWidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scaleWidth) / 2.0f;
			rect.y = 0;

			camera.rect = rect;
		}
	}

	private void OnPreRender()
	{
		AdjustCamera();
	}
}
