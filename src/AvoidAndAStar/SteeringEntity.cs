using Microsoft.Xna.Framework;

namespace AvoidAndAStar
{
    /// <summary>
    /// An animated unit moved by its SteeringBehaviors. Its velocity is in units a frame.
    /// </summary>
    class SteeringEntity : AnimatedEntity
    {
        SteeringBehaviors steeringBehavior;
        Vector3 velocity = Vector3.Zero;
        float maxSpeed = 2;

        public SteeringEntity(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Made once the model is loaded, since it reads the bounding sphere.
        /// </summary>
        public SteeringBehaviors SteeringBehavior
        {
            get { return steeringBehavior; }
        }

        public float MaxSpeed
        {
            get { return maxSpeed; }
            set { maxSpeed = value; }
        }

        public Vector3 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public override void LoadContent(string modelFilename)
        {
            base.LoadContent(modelFilename);
            steeringBehavior = new SteeringBehaviors(this);
        }

        /// <summary>
        /// Adds the steering force to the velocity, keeps it within MaxSpeed, moves, and turns to
        /// face the way it moves.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            velocity += steeringBehavior.Calculate();
            if (velocity.Length() > maxSpeed)
                velocity = Vector3.Normalize(velocity) * maxSpeed;

            position += velocity;
            if (velocity != Vector3.Zero)
                forward = Vector3.Normalize(velocity);

            base.Update(gameTime);
        }

        /// <summary>
        /// True within 2 units of the destination, where Seek stops.
        /// </summary>
        public bool IsGoalReached()
        {
            return Vector3.Distance(position, steeringBehavior.Destination) <= 2;
        }
    }
}
