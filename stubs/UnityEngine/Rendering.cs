// Stand-in for the Unity engine's rendering and animation types (Sprite, Texture2D, Material, Font, renderers,
// TextMesh, Animator): nothing is drawn; each keeps the values set on it so a test can read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, DXT1 = 10 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        // Takes the size from a PNG header; anything else becomes Unity's 8x8 "missing image" texture.
        internal bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P'
                && data[2] == (byte)'N' && data[3] == (byte)'G';
            width = png ? BigEndian(data, 16) : 8;
            height = png ? BigEndian(data, 20) : 8;
            return png;
        }

        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
    }

    // A blank placeholder for art; a test names it to tell sprites apart.
    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite(texture.name) { texture = texture };
        }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(string name) { this.name = name; }

        public Vector2 mainTextureScale = new Vector2(1f, 1f);
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material materialField;

        // As in Unity, reading material never gives null: a renderer without one gets its own.
        public Material material
        {
            get { return materialField ?? (materialField = new Material("Default-Material")); }
            set { materialField = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public struct AnimatorStateInfo { }

    // Keeps the state asked for (Play) and the parameters and triggers set; there is no state machine.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        // Host: the last state passed to Play, and every trigger set, in order.
        public string PlayedState { get; private set; }
        public readonly List<string> Triggers = new List<string>();
        readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { PlayedState = stateName; }
        public void SetTrigger(string name) { Triggers.Add(name); }
        public void SetBool(string name, bool value) { Set(name, value); }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetInteger(string name, int value) { Set(name, value); }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get<float>(name); }

        void Set(string name, object value)
        {
            parameters.RemoveAll(p => p.Key == name);
            parameters.Add(new KeyValuePair<string, object>(name, value));
        }
        T Get<T>(string name)
        {
            foreach (var p in parameters) if (p.Key == name && p.Value is T v) return v;
            return default(T);
        }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
