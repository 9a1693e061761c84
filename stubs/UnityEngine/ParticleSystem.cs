// Stand-in for UnityEngine.ParticleSystem (Unity engine): holds its play state and start settings and emits nothing. Play
// and Stop reach the child systems too when asked; the main module writes through to its system, as Unity's does.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        public Color startColor = Color.white;
        public float startLifetime = 5f;

        public bool isPlaying { get { return playing; } }

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = true; }
        public void Stop(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false; }

        // Removes the live particles; the stand-in emits none, so there are none to remove.
        public void Clear(bool withChildren = true) { }
    }
}
