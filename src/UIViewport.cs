/*
 * Crops this camera to the screen region between two world-space marker transforms, as seen by a
 * source camera, and keeps it updated every LateUpdate. Start caches the attached camera and falls
 * back to the main camera as the source. LateUpdate projects both markers to screen points, turns
 * them into a normalized viewport rect and scales the orthographic size by that rect's height.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it sized and positioned to fit the specified transform.
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    /// <summary>
    /// Source camera should be specified -- the one rendering the scene you want displayed at this level.
    /// If the source camera is also orthographic, you shouldn't need to do anything else.
    /// </summary>

    public Camera sourceCamera;

    /// <summary>
    /// Top-left and bottom-right corners define the crop region, in world coordinates.
    /// If the value is empty, the main camera's screen size in world space will be used.
    /// </summary>

    public Transform topLeft, bottomRight;

    /// <summary>
    /// By default the result of world coordinates will be used for orthographic cameras.
    /// If you would like something other than that, specify the full size manually.
    /// </summary>

    public float fullSize = 1f;

    /// <summary>
    /// Attached camera, cached in Start; LateUpdate relies on Start having run first.
    /// </summary>
    Camera mCam;

    void Start()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 topLeftPoint = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 bottomRightPoint = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Viewport origin is bottom-left, so y comes from the bottom-right marker. Example: on
            // a 1000x500 screen, topLeft at (100,400) and bottomRight at (600,150) give x 0.1, y
            // 0.3, width 0.5, height 0.5.
            Rect rect = new Rect(topLeftPoint.x / Screen.width,
                                 bottomRightPoint.y / Screen.height,
                                 (bottomRightPoint.x - topLeftPoint.x) / Screen.width,
                                 (topLeftPoint.y - bottomRightPoint.y) / Screen.height);

            // With fullSize 1 and a region half the screen tall, the orthographic size becomes
            // 0.5.
            float fs = fullSize * rect.height;

            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != fs) mCam.orthographicSize = fs;
        }
    }
}
