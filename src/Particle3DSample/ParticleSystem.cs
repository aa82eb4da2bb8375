using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Keeps the particles of one kind, oldest first, retires them once they are older than the
    /// settings' Duration, and draws the live ones as points.
    /// </summary>
    public class ParticleSystem : DrawableGameComponent
    {
        static Random random = new Random();

        ContentManager content;
        string settingsName;
        ParticleSettings settings;
        Effect particleEffect;
        internal List<ParticleVertex> particles = new List<ParticleVertex>();

        // Seconds since the system started; each particle keeps the time it was added.
        float currentTime;

        Matrix view = Matrix.Identity;
        Matrix projection = Matrix.Identity;

        public ParticleSystem(Game game, ContentManager content, string settingsName)
            : base(game)
        {
            this.content = content;
            this.settingsName = settingsName;
        }

        protected override void LoadContent()
        {
            settings = content.Load<ParticleSettings>(settingsName);
            particleEffect = settings.ParticleEffect;
            particleEffect.CurrentTechnique = particleEffect.Techniques[settings.TechniqueName];
        }

        /// <summary>
        /// Moves the clock on and retires the particles that have lived for Duration.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            float duration = (float)settings.Duration.TotalSeconds;
            int retired = 0;
            while (retired < particles.Count && currentTime - particles[retired].Time >= duration)
                retired++;
            particles.RemoveRange(0, retired);
        }

        /// <summary>
        /// Adds a particle that takes on the emitter's velocity, scaled by
        /// EmitterVelocitySensitivity, plus a random one; it is dropped when MaxParticles are alive.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particles.Count >= settings.MaxParticles)
                return;

            velocity *= settings.EmitterVelocitySensitivity;

            // A random speed in a random direction in the ground plane, and a random upward one.
            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            particles.Add(new ParticleVertex(position, velocity, currentTime));
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        public override void Draw(GameTime gameTime)
        {
            if (particles.Count == 0)
                return;

            GraphicsDevice.RenderState.SourceBlend = settings.SourceBlend;
            GraphicsDevice.RenderState.DestinationBlend = settings.DestinationBlend;

            particleEffect.Parameters["View"].SetValue(view);
            particleEffect.Parameters["Projection"].SetValue(projection);
            particleEffect.Parameters["CurrentTime"].SetValue(currentTime);
            particleEffect.Parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);

            particleEffect.Begin();
            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, particles.ToArray(), 0, particles.Count);
                pass.End();
            }
            particleEffect.End();
        }
    }
}
