using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Particle3DSample;

namespace AvoidAndAStar
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        //  Game Objects
        CoordinateSystem coordinateSystem;
        Camera camera;
        Graph graph;
        StaticEntity gridEntity;

        //  Entities
        List<Entity> entities = new List<Entity>(100);
        List<Tank> tanks = new List<Tank>(100);
        List<ParticleSystem> fireRingParticles = new List<ParticleSystem>(5);
        List<ParticleSystem> smokeRingParticles = new List<ParticleSystem>(5);
        List<Projectile> projectiles = new List<Projectile>();

        //  Vectors
        Vector3 ORIGIN1 = new Vector3(30, 0, 100);
        Vector3 ORIGIN2 = new Vector3(30, 0, 600);
        Vector3 ORIGIN3 = new Vector3(30, 0, 1200);
        Vector3 DESTINATION = new Vector3(1200, 0, 600);

        //  Obstacles
        List<BoundingSphere> sphereObstacles = new List<BoundingSphere>(100);
        List<BoundingBox> boxObstacles = new List<BoundingBox>(100);

        //  Input states
        KeyboardState lastKeyboardState;
        KeyboardState currentKeyboardState;
        MouseState currentMouseState, prevMouseState;

        //  Timers
        float spawnTimer;

        //  FPS stuff
        TimeSpan elapsedTime = TimeSpan.Zero;
        bool drawCoordinate = false;
        bool drawVisualAids = false;
        int frameRate = 0;
        int frameCounter = 0;

        public Game1 ()
        {
            graphics = new GraphicsDeviceManager (this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 853;
            graphics.PreferredBackBufferHeight = 480;
            graphics.MinimumPixelShaderProfile = Microsoft.Xna.Framework.Graphics.ShaderProfile.PS_3_0;
            // Exactly four rings are built. UpdateFireRingParticles indexes 0..3, and index 3
            // (blue) marks DESTINATION.
            for (int i = 0; i < 4; i++) {
                ParticleSystem smokeRingParticle, fireRingParticle;
                // The last pair uses the blue settings and is drawn at the goal.
                if (i == 3) {
                    fireRingParticle = new ParticleSystem (this, Content, "BlueFireSettings");
                    smokeRingParticle = new ParticleSystem (this, Content, "BlueSmokePlumeSettings");
                } else {
                    fireRingParticle = new ParticleSystem (this, Content, "FireSettings");
                    smokeRingParticle = new ParticleSystem (this, Content, "SmokePlumeSettings");
                }
                // The higher DrawOrder draws fire after smoke, so flames appear over the plumes.
                smokeRingParticle.DrawOrder = 100;
                fireRingParticle.DrawOrder = 500;
                Components.Add (smokeRingParticle);
                Components.Add (fireRingParticle);
                fireRingParticles.Add (fireRingParticle);
                smokeRingParticles.Add (smokeRingParticle);
            }
            IsMouseVisible = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize ()
        {
            //  Must initialize game objects before calling base.Initialize since it will
            //  initialize all components.
            gridEntity = new StaticEntity (this);
            // The coordinate system and the graph are initialised by hand because they are not
            // added to Components.
            coordinateSystem = new CoordinateSystem (GraphicsDevice);
            coordinateSystem.Initialize ();
            graph = new Graph (this);
            graph.Initialize ();
            base.Initialize ();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent ()
        {
            spriteBatch = new SpriteBatch (GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>("Arial");

            gridEntity.LoadContent ("grid");
            // The grid mesh is centred at 640, 640 on the ground.
            gridEntity.Position = new Vector3 (640, 0, 640);

            Viewport viewport = GraphicsDevice.Viewport;
            // The cursor starts centred, so the first camera update begins from the centre.
            Mouse.SetPosition(viewport.Width / 2, GraphicsDevice.Viewport.Height / 2);
            camera = new Camera (); 

            // Both spawns run after Initialize, so graph and gridEntity exist.
            SpawnSteeringUnit ();
            SpawnAStarEntity ();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent ()
        {
        }

        /// <summary>
        /// Processes keyboard and mouse state. A left click on the ground places an obstacle,
        /// pressing V toggles the visual aids.
        /// </summary>
        void ProcessInput ()
        {
            lastKeyboardState = currentKeyboardState;
            prevMouseState = currentMouseState;
            currentKeyboardState = Keyboard.GetState ();
            currentMouseState = Mouse.GetState ();

            Ray mouseRay = GetMouseRay ();
            // Ground plane y = 0, with its normal pointing up.
            Plane plane = new Plane (new Vector3 (0, 1, 0), 0);
            float? groundDistance = mouseRay.Intersects (plane);
            
            // Only the release-to-press edge counts, so holding the button places one obstacle.
            // groundDistance has no value when the ray misses the ground plane, and then nothing
            // is placed.
            if (prevMouseState.LeftButton == ButtonState.Released && 
                currentMouseState.LeftButton == ButtonState.Pressed &&
                groundDistance.HasValue) {
                Vector3 groundPoint;
                //  Process the left mouse click when the left button is pressed.
                groundPoint = mouseRay.Position + (mouseRay.Direction * (float)groundDistance);
                AddObstacle (groundPoint);
            }

            //  Show/hide visual aids.
            if (lastKeyboardState.IsKeyUp(Keys.V) && currentKeyboardState.IsKeyDown(Keys.V))
            {
                drawVisualAids = !drawVisualAids;
                foreach (Entity e in entities) {
                    // Every entity in the list must derive from AnimatedEntity, or this cast
                    // throws.
                    AnimatedEntity pe = (AnimatedEntity)e;
                    pe.RenderBoundingSphere = drawVisualAids;
                }
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update (GameTime gameTime)
        {            
            elapsedTime += gameTime.ElapsedGameTime;
            //  Calculate FPS.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                    elapsedTime -= TimeSpan.FromSeconds(1);
                    frameRate = frameCounter;
                    frameCounter = 0;
            }

            if (Keyboard.GetState ().IsKeyDown (Keys.Escape) || GamePad.GetState (PlayerIndex.One).Buttons.Back == ButtonState.Pressed) {
                Exit ();
            }

            UpdateFireRingParticles ();
            gridEntity.Update (gameTime);
            foreach (Entity e in entities) {
                e.Update (gameTime);
            }

            //  Remove all entities who notified that they arrived at destination.
            entities.RemoveAll (delegate(Entity t) {
                SteeringEntity se = t as SteeringEntity;
                AStarEntity ae = t as AStarEntity;

                if (se != null)
                    return se.IsGoalReached ();
                else if (ae != null)
                    return ae.IsGoalReached ();
                return false;
            });

            //  Spawn more entities after 3 seconds.
            spawnTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Each 3-second tick spawns one entity of each kind. Any time past 3 s is discarded
            // when the timer resets.
            if (spawnTimer > 3) {
                SpawnSteeringUnit ();
                SpawnAStarEntity ();
                spawnTimer = 0;
            }

            //  Process inputs
            ProcessInput ();
            // The camera reads the mouse before the cursor is recentred below. The click ray in
            // ProcessInput also uses the position from before recentring.
            camera.ProcessInput (currentKeyboardState, currentMouseState, (float)gameTime.ElapsedGameTime.TotalSeconds);
            camera.Update ();

            Viewport viewport = GraphicsDevice.Viewport;
            // Recentring every frame keeps the cursor at the viewport centre between frames, so
            // each new mouse state is an offset from it.
            Mouse.SetPosition(viewport.Width / 2, GraphicsDevice.Viewport.Height / 2);

            base.Update (gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw (GameTime gameTime)
        {
            GraphicsDevice.Clear (Color.CornflowerBlue);

            if (drawCoordinate) {
                coordinateSystem.DrawGrid (camera.ViewMatrix, camera.ProjectionMatrix);
                coordinateSystem.DrawAxis (camera.ViewMatrix, camera.ProjectionMatrix);
            }
            gridEntity.Draw (camera.ViewMatrix, camera.ProjectionMatrix);

            foreach (Entity e in entities) {
                e.Draw (camera.ViewMatrix, camera.ProjectionMatrix);
            }

            DrawTanks (gameTime);

            if (drawVisualAids) {
                for (int i = 0; i < sphereObstacles.Count; i++) {
                    BoundingRenderer.Render (sphereObstacles [i], 
                                            graphics.GraphicsDevice,
                                            camera.ViewMatrix,
                                            camera.ProjectionMatrix, Color.Crimson);
                }
                graph.Draw (camera.ViewMatrix, camera.ProjectionMatrix);
            }

            DrawText ();
            base.Draw (gameTime);
        }

        /// <summary>
        /// Turns each tank toward the closest target within range and draws it.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        void DrawTanks (GameTime gameTime)
        {
            for (int i = 0; i < tanks.Count; i++) {
                Tank tank = tanks [i];
                //  Range at which a tank will see a target.
                float tankRange = 200;

                //  Tank hasn't locked on a target so try to find one.
                if (tank.LockedTarget == null) {
                    Entity closestTarget = null;

                    foreach (Entity e in entities) {
                        float targetDistance = Vector3.Distance (e.Position, tank.Position);
                        if (targetDistance < tankRange) {
                            // Shrinking the range to each hit's distance makes the loop keep the
                            // closest entity within 200, not the last one found.
                            tankRange = targetDistance;
                            closestTarget = e;
                        }
                    }

                    tank.LockedTarget = closestTarget;
                }

                //  Tank already found locked target.
                //  Check if it is still within range.
                else {
                    // This branch needs a non-null LockedTarget, which the if above ensures.
                    float targetDistance = Vector3.Distance (tank.LockedTarget.Position, tank.Position);
                    // A locked target is kept until it is more than 200 units away or has left the
                    // game. Then the lock clears, and a new search runs on the next draw.
                    if (targetDistance > tankRange || !entities.Contains (tank.LockedTarget)) {
                        tank.LockedTarget = null;
                    }
                }

                Matrix turretRotation;
                if (tank.LockedTarget != null) {
                    //  A target has been found and we can seek it.
                    tank.CurrentAngle = TurnToFace (
                        new Vector2 (tank.Position.X, tank.Position.Z),
                        new Vector2 (tank.LockedTarget.Position.X, tank.LockedTarget.Position.Z),
                        tank.CurrentAngle,
                        0.025f);

                    turretRotation = Matrix.CreateRotationY (tank.CurrentAngle);
                } else {
                    //  Otherwise direct forward.
                    turretRotation = Matrix.CreateRotationY (tank.CurrentAngle);
                }

                // Scale, then rotation, then translation: the model turns about its own origin
                // before it is placed.
                Matrix matrix = Matrix.CreateScale (tank.UniformScale) * turretRotation * Matrix.CreateTranslation (tank.Position);

                //  Finally draw the tank.
                tank.Draw (gameTime, matrix, camera.ViewMatrix, camera.ProjectionMatrix);
            }
        }

        /// <summary>
        /// Draws the fps and other text.
        /// </summary>
        void DrawText ()
        {
            // Counted once per draw, then read and cleared once a second in Update.
            frameCounter++;
            string fps = string.Format ("FPS: {0}", frameRate);

            // SaveStateMode.SaveState restores the device state after the text is drawn, so the 3D
            // draws of the next frame are not affected.
            spriteBatch.Begin (SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState); 
            string drawstring = "";
            drawstring += "Camera controls: W,A,S,D. Use mouse to rotate\n";
            drawstring += "Press V to show visual aids.";

            spriteBatch.DrawString (spriteFont, fps, new Vector2 (30, 10), Color.Black);
            spriteBatch.DrawString (spriteFont, drawstring, new Vector2 (30, 30), Color.Black);

            // This turns off the fixed time step, so updates and draws follow the real frame time.
            IsFixedTimeStep = false;

            spriteBatch.End ();
        }

        /// <summary>
        /// Returns the current mouse ray at the time the mouse states are polled.
        /// Ray origin is the unprojected Z=0 point, on the near plane.
        /// </summary>
        /// <returns>Polled mouse ray.</returns>
        Ray GetMouseRay ()
        {
            Vector3 nearSource, farSource;
            Viewport viewport = GraphicsDevice.Viewport;
            nearSource = viewport.Unproject (new Vector3 (currentMouseState.X, currentMouseState.Y, 0.0f), 
                                               camera.ProjectionMatrix, camera.ViewMatrix, Matrix.Identity);
            
            farSource = GraphicsDevice.Viewport.Unproject (new Vector3 (currentMouseState.X, currentMouseState.Y, 1.0f),                                                   
                                                camera.ProjectionMatrix, camera.ViewMatrix, Matrix.Identity);
            // The ray starts on the near plane and points away from the camera, so above the
            // horizon it misses the ground.
            return new Ray (nearSource, Vector3.Normalize (farSource - nearSource));
        }

        bool PlaceOk (Point target, Point size)
        {
            int heightDiv2 = size.Y / 2;
            int widthDiv2 = size.X / 2;

            // Every world cell of the square target ±size/2 is tested, so any blocked or off-grid
            // cell rejects the whole placement.
            for (int y = target.Y - heightDiv2; y <= target.Y + heightDiv2; y++) {
                for (int x = target.X - widthDiv2; x <= target.X + widthDiv2; x++) {
                //Check if inside bounds
                    if (!graph.Within (new Point (x / graph.Scale, y / graph.Scale)))
                        return false;


                    MapTile mt = graph.GetMapTile (x / graph.Scale, y / graph.Scale);
                //Check if mt is null. Happens when the obstacle is out of bounds
                    if (mt == null)
                        return false;
                //Check if walkable
                    if (!mt.walkable)
                        return false;
                }
            }

            // Reached only when every cell in the square is on the grid and walkable.
            return true;
        }

        /// <summary>
        /// Adds a scaling obstacle to the specified position.
        /// </summary>
        /// <param name="position">Obstcle position.</param>
        public void AddObstacle (Vector3 position)
        {
            // The radius of 40..80 gives a boxSize of 2..4 and a box width of 4..8 after
            // truncation.
            float size = RandomNumber.Next (40f, 80f);
            // The sphere uses the unrounded click point, while the box and grid checks below use
            // the rounded one.
            BoundingSphere bs = new BoundingSphere (position, size);

            // Rounding X and Z lets the box and the grid point use whole coordinates.
            position.X = (float)Math.Round (position.X);
            position.Z = (float)Math.Round (position.Z);
            //  Convert sphere to box obstacle.
            float boxSize = size / 20f;
            BoundingBox bbox = new BoundingBox (
                new Vector3 (position.X - boxSize, 0, position.Z - boxSize),
                new Vector3 (position.X + boxSize, 1, position.Z + boxSize));
            //  Check if potential area hits a graph node.
            int width = (int)(bbox.Max.X - bbox.Min.X);
            int height = (int)(bbox.Max.Z - bbox.Min.Z);
            // Grid checks run in world units here, and PlaceOk divides by graph.Scale per cell.
            Point p = new Point ((int)position.X, (int)position.Z);
            Point s = new Point (width, height);

            //  We found an empty place for the obstcle!
            if (PlaceOk (p, s)) {
                //  Add sphere so we can draw it.
                sphereObstacles.Add (bs);
                //  AI units will avoid the circle obstacle too.
                foreach (Entity e in entities) {
                    // Only steering entities alive now get the new obstacle. Later spawns pick it
                    // up from sphereObstacles in SpawnSteeringUnit.
                    SteeringEntity se = e as SteeringEntity;
                    if (se != null)
                        se.SteeringBehavior.AddObstacle (position, size);
                }
                //  Add a tank.
                AddTank (bbox, boxSize);
                //  AI units will also avoid the box obstacle.
                boxObstacles.Add (bbox);
                // From here on, p is in tile units, while the loop below still spans ±s/2 tiles
                // around it.
                p.X = p.X / graph.Scale;
                p.Y = p.Y / graph.Scale;
                //  Now reset the nodes to unwalkable state around obstcle.
                int heightDiv2 = s.Y / 2;
                int widthDiv2 = s.X / 2;
                for (int y = -heightDiv2; y <= heightDiv2; y++) {
                    for (int x = -widthDiv2; x <= widthDiv2; x++) {
                        // GetMapTile gives null for tiles off the grid (see PlaceOk), so the empty
                        // catch skips those tiles. Only tiles on the grid are marked.
                        try { graph.GetMapTile (p.X + x, p.Y + y).walkable = false; } catch { }
                    }
                }
                //  Update the pathfinding graph structure.
                graph.UpdatePathFinding (p, s);
                //  Update the graph to reflect the change.
                graph.CreateGraph ();
            }

        }

        /// <summary>
        /// Gets a random origin to spawn an entity.
        /// </summary>
        /// <returns>The random origin.</returns>
        Vector3 GetRandomOrigin ()
        {
            // Any result other than 1 or 2 selects ORIGIN3.
            int randNum = RandomNumber.Next (1, 4);
            if (randNum == 1)
                return ORIGIN1;
            else if (randNum == 2)
                return ORIGIN2;
            else
                return ORIGIN3;
        }

        void SpawnSteeringUnit ()
        {
            //  Create AI unit.
            SteeringEntity se = new SteeringEntity (this);
            se.Position = GetRandomOrigin ();
            se.Scale = Vector3.One * 0.4f;
            se.UniformScale = 0.4f;
            se.LoadContent ("EnemyBeast");
            //  Set destination, and turn seek and avoid behaviors on.
            se.SteeringBehavior.Destination = DESTINATION;
            se.SteeringBehavior.SeekOn ();
            se.SteeringBehavior.AvoidOn ();
            //  Show visual aids.
            se.RenderBoundingSphere = drawVisualAids;

            // New units start with every obstacle placed so far, matching the units that received
            // them in AddObstacle.
            if (sphereObstacles != null) {
                //  Add all existing obstacles to the AI unit.
                foreach (BoundingSphere bs in sphereObstacles) {
                    se.SteeringBehavior.AddObstacle (bs.Center, bs.Radius);
                }
            }
            entities.Add (se);
        }

        void SpawnAStarEntity ()
        {
            // The A* entity needs the graph, so it can only be built after Initialize has set
            // graph up.
            AStarEntity ae = new AStarEntity (this, graph);
            ae.UniformScale = 2f;
            ae.Scale = Vector3.One * ae.UniformScale;
            ae.Position = GetRandomOrigin ();
            ae.LoadContent ("PlayerMarine");
            ae.Goto (DESTINATION, true);
            ae.RenderBoundingSphere = drawVisualAids;
            entities.Add (ae);
        }

        /// <summary>
        /// Adds a new tank with a bounding box.
        /// </summary>
        /// <param name="bbox">The bounding box object.</param>
        /// <param name="boxSize">Size of the box.</param>
        void AddTank (BoundingBox bbox, float boxSize)
        {
            // The tank sits on the box's first corner, moved 1 unit in +X and 1 unit in -Z. Its
            // scale grows with the box, e.g. a boxSize of 3 gives 0.009 × graph.Scale.
            float x = bbox.GetCorners () [0].X + 1;
            float z = bbox.GetCorners () [0].Z - 1;
            Vector3 pos = new Vector3 (x, 0, z);
            Tank tank = new Tank (this);
            tank.Position = pos;
            tank.UniformScale = boxSize * 0.003f * graph.Scale;
            tank.Load (Content);
            tanks.Add (tank);
        }

        /// <summary>
        /// Rotates a tank turret so it faces the specified target position
        /// using the specified turn speed.
        /// </summary>
        /// <param name="position">Position of the tower/turret.</param>
        /// <param name="faceThis">Target to face.</param>
        /// <param name="currentAngle">Turret's current angle.</param>
        /// <param name="turnSpeed">Turn speed.</param>
        /// <returns>New angle of the turret.</returns>
        float TurnToFace (Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            float x = faceThis.X - position.X;
            float y = faceThis.Y - position.Y;

            // Atan2 takes x first, so the angle is measured from +Z toward +X, the same sense as
            // Matrix.CreateRotationY. A target straight along +X gives π/2.
            float desiredAngle = (float)Math.Atan2 (x, y);
            // The difference is wrapped before clamping so the turret turns the short way round.
            // With desired 3.1 and current -3.1 the raw difference is 6.2, which wraps to about
            // -0.083, and is then limited to ±turnSpeed per call.
            float difference = WrapAngle (desiredAngle - currentAngle);
            difference = MathHelper.Clamp (difference, -turnSpeed, turnSpeed);

            return WrapAngle (currentAngle + difference);
        }

        /// <summary>
        /// Brings any angle into the range -π..π. The loops repeat, so values several turns out of
        /// range are handled too.
        /// </summary>
        float WrapAngle (float radians)
        {
            while (radians < -MathHelper.Pi) {
                radians += MathHelper.TwoPi;
            }

            while (radians > MathHelper.Pi) {
                radians -= MathHelper.TwoPi;
            }

            return radians;
        }

        void UpdateFireRingParticles ()
        {
            int i = 0;
            while (i < 4) {
                // The particle systems need the current camera every frame to draw in the right
                // place.
                fireRingParticles [i].SetCamera (camera.ViewMatrix, camera.ProjectionMatrix);
                smokeRingParticles [i].SetCamera (camera.ViewMatrix, camera.ProjectionMatrix);
                i++;
            }

            Vector3 position1 = RandomPointOnCircle () + ORIGIN1;
            Vector3 position2 = RandomPointOnCircle () + ORIGIN2;
            Vector3 position3 = RandomPointOnCircle () + ORIGIN3;
            // The fourth ring surrounds the goal instead of a start point.
            Vector3 position4 = RandomPointOnCircle () + DESTINATION;

            // Each frame adds 40 fire particles per ring but only one smoke particle.
            for (int j = 0; j < 40; j++) {
                fireRingParticles [0].AddParticle (position1, Vector3.Zero);
                fireRingParticles [1].AddParticle (position2, Vector3.Zero);
                fireRingParticles [2].AddParticle (position3, Vector3.Zero);
                fireRingParticles [3].AddParticle (position4, Vector3.Zero);
            }

            smokeRingParticles [0].AddParticle (position1, Vector3.Zero);
            smokeRingParticles [1].AddParticle (position2, Vector3.Zero);
            smokeRingParticles [2].AddParticle (position3, Vector3.Zero);
            smokeRingParticles [3].AddParticle (position4, Vector3.Zero);
        }

        /// <summary>
        /// Helper used by UpdateFireRingParticles to pick a random
        /// position on a circle which surrounds a spawn point.
        /// </summary>
        Vector3 RandomPointOnCircle ()
        {
            // A random angle over a full turn, in radians.
            double angle = RandomNumber.Next (0d, 1d) * Math.PI * 2;

            float x = (float)Math.Cos (angle);
            float y = (float)Math.Sin (angle);

            // The circle lies in the Y-Z plane with radius 40, raised 45, so Y runs from 5 to 85
            // and Z from -40 to 40 around the point.
            return new Vector3 (0, x * 40 + 45, y * 40);
        }
    }
}
