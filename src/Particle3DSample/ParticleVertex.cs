using Microsoft.Xna.Framework;

namespace Particle3DSample
{
    /// <summary>
    /// One particle as it is drawn: where and when it was made, and how fast it moves.
    /// </summary>
    public struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public float Time;

        public ParticleVertex(Vector3 position, Vector3 velocity, float time)
        {
            Position = position;
            Velocity = velocity;
            Time = time;
        }
    }
}
