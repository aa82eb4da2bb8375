/*
 * Base component for model-backed entities. It holds position, per-axis scale, uniform scale and
 * the world matrix pieces that subclasses rebuild. LoadContent(string) and Draw(view, projection)
 * take a model name and camera matrices. The versions here do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvoidAndAStar
{
    class Entity : DrawableGameComponent
    {
          #region Properties

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        protected Model model;

        public Matrix RotationMatrix
        {
            get { return rotationMatrix; }
        }

        public Matrix WorldMatrix
        {
            get { return worldMatrix; }
        }

        /// <summary>
        /// AnimatedEntity reads this once at load to scale its bounding radius.
        /// </summary>
        public float UniformScale
        {
            get { return uniformScale; }
            set { uniformScale = value; }
        }
        #endregion

        /// <summary>
        /// These stay at identity until a subclass Update rebuilds them from position and scale.
        /// </summary>
        protected Matrix worldMatrix = Matrix.Identity;
        protected Matrix scalingMatrix = Matrix.Identity;
        protected Matrix rotationMatrix = Matrix.Identity;
        protected Matrix translationMatrix = Matrix.Identity;

        protected Vector3 position = Vector3.Zero;
        protected Vector3 scale = Vector3.One;
        protected float uniformScale = 1.0f;

        public Entity(Game game)
            : base(game)
        {
        }

        public virtual void LoadContent(string modelFilename)
        {
        }

        public virtual void Draw(Matrix view, Matrix projection)
        {
        }

        public override void Update(GameTime gameTime)
        {
        }
    }
}
