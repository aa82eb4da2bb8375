/*
 * Checks the particle code against the settings assets that ship in Content, loading each one
 * through the content pipeline. NewGame gives a game whose content root is set, and LoadSystem
 * builds and initializes a particle system from a named asset. Each test makes fresh systems, so
 * no particles carry over between tests. The tests cover how settings are read, how particle
 * velocity and lifetime work, how an emitter spaces its particles, and where a projectile's flight
 * ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Particle3DSample;
using Xunit;

namespace AvoidAndAStar.Tests
{
    /// <summary>
    /// The particle code, on the settings assets that the game ships.
    /// </summary>
    public class ParticleTests
    {
        /// <summary>
        /// One 60th of a second of game time, used by the projectile test to step its flight and
        /// count frames.
        /// </summary>
        static readonly GameTime frame = new GameTime(TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));

        static Game NewGame()
        {
            Game game = new Game();
            // Asset names passed to Load resolve under this root.
            game.Content.RootDirectory = "Content";
            return game;
        }

        static ParticleSystem LoadSystem(string settingsName)
        {
            Game game = NewGame();
            ParticleSystem system = new ParticleSystem(game, game.Content, settingsName);
            // The system is initialized before it is returned, so tests can add and update
            // particles straight away.
            system.Initialize();
            return system;
        }

        [Fact]
        public void SettingsAreReadFromTheShippedAssetThroughTheReader()
        {
            // The expected values below are the ones stored in the shipped asset.
            ParticleSettings settings = NewGame().Content.Load<ParticleSettings>("SmokePlumeSettings");

            Assert.NotNull(settings.ParticleEffect);
            Assert.Equal("Particles", settings.TechniqueName);
            Assert.Equal(700, settings.MaxParticles);
            Assert.Equal(TimeSpan.FromSeconds(10), settings.Duration);
            Assert.Equal(15, settings.MaxHorizontalVelocity);
            Assert.Equal(10, settings.MinVerticalVelocity);
            Assert.Equal(20, settings.MaxVerticalVelocity);
            Assert.Equal(Blend.SourceAlpha, settings.SourceBlend);
            Assert.Equal(Blend.InverseSourceAlpha, settings.DestinationBlend);
        }

        [Fact]
        public void ParticlesGetTheirVelocityRetireAfterDurationAndAFullSystemDropsNewOnes()
        {
            // ExplosionSettings: at most 100 particles living 2 s; the emitter's velocity counts
            // in full, plus 20 to 30 across the ground and -20 to 20 upward.
            ParticleSystem system = LoadSystem("ExplosionSettings");
            // 150 adds against a cap of 100, so the last 50 should be dropped.
            for (int i = 0; i < 150; i++)
                system.AddParticle(Vector3.Zero, new Vector3(100, 0, 0));
            Assert.Equal(100, system.particles.Count);
            foreach (ParticleVertex particle in system.particles)
            {
                // Removing the emitter's 100 on X leaves only the random part, whose length across
                // the ground must be between 20 and 30.
                float x = particle.Velocity.X - 100;
                float z = particle.Velocity.Z;
                Assert.InRange((float)Math.Sqrt(x * x + z * z), 19.99f, 30.01f);
                Assert.InRange(particle.Velocity.Y, -20, 20);
            }

            // At 1.5 s the particles are still within their 2 s life.
            system.Update(new GameTime(TimeSpan.FromSeconds(1.5)));
            Assert.Equal(100, system.particles.Count);
            // Another 0.5 s brings the total to 2 s, so every particle retires.
            system.Update(new GameTime(TimeSpan.FromSeconds(0.5)));
            Assert.Empty(system.particles);
        }

        [Fact]
        public void EmitterSpreadsParticlesAlongItsPathAtItsRate()
        {
            ParticleSystem system = LoadSystem("ProjectileTrailSettings");
            ParticleEmitter emitter = new ParticleEmitter(system, 20, Vector3.Zero);

            // Uneven frames, 1 s in all, along X at 100 units a second.
            float[] frameSeconds = { 0.33f, 0.12f, 0.4f, 0.15f };
            // The emitter is given positions 33, 45, 85 and 100 in turn, so a system that spaces
            // by path length gives the same result as one that spaces by time.
            float travelled = 0;
            foreach (float seconds in frameSeconds)
            {
                travelled += 100 * seconds;
                emitter.Update(new GameTime(TimeSpan.FromSeconds(seconds)), new Vector3(travelled, 0, 0));
            }

            // One particle each 0.05 s, so one each 5 units of the path.
            Assert.InRange(system.particles.Count, 19, 20);
            // 20 particles a second over 100 units puts particle i at X = 5 * (i + 1): 5, 10, ...
            // 100.
            for (int i = 0; i < system.particles.Count; i++)
                Assert.Equal(5 * (i + 1), system.particles[i].Position.X, 2);
        }

        [Fact]
        public void ProjectileLeavesATrailAndExplodesWhereItsFlightEnds()
        {
            // From 30 up it flies its whole 1.5 s; from 5 up it falls to the ground first.
            foreach (float height in new float[] { 30, 5 })
            {
                ParticleSystem explosion = LoadSystem("ExplosionSettings");
                ParticleSystem smoke = LoadSystem("ExplosionSmokeSettings");
                ParticleSystem trail = LoadSystem("ProjectileTrailSettings");
                Projectile projectile = new Projectile(explosion, smoke, trail, new Vector3(0, height, 0), Vector3.UnitX);

                int frames = 0;
                // Update returns true while the projectile is flying, so the loop counts its
                // frames.
                while (projectile.Update(frame))
                {
                    frames++;
                    Assert.Empty(explosion.particles);
                }

                // At 1/60 s a frame, a 1.5 s flight is 90 frames; from 5 up, the ground ends the
                // flight at roughly 40 to 44 frames.
                Assert.InRange(frames, height == 30 ? 88 : 40, height == 30 ? 91 : 44);
                Assert.NotEmpty(trail.particles);
                Assert.Equal(30, explosion.particles.Count);
                Assert.Equal(50, smoke.particles.Count);
                // 200 units a second along X for the frames it flew.
                Assert.Equal(200f * (frames + 1) / 60, explosion.particles[0].Position.X, 0);
            }
        }
    }
}
