/*
 * Loads a ParticleSettings asset at runtime by reading its fields one by one from the compiled
 * content stream.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Particle3DSample
{
    /// <summary>
    /// Custom type reader describes how to load the ParticleSettings asset
    /// type at runtime.
    /// </summary>
    public class ParticleSettingsReader : ContentTypeReader<ParticleSettings>
    {
        /// <summary>
        /// ContentReader reads sequentially, so these calls must follow the exact order and types
        /// in which the fields were serialized. A mismatch shifts every later value.
        /// existingInstance is ignored, and a new object is always returned.
        /// </summary>
        protected override ParticleSettings Read(ContentReader input,
                          ParticleSettings existingInstance)
        {
            // Read the values from the file.
            return new ParticleSettings
            {
                ParticleEffect = input.ReadObject<Microsoft.Xna.Framework.Graphics.Effect>(),
                TechniqueName = input.ReadString(),
                MaxParticles = input.ReadInt32(),
                Duration = input.ReadObject<TimeSpan>(),
                EmitterVelocitySensitivity = input.ReadSingle(),
                MinHorizontalVelocity = input.ReadSingle(),
                MaxHorizontalVelocity = input.ReadSingle(),
                MinVerticalVelocity = input.ReadSingle(),
                MaxVerticalVelocity = input.ReadSingle(),
                SourceBlend = input.ReadObject<Microsoft.Xna.Framework.Graphics.Blend>(),
                DestinationBlend = input.ReadObject<Microsoft.Xna.Framework.Graphics.Blend>(),
            };
        }
    }
}
