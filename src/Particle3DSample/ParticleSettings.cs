using System;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Settings of one particle system, as ParticleSettingsReader loads them.
    /// </summary>
    public class ParticleSettings
    {
        public Effect ParticleEffect;
        public string TechniqueName;
        public int MaxParticles;
        public TimeSpan Duration;

        // How much of the emitter's velocity a new particle takes on.
        public float EmitterVelocitySensitivity;

        // Ranges of the random velocity that each new particle gets on top of it.
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        public Blend SourceBlend;
        public Blend DestinationBlend;
    }
}
