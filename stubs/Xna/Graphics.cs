// Stand-in for the XNA Framework 3.1, which can't be had here (Windows and DirectX 9 only).
// Nothing is drawn: each draw call of a frame becomes one line of text, which the game loop
// prints when the frame is shown. Buffers keep their data, and an Effect runs no shader: it holds
// its parameters, techniques and passes by name, each made when it is first asked for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ShaderProfile { PS_3_0 }
    public enum PrimitiveType { PointList, LineList }
    public enum BufferUsage { WriteOnly }
    public enum IndexElementSize { SixteenBits }
    public enum Blend { One, SourceAlpha, InverseSourceAlpha }
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Immediate }
    public enum SaveStateMode { SaveState }

    /// <summary>
    /// Records each draw call as a line of text.
    /// </summary>
    public class GraphicsDevice
    {
        internal List<string> drawn = new List<string>();
        Viewport viewport;
        RenderState renderState = new RenderState();
        VertexDeclaration vertexDeclaration;
        VertexStream[] vertices = new VertexStream[] { new VertexStream() };

        internal GraphicsDevice(Viewport viewport)
        {
            this.viewport = viewport;
        }

        public Viewport Viewport
        {
            get { return viewport; }
        }

        public RenderState RenderState
        {
            get { return renderState; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return vertexDeclaration; }
            set { vertexDeclaration = value; }
        }

        public VertexStream[] Vertices
        {
            get { return vertices; }
        }

        /// <summary>
        /// Clear does nothing and records no line here, unlike XNA, which fills the render target
        /// with the colour.
        /// </summary>
        public void Clear(Color color)
        {
        }

        /// <summary>
        /// Nothing is drawn and startVertex is ignored; the call only adds a line with the type and
        /// primitive count, where XNA draws from the set vertex stream.
        /// </summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            Report("DrawPrimitives {0} {1}", primitiveType, primitiveCount);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            Report("DrawUserPrimitives {0} {1}", primitiveType, primitiveCount);
        }

        internal void Report(string format, params object[] args)
        {
            drawn.Add(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }

    public class RenderState
    {
        Blend sourceBlend;
        Blend destinationBlend;

        public Blend SourceBlend
        {
            get { return sourceBlend; }
            set { sourceBlend = value; }
        }

        public Blend DestinationBlend
        {
            get { return destinationBlend; }
            set { destinationBlend = value; }
        }
    }

    /// <summary>
    /// The part of the screen drawn to.
    /// </summary>
    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinDepth;
        public float MaxDepth;

        public Viewport(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            MinDepth = 0;
            MaxDepth = 1;
        }

        /// <summary>
        /// Turns a screen point (pixels, and depth 0 at the near plane to 1 at the far one) back
        /// into the space that world, view and projection map from.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix inverse = Matrix.Invert(world * view * projection);
            System.Numerics.Vector4 clip = new System.Numerics.Vector4(
                (source.X - X) / Width * 2 - 1,
                1 - (source.Y - Y) / Height * 2,
                (source.Z - MinDepth) / (MaxDepth - MinDepth),
                1);
            System.Numerics.Vector4 result = System.Numerics.Vector4.Transform(clip, inverse.m);
            return new Vector3(result.X, result.Y, result.Z) / result.W;
        }
    }

    /// <summary>
    /// An RGBA colour.
    /// </summary>
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            A = 255;
        }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
        public static Color Crimson { get { return new Color(220, 20, 60); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
    }

    /// <summary>
    /// Describes one element of a vertex; the stand-in keeps no layout.
    /// </summary>
    public struct VertexElement
    {
    }

    public class VertexDeclaration : GraphicsResource
    {
        VertexElement[] elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(0)
        {
            this.elements = elements;
        }
    }

    /// <summary>
    /// A position and a colour, 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        /// <summary>
        /// Two default elements with no layout here, unlike XNA, whose array describes the position
        /// and the colour.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
        public static int SizeInBytes { get { return 16; } }

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    public class VertexStream
    {
        VertexBuffer vertexBuffer;

        /// <summary>
        /// Only the buffer is kept; the offset and stride are ignored, while XNA reads vertices
        /// from that offset with that stride.
        /// </summary>
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            this.vertexBuffer = vertexBuffer;
        }
    }

    /// <summary>
    /// A resource that keeps the bytes put into it.
    /// </summary>
    public abstract class GraphicsResource : IDisposable
    {
        byte[] data;

        protected GraphicsResource(int sizeInBytes)
        {
            data = new byte[sizeInBytes];
        }

        public void SetData<T>(T[] data) where T : struct
        {
            MemoryMarshal.AsBytes(data.AsSpan()).CopyTo(this.data);
        }

        protected void ReadData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            for (int i = 0; i < elementCount; i++)
                data[startIndex + i] = MemoryMarshal.Read<T>(this.data.AsSpan(offsetInBytes + i * stride));
        }

        public void Dispose()
        {
        }
    }

    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(sizeInBytes)
        {
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            ReadData(offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        IndexElementSize indexElementSize;

        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize indexElementSize)
            : base(sizeInBytes)
        {
            this.indexElementSize = indexElementSize;
        }

        public IndexElementSize IndexElementSize
        {
            get { return indexElementSize; }
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
            ReadData(offsetInBytes, data, startIndex, elementCount, Marshal.SizeOf<T>());
        }
    }

    public class EffectPool
    {
    }

    /// <summary>
    /// Holds its parameters and techniques by name; its current technique starts as "Default".
    /// </summary>
    public class Effect : IDisposable
    {
        GraphicsDevice graphicsDevice;
        Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();
        Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();
        EffectTechnique currentTechnique;

        internal Effect(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            currentTechnique = Techniques["Default"];
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
        }

        public Named<EffectParameter> Parameters
        {
            get { return new Named<EffectParameter>(parameters); }
        }

        public Named<EffectTechnique> Techniques
        {
            get { return new Named<EffectTechnique>(techniques); }
        }

        public EffectTechnique CurrentTechnique
        {
            get { return currentTechnique; }
            set { currentTechnique = value; }
        }

        /// <summary>
        /// Begin and End do nothing here, as in EffectPass, while XNA applies the effect's state
        /// and shaders.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Gives the item of a name, made when it is first asked for.
    /// </summary>
    public struct Named<T> where T : new()
    {
        Dictionary<string, T> items;

        internal Named(Dictionary<string, T> items)
        {
            this.items = items;
        }

        /// <summary>
        /// An unknown name makes and stores a new item here, unlike XNA's parameter and technique
        /// collections, which give null.
        /// </summary>
        public T this[string name]
        {
            get
            {
                T item;
                if (!items.TryGetValue(name, out item))
                {
                    item = new T();
                    items[name] = item;
                }
                return item;
            }
        }
    }

    public class EffectParameter
    {
        internal object value;

        public void SetValue(float value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Matrix[] value) { this.value = value; }
    }

    /// <summary>
    /// One pass, and no annotations.
    /// </summary>
    public class EffectTechnique
    {
        EffectPass[] passes = new EffectPass[] { new EffectPass() };

        public EffectPass[] Passes
        {
            get { return passes; }
        }

        public EffectAnnotationCollection Annotations
        {
            get { return new EffectAnnotationCollection(); }
        }
    }

    /// <summary>
    /// Holds no annotations, so every name gives null.
    /// </summary>
    public class EffectAnnotationCollection
    {
        public EffectAnnotation this[string name]
        {
            // Every name gives null here, while XNA gives the annotation that the effect defines
            // under that name.
            get { return null; }
        }
    }

    public class EffectAnnotation
    {
        public bool GetValueBoolean()
        {
            // Always false here, while XNA returns the annotation's stored value.
            return false;
        }
    }

    public class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    /// <summary>
    /// Keeps World, View and Projection as parameters of those names.
    /// </summary>
    public class BasicEffect : Effect
    {
        bool lightingEnabled;
        bool vertexColorEnabled;

        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device)
        {
        }

        public Matrix World { set { Parameters["World"].SetValue(value); } }
        public Matrix View { set { Parameters["View"].SetValue(value); } }
        public Matrix Projection { set { Parameters["Projection"].SetValue(value); } }
        public bool LightingEnabled { set { lightingEnabled = value; } }
        public bool VertexColorEnabled { set { vertexColorEnabled = value; } }

        /// <summary>
        /// Only the flag is set here, while XNA also sets up its default directional lights and
        /// ambient colour.
        /// </summary>
        public void EnableDefaultLighting()
        {
            lightingEnabled = true;
        }
    }

    public class SpriteFont
    {
    }

    /// <summary>
    /// Reports each string with where it is drawn.
    /// </summary>
    public class SpriteBatch
    {
        GraphicsDevice graphicsDevice;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// Begin and End do nothing and DrawString reports at once here, while XNA batches sprites
        /// and draws them at End.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            graphicsDevice.Report("DrawString \"{0}\" at {1}", text.Replace("\n", "\\n"), position);
        }

        public void End()
        {
        }
    }
}
