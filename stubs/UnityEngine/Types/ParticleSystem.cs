// Stand-in for Unity's ParticleSystem, Renderer and ParticleSystemRenderer: play state and sorting values; nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            isPlaying = false;
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
