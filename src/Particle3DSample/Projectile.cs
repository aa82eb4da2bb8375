using Microsoft.Xna.Framework;

namespace Particle3DSample
{
    /// <summary>
    /// A shot that flies along its direction, falling a little, leaves a particle trail, and
    /// explodes where its flight ends.
    /// </summary>
    public class Projectile
    {
        const float speed = 200;
        const float gravity = 20;
        const float lifespan = 1.5f;
        const float trailParticlesPerSecond = 200;
        const int numExplosionParticles = 30;
        const int numExplosionSmokeParticles = 50;

        ParticleSystem explosionParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleEmitter trailEmitter;

        Vector3 position;
        Vector3 velocity;
        float age;

        public Projectile(ParticleSystem explosionParticles,
                          ParticleSystem explosionSmokeParticles,
                          ParticleSystem projectileTrailParticles,
                          Vector3 position, Vector3 direction)
        {
            this.explosionParticles = explosionParticles;
            this.explosionSmokeParticles = explosionSmokeParticles;
            this.position = position;
            velocity = direction * speed;
            trailEmitter = new ParticleEmitter(projectileTrailParticles, trailParticlesPerSecond, position);
        }

        /// <summary>
        /// Moves the projectile on. Once its lifespan is over or it has fallen to the ground it
        /// explodes and returns false; it returns true while it flies.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            position += velocity * elapsedTime;
            velocity.Y -= gravity * elapsedTime;
            age += elapsedTime;

            trailEmitter.Update(gameTime, position);

            if (age > lifespan || position.Y < 0)
            {
                for (int i = 0; i < numExplosionParticles; i++)
                    explosionParticles.AddParticle(position, velocity);

                for (int i = 0; i < numExplosionSmokeParticles; i++)
                    explosionSmokeParticles.AddParticle(position, velocity);

                return false;
            }

            return true;
        }
    }
}
