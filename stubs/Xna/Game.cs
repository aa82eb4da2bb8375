// Stand-in for the XNA Framework 3.1, which can't be had here (Windows and DirectX 9 only).
// The game loop runs on standard input: each line is one frame of 1/60 s of game time (see
// Input.cs for its words), and Run returns when Exit() is called or the input ends. A frame whose
// line holds `show` prints, after it is drawn, "frame n" and one line for each draw call.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Runs the loop: Initialize, then Update and Draw once a frame.
    /// </summary>
    public class Game
    {
        GameComponentCollection components = new GameComponentCollection();
        ContentManager content;
        internal GraphicsDeviceManager graphicsDeviceManager;
        bool exiting;
        bool isMouseVisible;
        bool isFixedTimeStep = true;

        public Game()
        {
            content = new ContentManager(this);
        }

        public GameComponentCollection Components
        {
            get { return components; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }

        public bool IsMouseVisible
        {
            get { return isMouseVisible; }
            set { isMouseVisible = value; }
        }

        /// <summary>
        /// Kept but not followed: every frame is 1/60 s.
        /// </summary>
        public bool IsFixedTimeStep
        {
            get { return isFixedTimeStep; }
            set { isFixedTimeStep = value; }
        }

        public void Exit()
        {
            exiting = true;
        }

        public void Run()
        {
            graphicsDeviceManager.CreateDevice();
            Initialize();
            GameTime gameTime = new GameTime(TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));
            int frame = 0;
            string line;
            while (!exiting && (line = Console.In.ReadLine()) != null)
            {
                bool show = InputFrame.Read(line);
                frame++;
                Update(gameTime);
                Draw(gameTime);
                if (show)
                {
                    Console.WriteLine("frame {0}", frame);
                    foreach (string drawn in GraphicsDevice.drawn)
                        Console.WriteLine(drawn);
                }
                GraphicsDevice.drawn.Clear();
            }
            UnloadContent();
        }

        /// <summary>
        /// Initializes the components added so far, then loads content.
        /// </summary>
        protected virtual void Initialize()
        {
            for (int i = 0; i < components.Count; i++)
                components[i].Initialize();
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            for (int i = 0; i < components.Count; i++)
                components[i].Update(gameTime);
        }

        /// <summary>
        /// Draws the drawable components in DrawOrder; equal orders keep the order they were added
        /// in.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
            List<DrawableGameComponent> drawables = new List<DrawableGameComponent>();
            foreach (GameComponent component in components)
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable == null)
                    continue;
                int i = drawables.Count;
                while (i > 0 && drawables[i - 1].DrawOrder > drawable.DrawOrder)
                    i--;
                drawables.Insert(i, drawable);
            }
            foreach (DrawableGameComponent drawable in drawables)
                drawable.Draw(gameTime);
        }
    }

    /// <summary>
    /// The time of a frame.
    /// </summary>
    public class GameTime
    {
        TimeSpan elapsedGameTime;

        public GameTime(TimeSpan elapsedGameTime)
        {
            this.elapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime
        {
            get { return elapsedGameTime; }
        }
    }

    public class GameComponentCollection : List<GameComponent>
    {
    }

    /// <summary>
    /// A part of the game that the loop updates.
    /// </summary>
    public class GameComponent
    {
        Game game;

        public GameComponent(Game game)
        {
            this.game = game;
        }

        public Game Game
        {
            get { return game; }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// A component that the loop also draws, in DrawOrder.
    /// </summary>
    public class DrawableGameComponent : GameComponent
    {
        int drawOrder;

        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        public int DrawOrder
        {
            get { return drawOrder; }
            set { drawOrder = value; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// Makes the game's GraphicsDevice when it runs, its viewport the back-buffer size.
    /// </summary>
    public class GraphicsDeviceManager
    {
        GraphicsDevice graphicsDevice;
        int preferredBackBufferWidth = 800;
        int preferredBackBufferHeight = 600;
        ShaderProfile minimumPixelShaderProfile;

        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
        }

        public int PreferredBackBufferWidth
        {
            get { return preferredBackBufferWidth; }
            set { preferredBackBufferWidth = value; }
        }

        public int PreferredBackBufferHeight
        {
            get { return preferredBackBufferHeight; }
            set { preferredBackBufferHeight = value; }
        }

        public ShaderProfile MinimumPixelShaderProfile
        {
            get { return minimumPixelShaderProfile; }
            set { minimumPixelShaderProfile = value; }
        }

        internal void CreateDevice()
        {
            graphicsDevice = new GraphicsDevice(new Viewport(0, 0, preferredBackBufferWidth, preferredBackBufferHeight));
        }
    }

    public enum PlayerIndex
    {
        One,
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Holds the namespace that the game names; the stand-in has no audio.
    /// </summary>
    internal static class NoAudio
    {
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Holds the namespace that the game names; the stand-in has no gamer services.
    /// </summary>
    internal static class NoGamerServices
    {
    }
}

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Holds the namespace that the game names; the stand-in has no storage.
    /// </summary>
    internal static class NoStorage
    {
    }
}
