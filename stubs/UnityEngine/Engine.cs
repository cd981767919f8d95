/*
 * Stand-in for the Unity engine's values, assets and frame loop; it is not Unity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public override string ToString() => FormattableString.Invariant($"({x:0.###}, {y:0.###}, {z:0.###})");
    }

    /// <summary>
    /// This stub keeps the Euler angles exactly as given. In Unity, a Quaternion stores the
    /// rotation, and eulerAngles is computed from it in the range 0 to 360.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        OSXEditor,
        LinuxEditor,
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer,
        Android,
    }

    // Settable here so that a host or a test can point them.
    public static class Application
    {
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// Defaults to LinuxPlayer here, so PlatformSupportsSaving is true. Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Here this only sets the flag that Host's loop reads. Unity closes the player, and
        /// ignores the call in the editor.
        /// </summary>
        public static void Quit() => EngineLoop.Quitting = true;
    }

    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineLoop.sPressed.Contains(key);
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) => (this.width, this.height) = (width, height);

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>
        /// Here this checks only the PNG signature and takes width and height from the header,
        /// without decoding any pixels. Unity's LoadImage decodes PNG or JPG data.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Material : Object
    {
        public Texture2D mainTexture;
    }

    public class MeshRenderer : Component
    {
        public Material material { get; } = new Material();
    }

    // Not a Unity API. A frame runs the pending Awake of the active behaviours, then Start, then Update.
    public static class EngineLoop
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>();

        public static bool Quitting { get; internal set; }

        public static void Reset()
        {
            Objects.Clear();
            sPressed.Clear();
            Quitting = false;
        }

        public static void Press(KeyCode key) => sPressed.Add(key);

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (GameObject root in Objects.Where(o => o.transform.parent == null).ToList())
            {
                Wake(root);
            }
            List<MonoBehaviour> behaviours = Active(Objects);
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.mStarted && IsActive(b)))
            {
                behaviour.mStarted = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.mStarted && IsActive(b)))
            {
                Send(behaviour, "Update");
            }
            sPressed.Clear();
        }

        internal static void Wake(GameObject root)
        {
            foreach (MonoBehaviour behaviour in Active(root.transform.GetComponentsInChildren<Transform>().Select(t => t.gameObject)))
            {
                if (!behaviour.mAwoken && IsActive(behaviour))
                {
                    behaviour.mAwoken = true;
                    Send(behaviour, "Awake");
                }
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static bool IsActive(MonoBehaviour behaviour) => Objects.Contains(behaviour.gameObject) && behaviour.gameObject.activeInHierarchy;

        private static List<MonoBehaviour> Active(IEnumerable<GameObject> objects) =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.mComponents.OfType<MonoBehaviour>()).ToList();
    }
}
