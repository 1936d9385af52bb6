// Stand-in for the Unity engine's assets and render components: plain holders of their data, no
// renderer. Sprites, textures and materials made by the host are blank placeholders with a name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Vector2 GetTextureOffset(string property) => offsets.TryGetValue(property, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureOffset(string property, Vector2 offset) => offsets[property] = offset;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        /// <summary>
        /// This is an empty body. Unity recomputes the normals from the triangles here.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Collider : Component { }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluates its keys with straight lines between them, holding the end values beyond them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// This evaluates with straight lines between keys. Unity evaluates a curve through the key
        /// tangents, so in-between values differ.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public delegate void AndroidJavaRunnable();

    /// <summary>Stand-in for the phone's activity and its window, the only Java objects the app reaches.</summary>
    public class AndroidJavaObject
    {
        internal static readonly AndroidJavaObject activity = new AndroidJavaObject();
        /// <summary>The activity's window; its flags are what addFlags and clearFlags change.</summary>
        public static readonly AndroidJavaObject window = new AndroidJavaObject();
        public int flags;

        public void Call(string method, params object[] args)
        {
            switch (method)
            {
                case "runOnUiThread": ((AndroidJavaRunnable)args[0])(); break;
                case "addFlags": flags |= (int)args[0]; break;
                case "clearFlags": flags &= ~(int)args[0]; break;
            }
        }

        public T Call<T>(string method, params object[] args) => method == "getWindow" && this == activity ? (T)(object)window : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public T GetStatic<T>(string field)
        {
            switch (className + "." + field)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity": return (T)(object)activity;
                case "android.view.WindowManager$LayoutParams.FLAG_FULLSCREEN": return (T)(object)0x400;
                case "android.view.WindowManager$LayoutParams.FLAG_FORCE_NOT_FULLSCREEN": return (T)(object)0x800;
                default: return default;
            }
        }
    }
}
