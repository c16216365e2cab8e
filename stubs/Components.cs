// Stand-in for the Unity engine: the built-in components that the scripts use. Lights light,
// renderers render and audio sources play nothing here; they keep what is set on them.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public struct LOD
    {
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        private LOD[] lods = new LOD[0];

        public LOD[] GetLODs()
        {
            return (LOD[])lods.Clone();
        }

        public void SetLODs(LOD[] lods)
        {
            this.lods = (LOD[])lods.Clone();
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// How many times any source has played, in place of the sound card.
        /// </summary>
        public static int playCount { get; set; }

        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1;
        public AudioClip clip { get; set; }

        public void Play()
        {
            playCount++;
        }
    }

    public class Collision
    {
        public Collision(Vector3 relativeVelocity)
        {
            this.relativeVelocity = relativeVelocity;
        }

        public Vector3 relativeVelocity { get; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }
}
