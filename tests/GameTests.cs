using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Xunit;

namespace AvoidAndAStar.Tests
{
    /// <summary>
    /// The jobs, through Game1 as Program runs it under the stand-in: input lines in, the shown
    /// frames out. The runs share standard input and output, so they stay in this one class.
    /// </summary>
    public class GameTests
    {
        // Under the starting camera the window centre looks at (640, 0, 640), and the pixel
        // (583, 230) at (1100, 0, 600), 100 short of the goal.
        const string clickCentre = "426,240 left";
        const string clickNearGoal = "583,230 left";

        static readonly Vector3[] spawnPoints = { new Vector3(30, 0, 100), new Vector3(30, 0, 600), new Vector3(30, 0, 1200) };
        static readonly Vector3 obstacleNearGoal = new Vector3(1100, 0, 600);
        static string nearGoalRun;

        /// <summary>
        /// Runs game, or Program.Main when game is null, on input and returns what it printed.
        /// </summary>
        static string Play(string input, Game game)
        {
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                if (game == null)
                    typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                else
                    game.Run();
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        static string Lines(int count, string line)
        {
            StringBuilder lines = new StringBuilder();
            for (int i = 0; i < count; i++)
                lines.Append(line).Append('\n');
            return lines.ToString();
        }

        /// <summary>
        /// An obstacle near the goal, then 1300 frames, every fifth one shown.
        /// </summary>
        static List<string> NearGoalRun()
        {
            if (nearGoalRun == null)
                nearGoalRun = Play("\n" + clickNearGoal + "\n" + Lines(260, "\n\n\n\nshow"), null);
            return Shown(nearGoalRun);
        }

        /// <summary>
        /// The shown frames, each from its "frame n" line on.
        /// </summary>
        static List<string> Shown(string output)
        {
            List<string> frames = new List<string>();
            foreach (string frame in output.Split("frame "))
            {
                if (frame.Length > 0)
                    frames.Add(frame);
            }
            return frames;
        }

        static List<Vector3> Positions(string frame, string model)
        {
            List<Vector3> positions = new List<Vector3>();
            string pattern = string.Format(@"model {0} mesh \w+ at \{{X:(\S+) Y:(\S+) Z:(\S+)\}}", model);
            foreach (Match match in Regex.Matches(frame, pattern))
            {
                positions.Add(new Vector3(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                                          float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture),
                                          float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture)));
            }
            return positions;
        }

        /// <summary>
        /// The point counts of the particle systems drawn, in draw order.
        /// </summary>
        static List<int> PointCounts(string frame)
        {
            List<int> counts = new List<int>();
            foreach (Match match in Regex.Matches(frame, @"DrawUserPrimitives PointList (\d+)"))
                counts.Add(int.Parse(match.Groups[1].Value));
            return counts;
        }

        static float DistanceToSpawn(Vector3 position)
        {
            float distance = float.MaxValue;
            foreach (Vector3 spawnPoint in spawnPoints)
                distance = Math.Min(distance, Vector3.Distance(position, spawnPoint));
            return distance;
        }

