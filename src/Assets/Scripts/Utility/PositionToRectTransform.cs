/*
 * Places this object at the target RectTransform's on-screen position shifted by an offset in
 * viewport units, where x and y are fractions of the view and z is distance from the camera.
 */
using UnityEngine;

public class PositionToRectTransform : MonoBehaviour
{
    public Camera cameraToUse;
    public RectTransform positionTarget;
    public Vector3 offsetInViewportCoordinates;

    public void PositionToTarget()
    {
        Vector3 viewportBasePosition = cameraToUse.WorldToViewportPoint(positionTarget.position);

        Vector3 newWorldPosition = new Vector3(
                    viewportBasePosition.x + offsetInViewportCoordinates.x,
                    viewportBasePosition.y + offsetInViewportCoordinates.y,
                    viewportBasePosition.z + offsetInViewportCoordinates.z
            );

        transform.position = cameraToUse.ViewportToWorldPoint(newWorldPosition);
    }


}
