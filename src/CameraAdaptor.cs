/*
 * Fits the camera viewport to DefaultAspect once at start. It shrinks the viewport rectangle
 * symmetrically so the rendered area keeps that aspect on screens with a different one.
 */
using Assets.scripts.Kernel.Common;
using UnityEngine;

public class CameraAdaptor: JigsawBehaviour
{
    private const float Tolerance = 0.0001f;
    private const float DefaultBaseValueForWidthAndHeight = 1f;  
    private const float DefaultDepthForCalculation = 2f; 

    public float DefaultAspect = 16f / 9f;
    private float _currentAspect;

    private void Start()
    {
        var newViewportAspect = (float)Screen.width / Screen.height;
        // _currentAspect starts at 0, so this runs on the first Start.
        if (Mathf.Abs(newViewportAspect - _currentAspect) > Tolerance)
        {
            // This is the screen aspect divided by the target: 1280x800 gives 1.6 / 1.778 = 0.9,
            // and a 2:1 screen gives 1.125.
            var newScaleHeight = newViewportAspect / DefaultAspect;
            var attachedToCamera = GetCamera();
            attachedToCamera.rect = ComputeViewportRect(attachedToCamera, newScaleHeight);
            _currentAspect = newViewportAspect;
        }
    }


    private static Rect ComputeViewportRect(Camera targetCamera, float scaleHeight)
    {
        var viewportRect = targetCamera.rect;

        //if height of the viewport is less than 1 (e.g. 1280x800) perform *1/aspect adaption - means horizontal field of view 
        if (scaleHeight < DefaultBaseValueForWidthAndHeight)
        {
            viewportRect.width = DefaultBaseValueForWidthAndHeight;
            // For 0.9 the viewport spans the full width and 0.9 of the height, centred with y =
            // 0.05.
            viewportRect.height = scaleHeight;
            viewportRect.x = 0;
            viewportRect.y = (DefaultBaseValueForWidthAndHeight - scaleHeight) / 2f;
        }
        else //adding black bars according defaultAspect
        {
            var scalewidth = DefaultBaseValueForWidthAndHeight / scaleHeight;
            // For 1.125 the width becomes 1 / 1.125 = 0.889, centred with x = 0.056.
            viewportRect.width = scalewidth;
            viewportRect.height = DefaultBaseValueForWidthAndHeight;
            viewportRect.x = (DefaultBaseValueForWidthAndHeight - scalewidth) / 2f;
            viewportRect.y = 0;
        }
        return viewportRect;
    }

    private Camera GetCamera()
    {
        return GetComponent<Camera>();
    }
}