        static void AssertNear(Vector3 expected, Vector3 actual, float tolerance)
        {
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, string.Format("{0} is not within {1} of {2}", actual, tolerance, expected));
        }

        [Fact]
        public void StartLoadsTheGameAndSpawnsOneUnitOfEachKind()
        {
            string frame = Shown(Play("show\n", null))[0];

            Assert.Contains("model grid mesh Grid at {X:640 Y:0 Z:640}", frame);
            Assert.Contains("DrawString \"FPS: 0\" at {X:30 Y:10}", frame);
            Assert.Contains("DrawString \"Camera controls: W,A,S,D. Use mouse to rotate\\nPress V to show visual aids.\" at {X:30 Y:30}", frame);
            Assert.Equal(new List<int> { 1, 1, 1, 1, 40, 40, 40, 40 }, PointCounts(frame));
            Assert.True(DistanceToSpawn(Assert.Single(Positions(frame, "EnemyBeast"))) < 3);
            Assert.True(DistanceToSpawn(Assert.Single(Positions(frame, "PlayerMarine"))) < 3);
        }

        [Fact]
        public void OneMoreUnitOfEachKindSpawnsEveryThreeSeconds()
        {
            List<string> frames = Shown(Play(Lines(170, "") + "show\n" + Lines(19, "") + "show\n", null));

            Assert.Single(Positions(frames[0], "EnemyBeast"));
            Assert.Single(Positions(frames[0], "PlayerMarine"));
            Assert.True(DistanceToSpawn(Positions(frames[1], "EnemyBeast")[1]) < 25);
            Assert.True(DistanceToSpawn(Positions(frames[1], "PlayerMarine")[1]) < 25);
        }

        [Fact]
        public void SteeringUnitsSteerAroundAnObstacleAndLeaveAtTheGoal()
        {
            List<string> frames = NearGoalRun();
            int most = 0;
            foreach (string frame in frames)
            {
                // One that meets the obstacle head-on sees it only two of its radii ahead, so it may
                // cut into the sphere, but it never nears the centre.
                foreach (Vector3 position in Positions(frame, "EnemyBeast"))
                    Assert.True(Vector3.Distance(position, obstacleNearGoal) > 30, position.ToString());
                most = Math.Max(most, Positions(frame, "EnemyBeast").Count);
            }
            // Eight have spawned by frame 1300; the first ones have reached the goal and gone.
            Assert.True(most < 8);
        }

        [Fact]
        public void AStarUnitsWalkAroundBlockedTilesAndLeaveAtTheGoal()
        {
            List<string> frames = NearGoalRun();
            int most = 0;
            foreach (string frame in frames)
            {
                List<Vector3> positions = Positions(frame, "PlayerMarine");
                // The first unit planned its path before the click, and may walk until frame 900.
                int number = int.Parse(frame.Substring(0, frame.IndexOf('\n')));
                for (int i = number < 900 ? 1 : 0; i < positions.Count; i++)
                {
                    // The obstacle blocks at least the tiles 53 to 57 across and 28 to 32 down.
                    Vector3 position = positions[i];
                    bool blocked = position.X >= 1060 && position.X < 1160 && position.Z >= 560 && position.Z < 660;
                    Assert.False(blocked, position.ToString());
                }
                most = Math.Max(most, positions.Count);
            }
            Assert.True(most < 8);
        }

        [Fact]
        public void ClickOnFreeGroundPlacesAnObstacleWithATankAndElsewhereNothing()
        {
            // The second click is on the blocked ground, the third beyond the far edge.
            List<string> frames = Shown(Play(clickCentre + " show\n\n" + clickCentre + "\n\n426,60 left\nshow\n", null));
            // Down near the ground above (640, 0, 750), looking up above the horizon.
            string aboveHorizon = Play(Lines(300, "W") + Lines(3, "426,0") + clickCentre + " show\n", null);

            AssertNear(new Vector3(640, 0, 640), Assert.Single(Positions(frames[0], "tank")), 8);
            Assert.Single(Positions(frames[1], "tank"));
            Assert.Contains("frame 304", aboveHorizon);
            Assert.Empty(Positions(aboveHorizon, "tank"));
        }

        [Fact]
        public void TanksFireAtUnitsThatComeWithinRange()
        {
            List<string> frames = NearGoalRun();
            AssertNear(obstacleNearGoal, Assert.Single(Positions(frames[0], "tank")), 8);
            // No unit is near yet: only the eight fire-ring systems draw.
            Assert.Equal(8, PointCounts(frames[20]).Count);

            bool fired = false;
            foreach (string frame in frames)
            {
                List<int> counts = PointCounts(frame);
                // Drawn in order: ring smoke, explosion smoke, trail, explosion, ring fire.
                if (counts.Count == 11)
                {
                    fired = true;
                    Assert.Equal(0, counts[6] % 30);
                    Assert.Equal(0, counts[4] % 50);
                }
            }
            Assert.True(fired);
        }

        [Fact]
        public void VKeyTogglesTheVisualAids()
        {
            List<string> frames = Shown(Play(clickCentre + "\nV show\n\nV show\n", null));

            // Two units and the obstacle as spheres, and the graph's links but those of the
            // blocked tiles.
            Assert.Equal(3, Regex.Matches(frames[0], "DrawUserPrimitives LineList 72\n").Count);
            int links = int.Parse(Regex.Match(frames[0], @"DrawUserPrimitives LineList (\d{4,})").Groups[1].Value);
            Assert.InRange(links, 15000, 16001);
            Assert.DoesNotContain("LineList", frames[1]);
        }

        [Fact]
        public void KeysMoveTheCameraAndTheMouseTurnsIt()
        {
            string moved = Play(Lines(30, "D") + clickCentre + " show\n", null);
            // One frame's offset of 100 to the right, then the cursor is back at the centre.
            string turned = Play("526,240\n\n\n" + clickCentre + " show\n", null);

            AssertNear(new Vector3(790, 0, 640), Positions(moved, "tank")[0], 8);
            AssertNear(new Vector3(851, 0, 661), Positions(turned, "tank")[0], 8);
        }

        [Fact]
        public void FireRingsAddParticlesEveryFrameThatLiveForTheirDuration()
        {
            List<string> frames = Shown(Play("show\n" + Lines(198, "") + "show\n", null));

            Assert.Equal(new List<int> { 1, 1, 1, 1, 40, 40, 40, 40 }, PointCounts(frames[0]));
            // Smoke lives 10 s, so all 200 are alive; fire lives 2 s, 120 frames of 40.
            List<int> counts = PointCounts(frames[1]);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(200, counts[i]);
                Assert.InRange(counts[i + 4], 4760, 4840);
            }
        }

        [Fact]
        public void EscapeEndsTheGame()
        {
            Assert.Equal("", Play("\nEscape\nshow\n", null));
        }

        /// <summary>
        /// Draws the reference axes and grid, as Game1 does with drawCoordinate on.
        /// </summary>
        class CoordinateGame : Game
        {
            public CoordinateGame()
            {
                new GraphicsDeviceManager(this);
            }

            protected override void Draw(GameTime gameTime)
            {
                CoordinateSystem coordinateSystem = new CoordinateSystem(GraphicsDevice);
                coordinateSystem.Initialize();
                coordinateSystem.DrawAxis(Matrix.Identity, Matrix.Identity);
                coordinateSystem.DrawGrid(Matrix.Identity, Matrix.Identity);
            }
        }

        [Fact]
        public void CoordinateSystemDrawsTheAxesAndTheGrid()
        {
            string output = Play("show\n", new CoordinateGame());

            Assert.Contains("DrawPrimitives LineList 11\nDrawPrimitives LineList 258\n", output);
        }
    }
}
