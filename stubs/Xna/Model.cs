// Stand-in for the XNA Framework 3.1, which can't be had here (Windows and DirectX 9 only).
// A model as ModelReader (Content.cs) reads it: bones, and meshes of one part each whose vertices
// are bare positions (12 bytes) with 16-bit indices. Drawing a mesh reports the model's asset
// name, the mesh name and where it stands in the world.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        internal ModelBoneCollection bones = new ModelBoneCollection();
        internal List<ModelMesh> meshes = new List<ModelMesh>();
        object tag;

        public ModelBoneCollection Bones
        {
            get { return bones; }
        }

        public List<ModelMesh> Meshes
        {
            get { return meshes; }
        }

        public ModelBone Root
        {
            get { return bones[0]; }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Each bone's transform times its parents', parents coming before their children.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < bones.Count; i++)
            {
                ModelBone bone = bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    public class ModelBone
    {
        internal string name;
        internal int index;
        internal ModelBone parent;
        Matrix transform;

        public string Name { get { return name; } }
        public int Index { get { return index; } }
        public ModelBone Parent { get { return parent; } }

        public Matrix Transform
        {
            get { return transform; }
            set { transform = value; }
        }
    }

    public class ModelBoneCollection : List<ModelBone>
    {
        /// <summary>
        /// Throws KeyNotFoundException when no bone has the name.
        /// </summary>
        public ModelBone this[string boneName]
        {
            get
            {
                foreach (ModelBone bone in this)
                {
                    if (bone.Name == boneName)
                        return bone;
                }
                throw new KeyNotFoundException(boneName);
            }
        }
    }

    public class ModelMesh
    {
        internal string modelName;
        internal string name;
        internal ModelBone parentBone;
        internal List<Effect> effects = new List<Effect>();
        internal List<ModelMeshPart> meshParts = new List<ModelMeshPart>();
        internal VertexBuffer vertexBuffer;
        internal IndexBuffer indexBuffer;

        public string Name { get { return name; } }
        public ModelBone ParentBone { get { return parentBone; } }
        public List<Effect> Effects { get { return effects; } }
        public List<ModelMeshPart> MeshParts { get { return meshParts; } }
        public VertexBuffer VertexBuffer { get { return vertexBuffer; } }
        public IndexBuffer IndexBuffer { get { return indexBuffer; } }

        /// <summary>
        /// Reports the mesh at the translation of its effect's World, or, for a skinned effect, of
        /// its first Bones matrix.
        /// </summary>
        public void Draw()
        {
            Effect effect = effects[0];
            Matrix world = Matrix.Identity;
            Matrix[] bones = effect.Parameters["Bones"].value as Matrix[];
            if (effect.Parameters["World"].value is Matrix)
                world = (Matrix)effect.Parameters["World"].value;
            else if (bones != null)
                world = bones[0];
            effect.GraphicsDevice.Report("model {0} mesh {1} at {2}", modelName, name, world.Translation);
        }
    }

    public class ModelMeshPart
    {
        internal Effect effect;
        internal int numVertices;
        internal int primitiveCount;

        public Effect Effect { get { return effect; } }
        public int NumVertices { get { return numVertices; } }
        public int PrimitiveCount { get { return primitiveCount; } }
        public int StreamOffset { get { return 0; } }
        public int BaseVertex { get { return 0; } }
        public int StartIndex { get { return 0; } }
        public int VertexStride { get { return 12; } }
    }
}
