// Stand-in for Unity's runtime services: Time, Input (set by the host for one frame), Screen, Camera,
// Physics (the backdrop plane z = 0), RectTransformUtility, Application and Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds, while Unity's deltaTime is the measured time of the last frame.
        /// </summary>
        public static float deltaTime
        {
            get { return 0.02f; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }
    }

    public enum KeyCode
    {
        None,
        A,
        E,
        F,
        M,
        N,
        Q,
        S,
        W,
        Y,
        Z,
        Tab,
        Escape,
        LeftShift
    }

    public static class Input
    {
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] pressed = new bool[3];
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Set by the host.
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button)
        {
            return pressed[button];
        }

        public static bool GetMouseButton(int button)
        {
            return held[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        // The host's side: a press, a key or an axis lasts one frame; a button stays held until released.
        public static void SetMouseButton(int button, bool down)
        {
            pressed[button] = down && !held[button];
            held[button] = down;
        }

        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            Array.Clear(pressed, 0, pressed.Length);
            keys.Clear();
            axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held, 0, held.Length);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width
        {
            // Always 1920 by 1080 here; Unity reports the real window or display size.
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = Vector3.Normalize(direction);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        // The only collider is the backdrop, the plane z = 0.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (ray.direction.z == 0)
            {
                return false;
            }
            float distance = -ray.origin.z / ray.direction.z;
            if (distance < 0)
            {
                return false;
            }
            hit.point = ray.origin + ray.direction * distance;
            return true;
        }
    }

    // An orthographic camera at (0, 0, -10) looking along +z over the screen.
    public class Camera : Behaviour
    {
        private static Camera mainCamera;

        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            // Creates a camera when none is kept; Unity's Camera.main returns null when no enabled
            // camera is tagged MainCamera.
            get
            {
                if (mainCamera == null)
                {
                    GameObject go = new GameObject("Main Camera");
                    go.transform.position = new Vector3(0, 0, -10);
                    mainCamera = go.AddComponent<Camera>();
                }
                return mainCamera;
            }
        }

        /// <summary>
        /// Orthographic only and ignores the camera's rotation; Unity also supports perspective,
        /// using fieldOfView and z as the distance along the view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - Screen.width / 2f) * unit, eye.y + (position.y - Screen.height / 2f) * unit, eye.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.rotation * Vector3.forward);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Ignores the rectangle, flattens z to 0 and always returns true; Unity projects onto the
        /// rectangle's plane and returns false when the ray misses it.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = 0;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            localPoint = world - rect.position;
            return true;
        }
    }

    public static class Application
    {
        // Set by the host.
        public static string dataPath { get; set; }

        public static string persistentDataPath { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            EngineLoop.exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
    }
}
