using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvoidAndAStar.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: the graph's A*, steering, and the camera.
    /// </summary>
    public class RuleTests
    {
        static Graph NewGraph()
        {
            Graph graph = new Graph(new Game());
            graph.Initialize();
            return graph;
        }

        static void Block(Graph graph, int x, int y)
        {
            graph.GetMapTile(x, y).walkable = false;
            graph.UpdatePathFinding(new Point(x, y), new Point(1, 1));
        }

        [Fact]
        public void PathGoesAroundUnwalkableTilesAndNoneReachesAWalledInTile()
        {
            Graph graph = NewGraph();
            // A wall across x = 10 from the edge down to y = 20.
            for (int y = 0; y <= 20; y++)
                Block(graph, 10, y);

            List<Vector3> path = graph.FindPath(new Point(5, 5), new Point(15, 5));
            Assert.Equal(new Vector3(310, 0, 110), path[path.Count - 1]);
            Vector3 previous = new Vector3(110, 0, 110);
            bool roundTheWall = false;
            foreach (Vector3 point in path)
            {
                // Each step is to a walkable tile next to the last.
                Assert.True(graph.GetMapTile((int)point.X / graph.Scale, (int)point.Z / graph.Scale).walkable);
                Assert.True(Vector3.Distance(previous, point) < 29, point.ToString());
                roundTheWall |= point.Z > 420;
                previous = point;
            }
            Assert.True(roundTheWall);

            for (int y = 29; y <= 31; y++)
            {
                for (int x = 29; x <= 31; x++)
                {
                    if (x != 30 || y != 30)
                        Block(graph, x, y);
                }
            }
            Assert.Null(graph.FindPath(new Point(5, 5), new Point(30, 30)));
        }

        [Fact]
        public void TilesOffTheGridAreNotWithinAndHaveNoMapTile()
        {
            Graph graph = NewGraph();

            Assert.True(graph.Within(new Point(63, 63)));
            Assert.NotNull(graph.GetMapTile(0, 0));
            Assert.False(graph.Within(new Point(-1, 5)));
            Assert.False(graph.Within(new Point(5, 64)));
            Assert.Null(graph.GetMapTile(64, 5));
            Assert.Null(graph.GetMapTile(5, -1));
        }

        static SteeringEntity LoadUnit()
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            SteeringEntity unit = new SteeringEntity(game);
            unit.Position = new Vector3(100, 0, 100);
            unit.Scale = Vector3.One * 0.4f;
            unit.UniformScale = 0.4f;
            unit.LoadContent("EnemyBeast");
            // No behaviour is on, so it stays, facing +Z, and builds its world matrix.
            unit.Update(new GameTime(System.TimeSpan.Zero));
            return unit;
        }

        [Fact]
        public void AvoidSteersSidewaysAwayFromAnObstacleAheadOnly()
        {
            SteeringEntity unit = LoadUnit();
            Assert.Equal(unit.Position, unit.BoundingSphere.Center);
            unit.SteeringBehavior.AddObstacle(new Vector3(100, 0, 60), 20);
            Assert.Equal(Vector3.Zero, unit.SteeringBehavior.Avoid());

            // At full speed, one 10 clear of the unit's sphere, to the side, is in reach but missed.
            unit.Velocity = new Vector3(0, 0, 2);
            unit.SteeringBehavior.AddObstacle(new Vector3(100 + unit.BoundingSphere.Radius + 30, 0, 110), 20);
            Assert.Equal(Vector3.Zero, unit.SteeringBehavior.Avoid());

            // Ahead and a little to +X: the force points to -X.
            unit.SteeringBehavior.AddObstacle(new Vector3(110, 0, 140), 20);
            Vector3 force = unit.SteeringBehavior.Avoid();
            Assert.Equal(-1, force.X, 3);
            Assert.Equal(0, force.Z, 3);
        }

        [Fact]
        public void SeekStopsWithinTwoUnits()
        {
            SteeringEntity unit = LoadUnit();

            Assert.Equal(new Vector3(2, 0, 0), unit.SteeringBehavior.Seek(new Vector3(110, 0, 100)));
            Assert.Equal(Vector3.Zero, unit.SteeringBehavior.Seek(new Vector3(101, 0, 101)));
        }

        [Fact]
        public void CameraMovesWithWAndTurnsWithTheMouse()
        {
            Camera camera = new Camera();
            // The camera starts at (640, 1300, 1700), looking at the middle of the ground.
            Vector3 middle = new Vector3(640, 0, 640);
            MouseState centred = new MouseState(426, 240, ButtonState.Released);

            camera.ProcessInput(new KeyboardState(Keys.W), centred, 1);
            camera.Update();
            Vector3 seen = Vector3.Transform(middle, camera.ViewMatrix);
            Assert.Equal(300 - System.Math.Sqrt(1300 * 1300 + 1060 * 1060), seen.Z, 1);
            Assert.Equal(0, seen.X, 2);

            camera.ProcessInput(new KeyboardState(), new MouseState(526, 240, ButtonState.Released), 0);
            camera.Update();
            // Turned right, so the middle is now to the left.
            Assert.True(Vector3.Transform(middle, camera.ViewMatrix).X < -100);
        }
    }
}
