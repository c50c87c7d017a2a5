// Stand-in for the Unity engine: only the members the plug-in calls, with no renderer, physics or
// audio output behind them. Vector and rotation math hands on to System.Numerics.
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object;

    public class Component : Object
    {
        private Transform ownTransform;

        public Transform transform => this as Transform ?? (ownTransform ??= new Transform());
    }

    public class MonoBehaviour : Component;

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = new(0f, 0f, 0f, 1f);
    }

    public class Camera : Component;

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class AudioClip : Object;

    /// <summary>
    /// Keeps whether it plays; there is no sound output.
    /// </summary>
    public class AudioSource : Component
    {
        public float dopplerLevel = 1f;
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void UnPause() => isPlaying = true;
    }

    /// <summary>
    /// Keeps the parameter values it is given; there are no animations to drive.
    /// </summary>
    public class Animator : Component
    {
        public Dictionary<string, object> parameters { get; } = new();

        public void SetBool(string name, bool value) => parameters[name] = value;

        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    /// <summary>
    /// A bundle file lists the asset paths it holds, one a line; the assets themselves are blank.
    /// </summary>
    public class AssetBundle
    {
        private string[] assetPaths;

        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { assetPaths = File.ReadAllLines(path) } : null;

        public T LoadAsset<T>(string name) where T : Object, new() =>
            assetPaths.Contains(name) ? new T { name = Path.GetFileNameWithoutExtension(name) } : null;
    }

    public static class Time
    {
        /// <summary>
        /// Seconds since the last frame, set by the host's frame loop.
        /// </summary>
        public static float deltaTime { get; set; }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 up => new(0f, 1f, 0f);

        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;

        public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);

        public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => N.Quaternion.Lerp(a, b, Math.Clamp(t, 0f, 1f));

        /// <summary>
        /// The rotation that turns the z axis to forward and the y axis as near to upwards as it can.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = N.Vector3.Normalize(forward);
            var r = N.Vector3.Normalize(N.Vector3.Cross(upwards, f));
            var u = N.Vector3.Cross(f, r);
            return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0f, u.X, u.Y, u.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f));
        }

        public static implicit operator N.Quaternion(Quaternion q) => new(q.x, q.y, q.z, q.w);

        public static implicit operator Quaternion(N.Quaternion q) => new(q.X, q.Y, q.Z, q.W);
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Component
    {
        public float speed;
        public float stoppingDistance;
    }
}
