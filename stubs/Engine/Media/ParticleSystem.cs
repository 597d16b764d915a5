// Stand-in for UnityEngine.ParticleSystem (Unity's particle module): draws nothing; keeps whether it
// plays and the particles a script sets, which GetParticles hands back.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startSize { get; set; }
        }

        [NonSerialized] private Particle[] _particles = new Particle[0];
        [NonSerialized] private bool _playing;

        public bool isPlaying
        {
            get { return _playing; }
        }

        public void Play()
        {
            _playing = true;
        }

        /// <summary>
        /// Stop keeps the set particles and they never age; in Unity particles die at the end of
        /// their lifetime.
        /// </summary>
        public void Stop()
        {
            _playing = false;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            int count = Math.Max(0, Math.Min(size, particles.Length));
            _particles = new Particle[count];
            Array.Copy(particles, _particles, count);
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, Particles.Length);
            Array.Copy(Particles, particles, count);
            return count;
        }

        private Particle[] Particles
        {
            get { return _particles ?? (_particles = new Particle[0]); }
        }
    }
}
