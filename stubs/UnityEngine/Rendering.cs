// Stand-in for the Unity engine's rendering and animation types (Sprite, Texture2D, Material, Font, renderers,
// TextMesh, Animator): nothing is drawn; most keep the values set on them so a test can read them.
namespace UnityEngine
{
    public enum TextureFormat { DXT1 }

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

    public class Font : Object { }

    public class Renderer : Component
    {
        Material materialField;
        bool ownMaterial;

        // As in Unity, the first read of material gives the renderer its own copy of the material set on it
        // (or of the default one), which lives on until it is destroyed.
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    Material shared = materialField;
                    materialField = shared == null ? new Material("Default-Material")
                        : new Material(shared.name + " (Instance)") { mainTextureScale = shared.mainTextureScale };
                    ownMaterial = true;
                }
                return materialField;
            }
            set { materialField = value; ownMaterial = false; }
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

        public void SetWidth(float start, float end) { }
        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public struct AnimatorStateInfo { }

    // There is no state machine: a trigger set changes nothing.
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
