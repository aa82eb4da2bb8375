// Stand-in for the XNA Framework 3.1, which can't be had here (Windows and DirectX 9 only).
// Its content format: ContentManager.Load<T>(name) reads the text file <RootDirectory>/<name>.txt
// beside the program. The first line names the ContentTypeReader that reads the asset, as an
// assembly-qualified type name (as an .xnb file names its reader). Every later line holds one
// value, read in the order that the reader asks for them: a number, a string, a TimeSpan
// (00:00:02), an enum name, or a matrix as its numbers on one line. ReadObject<T> reads
// an Effect as the name of a new Effect (BasicEffect makes a BasicEffect), a TimeSpan or an enum
// as its value, and any other type as the name of its reader followed by that reader's values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads each asset once and hands out the same object after that.
    /// </summary>
    public class ContentManager
    {
        Game game;
        string rootDirectory = "";
        Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        internal ContentManager(Game game)
        {
            this.game = game;
        }

        public string RootDirectory
        {
            get { return rootDirectory; }
            set { rootDirectory = value; }
        }

        internal GraphicsDevice GraphicsDevice
        {
            get { return game.GraphicsDevice; }
        }

        public T Load<T>(string assetName)
        {
            object asset;
            if (!loadedAssets.TryGetValue(assetName, out asset))
            {
                string path = Path.Combine(AppContext.BaseDirectory, rootDirectory, assetName + ".txt");
                asset = new ContentReader(this, assetName, File.ReadAllLines(path)).ReadObject<object>();
                loadedAssets[assetName] = asset;
            }
            return (T)asset;
        }
    }

    /// <summary>
    /// Reads an asset's values, one line each.
    /// </summary>
    public sealed class ContentReader
    {
        ContentManager contentManager;
        string assetName;
        string[] lines;
        int nextLine;

        internal ContentReader(ContentManager contentManager, string assetName, string[] lines)
        {
            this.contentManager = contentManager;
            this.assetName = assetName;
            this.lines = lines;
        }

        public string AssetName
        {
            get { return assetName; }
        }

        internal bool AtEnd
        {
            get { return nextLine >= lines.Length; }
        }

        public string ReadString()
        {
            return lines[nextLine++].Trim();
        }

        public int ReadInt32()
        {
            return int.Parse(ReadString(), CultureInfo.InvariantCulture);
        }

        public float ReadSingle()
        {
            return float.Parse(ReadString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// All the numbers on one line.
        /// </summary>
        internal float[] ReadSingles()
        {
            string[] words = ReadString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] values = new float[words.Length];
            for (int i = 0; i < words.Length; i++)
                values[i] = float.Parse(words[i], CultureInfo.InvariantCulture);
            return values;
        }

        public Matrix ReadMatrix()
        {
            float[] v = ReadSingles();
            return new Matrix(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7],
                              v[8], v[9], v[10], v[11], v[12], v[13], v[14], v[15]);
        }

        public T ReadObject<T>()
        {
            if (typeof(Effect).IsAssignableFrom(typeof(T)))
            {
                GraphicsDevice device = contentManager.GraphicsDevice;
                object effect = ReadString() == "BasicEffect" ? new BasicEffect(device, null) : new Effect(device);
                return (T)effect;
            }
            if (typeof(T) == typeof(TimeSpan))
                return (T)(object)TimeSpan.Parse(ReadString(), CultureInfo.InvariantCulture);
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), ReadString());
            ContentTypeReader reader = (ContentTypeReader)Activator.CreateInstance(Type.GetType(ReadString(), true));
            return (T)reader.Read(this, null);
        }
    }

    public abstract class ContentTypeReader
    {
        protected internal abstract object Read(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected internal override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, (T)existingInstance);
        }

        protected abstract T Read(ContentReader input, T existingInstance);
    }

    /// <summary>
    /// A font's asset holds no values: the stand-in draws no glyphs.
    /// </summary>
    public class SpriteFontReader : ContentTypeReader<SpriteFont>
    {
        protected override SpriteFont Read(ContentReader input, SpriteFont existingInstance)
        {
            return new SpriteFont();
        }
    }

    /// <summary>
    /// Reads a model: the bone count, then each bone's name, parent index (-1 for none) and
    /// transform; the mesh count, then each mesh's name, parent bone index, vertex positions (all
    /// on one line), 16-bit indices (on one line) and effect; last, when lines are left, its Tag
    /// as ReadObject reads it.
    /// </summary>
    public class ModelReader : ContentTypeReader<Model>
    {
        protected override Model Read(ContentReader input, Model existingInstance)
        {
            Model model = new Model();
            int boneCount = input.ReadInt32();
            for (int i = 0; i < boneCount; i++)
            {
                ModelBone bone = new ModelBone();
                bone.index = i;
                bone.name = input.ReadString();
                int parent = input.ReadInt32();
                bone.parent = parent < 0 ? null : model.bones[parent];
                bone.Transform = input.ReadMatrix();
                model.bones.Add(bone);
            }
            int meshCount = input.ReadInt32();
            for (int i = 0; i < meshCount; i++)
            {
                ModelMesh mesh = new ModelMesh();
                mesh.modelName = input.AssetName;
                mesh.name = input.ReadString();
                mesh.parentBone = model.bones[input.ReadInt32()];
                float[] positions = input.ReadSingles();
                float[] indexValues = input.ReadSingles();
                short[] indices = new short[indexValues.Length];
                for (int j = 0; j < indices.Length; j++)
                    indices[j] = (short)indexValues[j];
                mesh.vertexBuffer = new VertexBuffer(null, positions.Length * 4, BufferUsage.WriteOnly);
                mesh.vertexBuffer.SetData(positions);
                mesh.indexBuffer = new IndexBuffer(null, indices.Length * 2, BufferUsage.WriteOnly, IndexElementSize.SixteenBits);
                mesh.indexBuffer.SetData(indices);
                ModelMeshPart part = new ModelMeshPart();
                part.effect = input.ReadObject<Effect>();
                part.numVertices = positions.Length / 3;
                part.primitiveCount = indices.Length / 3;
                mesh.effects.Add(part.effect);
                mesh.meshParts.Add(part);
                model.meshes.Add(mesh);
            }
            if (!input.AtEnd)
                model.Tag = input.ReadObject<object>();
            return model;
        }
    }
}
