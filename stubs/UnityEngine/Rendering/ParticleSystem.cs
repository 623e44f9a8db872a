// Stand-in for UnityEngine.ParticleSystem (no simulation: a play flag and the particle list it is given).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float angularVelocity;
            public float remainingLifetime;
        }

        [NonSerialized] bool playing;
        [NonSerialized] readonly List<Particle> particles = new List<Particle>();

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }

        // Particles whose remaining lifetime is zero or less are dropped, as Unity kills them.
        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++)
                if (buffer[i].remainingLifetime > 0f) particles.Add(buffer[i]);
        }
    }
}
