/*
 * Draws a tank model and, while a target is locked, fires a projectile about once a second from
 * the cannon toward the target. The constructor creates three particle systems for explosions,
 * smoke and trails and adds them to the game's components. Load must run before Draw because Draw
 * needs the model and the bone array. Draw also handles firing, hands camera matrices to the
 * particle systems and advances projectiles. So projectiles move only when Draw is called.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Particle3DSample;

namespace AvoidAndAStar
{
    class Tank
    {
        #region Fields
        Model tankModel;

        // bone tags
        ModelBone leftBackWheelBone;
        ModelBone rightBackWheelBone;
        ModelBone leftFrontWheelBone;
        ModelBone rightFrontWheelBone;
        ModelBone leftSteerBone;
        ModelBone rightSteerBone;
        ModelBone turretBone;
        ModelBone cannonBone;
        ModelBone hatchBone;

        // matrices hold transforms for animation
        Matrix leftBackWheelTransform;
        Matrix rightBackWheelTransform;
        Matrix leftFrontWheelTransform;
        Matrix rightFrontWheelTransform;
        Matrix leftSteerTransform;
        Matrix rightSteerTransform;
        Matrix turretTransform;
        Matrix cannonTransform;
        Matrix hatchTransform;
        /// <summary>
        /// Sized to the bone count in Load and refilled with absolute transforms on every Draw.
        /// </summary>
        Matrix[] boneTransforms;

        float wheelRotationValue;
        float steerRotationValue;
        float turretRotationValue;
        float cannonRotationValue;
        float hatchRotationValue;

        Vector3 position;
        float uniformScale = 1.0f;

        /// <summary>
        /// A non-null target is the only thing that makes Draw fire.
        /// </summary>
        Entity lockedTarget;
        float currentAngle;

        ParticleSystem explosionParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleSystem projectileTrailParticles;
        #endregion

        #region Properties
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float CurrentAngle
        {
            get { return currentAngle; }
            set { currentAngle = value; }
        }

        public Entity LockedTarget
        {
            get { return lockedTarget; }
            set { lockedTarget = value; }
        }

        public float UniformScale
        {
            get { return uniformScale; }
            set { uniformScale = value; }
        }

        public float WheelRotation
        {
            get { return wheelRotationValue; }
            set { wheelRotationValue = value; }
        }

        public float SteerRotation
        {
            get { return steerRotationValue; }
            set { steerRotationValue = value; }
        }

        public float TurretRotation
        {
            get { return turretRotationValue; }
            set { turretRotationValue = value; }
        }

        public float CannonRotation
        {
            get { return cannonRotationValue; }
            set { cannonRotationValue = value; }
        }

        public float HatchRotation
        {
            get { return hatchRotationValue; }
            set { hatchRotationValue = value; }
        }
        #endregion

        TimeSpan timeToNextProjectile = TimeSpan.Zero;
        List<Projectile> projectiles = new List<Projectile>();

        /// <summary>
        /// Lower DrawOrder draws first, so smoke (200) is drawn before trails (300), then
        /// explosions (400).
        /// </summary>
        public Tank(Game game)
        {
            explosionParticles = new ParticleSystem(game, game.Content, "ExplosionSettings");
            explosionSmokeParticles = new ParticleSystem(game, game.Content, "ExplosionSmokeSettings");
            projectileTrailParticles = new ParticleSystem(game, game.Content, "ProjectileTrailSettings");
            explosionSmokeParticles.DrawOrder = 200;
            projectileTrailParticles.DrawOrder = 300;
            explosionParticles.DrawOrder = 400;
            explosionSmokeParticles.Initialize();
            projectileTrailParticles.Initialize();
            explosionParticles.Initialize();
            game.Components.Add(explosionParticles);
            game.Components.Add(explosionSmokeParticles);
            game.Components.Add(projectileTrailParticles);
            uniformScale = 1.0f;

        }


        public void Load(ContentManager content)
        {
            // Each bone name looked up below must exist in this model.
            tankModel = content.Load<Model>("tank");

            // lookup our individual bones
            leftBackWheelBone = tankModel.Bones["l_back_wheel_geo"];
            rightBackWheelBone = tankModel.Bones["r_back_wheel_geo"];
            leftFrontWheelBone = tankModel.Bones["l_front_wheel_geo"];
            rightFrontWheelBone = tankModel.Bones["r_front_wheel_geo"];
            leftSteerBone = tankModel.Bones["l_steer_geo"];
            rightSteerBone = tankModel.Bones["r_steer_geo"];
            turretBone = tankModel.Bones["turret_geo"];
            cannonBone = tankModel.Bones["canon_geo"];
            hatchBone = tankModel.Bones["hatch_geo"];

            // Store original transform matrix for each animating bone.
            leftBackWheelTransform = leftBackWheelBone.Transform;
            rightBackWheelTransform = rightBackWheelBone.Transform;
            leftFrontWheelTransform = leftFrontWheelBone.Transform;
            rightFrontWheelTransform = rightFrontWheelBone.Transform;
            leftSteerTransform = leftSteerBone.Transform;
            rightSteerTransform = rightSteerBone.Transform;
            turretTransform = turretBone.Transform;
            cannonTransform = cannonBone.Transform;
            hatchTransform = hatchBone.Transform;

            // Create an array large enough to hold the transform for each bone.
            boneTransforms = new Matrix[tankModel.Bones.Count];
        }

        public void Draw(GameTime gameTime, Matrix world, Matrix view, Matrix projection)
        {
            // The world matrix goes into the root bone, so the absolute transforms copied next
            // place every mesh in the world.
            tankModel.Root.Transform = world;
            tankModel.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in tankModel.Meshes)
            {
                // Every mesh effect is cast to BasicEffect, so the model's effects must be of that
                // type.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = boneTransforms[mesh.ParentBone.Index];
                    effect.View = view;
                    effect.Projection = projection;


                    effect.EnableDefaultLighting();
                }

                // draw!
                mesh.Draw();
            }
            // This combines only the cannon bone's own transform with world, not its parent bones.
            // Its translation and Forward set the muzzle point.
            cannonTransform = cannonBone.Transform * world;

            if (lockedTarget != null)
            {
                // Offsets scale with the tank. Example: uniformScale 0.5 gives yOffset 115 and
                // zOffset 300. The start is raised by yOffset and moved zOffset along the cannon's
                // -Forward.
                float yOffset = 230 * uniformScale;
                float zOffset = 600 * uniformScale;

                Vector3 projectileStartPosition = cannonTransform.Translation + new Vector3(0, yOffset, 0) + cannonTransform.Forward * -zOffset;
                // This aims from the tank's position, not the muzzle. If the target sits exactly
                // at Position, normalizing a zero vector gives NaN components.
                Vector3 projectileInitialVelocity = (LockedTarget.Position - Position);
                projectileInitialVelocity.Normalize();
                FireProjectiles(gameTime, projectileStartPosition, projectileInitialVelocity);
            }



            // Pass the camera matrices to each particle system.
            explosionParticles.SetCamera(view, projection);
            explosionSmokeParticles.SetCamera(view, projection);
            projectileTrailParticles.SetCamera(view, projection);

            // Runs after any new projectile is added, so a shot fired this frame also updates this
            // frame.
            UpdateProjectiles(gameTime);

        }

        /// <summary>
        /// Fires a projectile once a second; the timer runs only while a target is locked.
        /// </summary>
        void FireProjectiles(GameTime gameTime, Vector3 position, Vector3 direction)
        {
            // The timer starts at zero, so the first shot fires on the first locked frame. Adding
            // one second keeps any overshoot. Example: at -0.01 s it becomes 0.99 s.
            timeToNextProjectile -= gameTime.ElapsedGameTime;

            if (timeToNextProjectile <= TimeSpan.Zero)
            {
                projectiles.Add(new Projectile(explosionParticles,
                                               explosionSmokeParticles,
                                               projectileTrailParticles,
                                               position, direction));

                // Reset the time to the next projectile.
                timeToNextProjectile += TimeSpan.FromSeconds(1);
            }
        }

        void UpdateProjectiles(GameTime gameTime)
        {
            // Go through and update all of the projectiles. We
            // cannot use a normal foreach loop because we modify the
            // projectiles collection from the loop.
            for (int i = 0; i < projectiles.Count; i++)
            {
                if (!projectiles[i].Update(gameTime))
                {
                    // If Update returned false, the projectile has hit its
                    // target. Remove it from the collection.
                    projectiles.RemoveAt(i);
                    // After RemoveAt(i), the next projectile moves into index i. Stepping back
                    // makes the loop visit it.
                    i--;
                }
            }
        }


    }
}
