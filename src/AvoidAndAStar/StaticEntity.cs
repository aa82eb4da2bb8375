/*
 * Loads a model through the game's content manager and draws each mesh at the entity's scale and
 * position. Draw uses the world matrix that Update last built, so a change of scale or position
 * shows only after Update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvoidAndAStar
{
    /// <summary>
    /// A plain model drawn with its scale at its position.
    /// </summary>
    class StaticEntity : Entity
    {
        public StaticEntity(Game game)
            : base(game)
        {
        }

        public override void LoadContent(string modelFilename)
        {
            model = Game.Content.Load<Model>(modelFilename);
        }

        public override void Update(GameTime gameTime)
        {
            scalingMatrix = Matrix.CreateScale(scale);
            translationMatrix = Matrix.CreateTranslation(position);
            // Scaling comes first, so the model grows about its own origin and the scale does not
            // move it.
            worldMatrix = scalingMatrix * translationMatrix;
        }

        public override void Draw(Matrix view, Matrix projection)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            // Each mesh's bone transform places it within the model; at 510 it is applied before
            // the world matrix.
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * worldMatrix;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                }
                mesh.Draw();
            }
        }
    }
}
