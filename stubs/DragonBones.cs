// Plain stand-in for the DragonBones Unity runtime: the factory builds an armature GameObject whose animation keeps the
// state it is set to (last clip played) and plays nothing. There is no skeleton data here, so every clip lasts
// AnimationData.DefaultDuration seconds unless a test sets animations[name].duration. No DragonBones.Transform is
// declared: DragonBehaviour's UnityEngine Transform fields would become ambiguous.
using System.Collections.Generic;

namespace DragonBones
{
    public class UnityFactory
    {
        public static UnityFactory factory { get; private set; } = new UnityFactory();

        private readonly List<string> dragonBonesData = new List<string>();

        public void LoadDragonBonesData(string dragonBonesJSONPath, string name = null, float scale = 0.01f)
        {
            dragonBonesData.Add(dragonBonesJSONPath);
        }

        public void LoadTextureAtlasData(string textureAtlasJSONPath, string name = null, float scale = 0.0f, bool isUGUI = false)
        {
        }

        // Like the runtime, nothing can be built before skeleton data was loaded.
        public UnityArmatureComponent BuildArmatureComponent(string armatureName)
        {
            if (dragonBonesData.Count == 0)
            {
                UnityEngine.Debug.LogError("No armature data: " + armatureName);
                return null;
            }
            var go = new UnityEngine.GameObject(armatureName);
            return go.AddComponent<UnityArmatureComponent>();
        }

        internal static void Reset()
        {
            factory = new UnityFactory();
        }
    }

    public class UnityArmatureComponent : UnityEngine.MonoBehaviour
    {
        public readonly Animation animation = new Animation();

        public void Dispose(bool disposeProxy = true)
        {
            animation.Stop(null);
            if (disposeProxy)
                Destroy(gameObject);
        }
    }

    public class Animation
    {
        public readonly AnimationMap animations = new AnimationMap();
        public string lastAnimationName { get; private set; } = string.Empty;

        public void Play(string animationName = null, int playTimes = -1)
        {
            if (!string.IsNullOrEmpty(animationName))
                lastAnimationName = animationName;
        }

        public void Stop(string animationName)
        {
        }
    }

    public class AnimationData
    {
        public const float DefaultDuration = 1f;

        public string name;
        public float duration = DefaultDuration; // seconds
    }

    // The clips by name; a clip asked for that is not there yet is made with the default duration.
    public class AnimationMap : Dictionary<string, AnimationData>
    {
        public new AnimationData this[string name]
        {
            get
            {
                AnimationData data;
                if (!TryGetValue(name, out data))
                {
                    data = new AnimationData { name = name };
                    Add(name, data);
                }
                return data;
            }
            set { base[name] = value; }
        }
    }
}
