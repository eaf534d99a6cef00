using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main camera access, the visible area on the zero plane and screen shake.
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
    public class Bounds
    {
        public float left;
        public float right;
        public float top;
        public float bottom;
        public float width;
        public float height;
        public float divider;

        public Bounds(Camera camera, float distance)
        {
            Vector3 bottomLeft = camera.ViewportToWorldPoint(new Vector3(0f, 0f, distance));
            Vector3 topRight = camera.ViewportToWorldPoint(new Vector3(1f, 1f, distance));
            left = bottomLeft.x;
            bottom = bottomLeft.y;
            right = topRight.x;
            top = topRight.y;
            width = right - left;
            height = top - bottom;
            divider = Mathf.Sqrt(width * width + height * height);
        }
    }

    public static float Rumble;

    public Camera BackgroundCamera;

    private Bounds cameraBounds;
    private Vector3 restPosition;
    private List<Pulse> shakes = new List<Pulse>();

    public static Camera MainCamera
    {
        get { return Camera.main; }
    }

    public static float Distance
    {
        get { return Mathf.Abs(MainCamera.transform.position.z); }
    }

    public static Bounds CameraBounds
    {
        get { return Instance.bounds; }
    }

    public static Vector2 ZeroPlane
    {
        get { return new Vector2(CameraBounds.width / 2f, CameraBounds.height / 2f); }
    }

    public Bounds bounds
    {
        get
        {
            if (cameraBounds == null)
                cameraBounds = new Bounds(MainCamera, Distance);
            return cameraBounds;
        }
    }

    public static bool PointIsOnScreen(Vector3 point)
    {
        Bounds b = CameraBounds;
        return point.x >= b.left && point.x <= b.right && point.y >= b.bottom && point.y <= b.top;
    }

    public static bool IsPointInCameraView(Vector3 point)
    {
        Vector3 viewportPoint = MainCamera.WorldToViewportPoint(point);
        return viewportPoint.z > 0f && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
    }

    public static void ScreenShake(Vector3 position, float amount, float duration)
    {
        ScreenShake(position, null, amount, duration);
    }

    public static void ScreenShake(Vector3 position, AnimationCurve curve, float amount, float duration)
    {
        if (Instance == null)
            return;
        Instance.shakes.Add(new Pulse(duration, curve, amount, false));
    }

    private void Awake()
    {
        restPosition = transform.localPosition;
    }

    private void LateUpdate()
    {
        // Bounds are measured from the resting camera, before any shake moves it.
        if (cameraBounds == null)
            cameraBounds = new Bounds(MainCamera, Distance);
        float magnitude = Rumble;
        for (int i = shakes.Count - 1; i >= 0; i--)
        {
            if (shakes[i].IsDone)
                shakes.RemoveAt(i);
            else
                magnitude += shakes[i].Value;
        }
        transform.localPosition = restPosition + new Vector3(Mathf.Sin(Time.time * 53f), Mathf.Sin(Time.time * 41f), 0f) * magnitude * 0.1f;
    }
}
