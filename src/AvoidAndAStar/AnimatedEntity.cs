/*
 * Loads a skinned model, plays its animation clips and draws it, with an optional bounding sphere.
 * LoadContent must run first: it loads the model, requires skinning data in its Tag, starts the
 * "Run" clip and builds the bounding sphere. The sphere comes from mesh vertices that are moved by
 * their bones' absolute transforms. Update builds the world matrix from scale, facing direction
 * and position, then advances the animation with it. Draw sends the resulting skin transforms to
 * each mesh effect. Vertex extraction runs in three steps: per mesh, then per part (filtered by a
 * "collide" annotation), then the part's vertex data.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SkinnedModel;

namespace AvoidAndAStar
{
    class AnimatedEntity : Entity
    {
        #region Fields
        protected AnimationPlayer animController;
        protected SkinningData skinningData;

        /// <summary>
        /// Facing direction in world space, +Z by default. Update builds the rotation from it, so
        /// it must be non-zero and not parallel to Vector3.Up.
        /// </summary>
        protected Vector3 forward = Vector3.UnitZ;
        protected Vector3 right = Vector3.UnitX;

        /// <summary>
        /// The radius is fixed at load. Update and Draw move the center to the current position.
        /// </summary>
        protected BoundingSphere boundingSphere;
        protected bool renderBoundingSphere;

        protected BasicEffect effect;

        #endregion

        #region Properties
        public Vector3 Forward
        {
            get { return forward; }
            set {forward = value; }
        }

        public BoundingSphere BoundingSphere
        {
            get { return boundingSphere; }
        }
        #endregion

        //animator strings
        public string run = "Run";
        /// <summary>
        /// ChangeAnimation looks these strings up as keys in the skinning data's clip table.
        /// </summary>
        public string idle = "Idle";
       
        public AnimatedEntity(Game game)
            : base(game)
        {
        }

        public bool RenderBoundingSphere
        {
            set { renderBoundingSphere = value; }
        }

        public override void LoadContent(string modelFilename)
        {
            model = Game.Content.Load<Model>(modelFilename);

            skinningData = model.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");
            animController = new AnimationPlayer(skinningData);

            // The clip starts before the first Update, so Draw always has skin transforms.
            ChangeAnimation(run);

            List<Vector3> listData = new List<Vector3>();
            // Passing false skips mesh parts whose technique marks them as not colliding.
            ExtractData(model, listData,false);

            boundingSphere = BoundingSphere.CreateFromPoints(listData);
            // Only the radius is scaled. Example: a model-space radius of 2 with uniformScale 0.5
            // gives 1, so set UniformScale before this call.
            boundingSphere.Radius *= uniformScale;

            effect = new BasicEffect(Game.GraphicsDevice, null);
        }

        public override void Draw(Matrix view, Matrix projection)
        {
            // Gives the transforms computed by the last Update. Because Update passed worldMatrix
            // as the root, these already include the entity's placement.
            Matrix[] transforms = animController.GetSkinTransforms();

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Each mesh effect must expose Bones, View and Projection parameters. No World
                    // is set because it is inside the bone matrices.
                    effect.Parameters["Bones"].SetValue(transforms);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);
                }
                mesh.Draw();
            }

            if(renderBoundingSphere)
            {
               
                // Recentred again because position may have changed since Update.
                boundingSphere.Center = position;
                BoundingRenderer.Render(boundingSphere, Game.GraphicsDevice, view, projection, Color.Red);
            }
        }

        public override void Update(GameTime gameTime)
        {
            scalingMatrix = Matrix.CreateScale(scale);
            // Looking from the origin toward -forward makes the view's z axis equal forward. The
            // view has no translation, so its transpose is the inverse rotation, which maps model
            // +Z onto forward.
            rotationMatrix = Matrix.CreateLookAt(Vector3.Zero, -forward, Vector3.Up);

            rotationMatrix = Matrix.Transpose(rotationMatrix);

            translationMatrix = Matrix.CreateTranslation(position);

            // XNA uses row vectors, so this scales, then rotates, then translates.
            worldMatrix = scalingMatrix * rotationMatrix * translationMatrix;
            boundingSphere.Center = position;

            // The clip advances by the elapsed time, and worldMatrix is the root transform for the
            // skin.
            animController.Update(gameTime.ElapsedGameTime, true, worldMatrix);
        }

        public void ChangeAnimation(string animation)
        {
            animController.StartClip(skinningData.AnimationClips[animation]);
        } 

        public void ExtractData(Model mdl,
                                List<Vector3> vtcs,
                                bool includeNoncoll)
        {
            //  process each mesh
            Matrix xform = Matrix.Identity;
            foreach (ModelMesh mm in mdl.Meshes)
            {
                xform = GetAbsoluteTransform(mm.ParentBone);
                ExtractModelMeshData(mm,
                                     ref xform,
                                     vtcs,
                                     "Collision Model",
                                     includeNoncoll);
            }
        }

        /// <summary>
        /// Recursion multiplies a bone's transform by its parent's absolute transform, stopping at
        /// identity past the root. Example: bone T under P under root R gives T*P*R.
        /// </summary>
        public Matrix GetAbsoluteTransform(ModelBone bone)
        {
            //pass right to left
            if (bone == null) return Matrix.Identity;

            else return bone.Transform * GetAbsoluteTransform(bone.Parent);
        }

        public void ExtractModelMeshData(ModelMesh mm,
                                         ref Matrix xform,
                                         List<Vector3> vertices,
                                         string name,
                                         bool includeNoncoll)
        {
            foreach (ModelMeshPart mmp in mm.MeshParts)
            {
                if (!includeNoncoll)
                {
                    EffectAnnotation ea;
                    ea = mmp.Effect.CurrentTechnique.Annotations["collide"];
                    // When the technique has no "collide" annotation the part is kept. Only an
                    // explicit false skips it.
                    if (ea != null)
                    {
                        if (ea.GetValueBoolean() == false)
                        {
                            Console.WriteLine("Ignoring model mesh part {0}:{1} because it's set to not collide.", name, mm.Name);
                            continue;
                        }
                    }
                }

                ExtractModelMeshPartData(mm,
                                         mmp,
                                         ref xform,
                                         vertices,
                                         name);
            }
        }

        public static void ExtractModelMeshPartData(ModelMesh mm,
                                                    ModelMeshPart mmp,
                                                    ref Matrix xform,
                                                    List<Vector3> vertices,
                                                    string name)
        {
            //  Get vertices
            Vector3[] pverts = new Vector3[mmp.NumVertices];
            // The byte offset skips to the part's first vertex. Example: StreamOffset 0,
            // BaseVertex 10, stride 32 starts at byte 320. Only the first 12 bytes of each vertex
            // are read, so position must come first in the vertex layout.
            mm.VertexBuffer.GetData(
                mmp.StreamOffset + mmp.BaseVertex * mmp.VertexStride,
                pverts,
                0,
                mmp.NumVertices,
                mmp.VertexStride
                );


            //transform to world space
            for (int vi = 0; vi != pverts.Length; vi++)
            {
                // Each vertex is transformed in place into the root space of the model.
                Vector3.Transform(ref pverts[vi], ref xform, out pverts[vi]);
            }

            vertices.AddRange(pverts);

            // This check comes after AddRange, so a part with 32-bit indices has already added its
            // vertices before the exception.
            if (mm.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)
            {
                throw new Exception(
                            string.Format
                                (
                                "Model {0} uses 32-bit indices, which are not supported.",
                                name
                                )
                        );
            }
            short[] indices = new short[mmp.PrimitiveCount * 3];
            // There are three indices per triangle. The start is StartIndex*2 bytes because each
            // index is 16 bits.
            mm.IndexBuffer.GetData(
                mmp.StartIndex * 2,
                indices,
                0,
                mmp.PrimitiveCount * 3
                );

            

        }
    }
}
