using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AvoidAndAStar
{
    /// <summary>
    /// An animated unit that walks an A* path over the graph's walkable tiles.
    /// </summary>
    class AStarEntity : AnimatedEntity
    {
        // Units a second.
        const float speed = 100;

        Graph graph;
        List<Vector3> path;
        Vector3 target;

        public AStarEntity(Game game, Graph graph)
            : base(game)
        {
            this.graph = graph;
        }

        /// <summary>
        /// Plans the path from this unit's tile to target's. With run it plays its Run clip on the
        /// way, else its Idle clip. Without a path it stays where it is.
        /// </summary>
        public void Goto(Vector3 target, bool run)
        {
            this.target = target;
            path = graph.FindPath(new Point((int)position.X / graph.Scale, (int)position.Z / graph.Scale),
                                  new Point((int)target.X / graph.Scale, (int)target.Z / graph.Scale));
            if (path != null)
            {
                // The last step goes to the target itself, not to the middle of its tile.
                path.Add(target);
            }
            ChangeAnimation(run ? this.run : idle);
        }

        /// <summary>
        /// Walks toward the next point of the path, facing it, and takes the point off the path on
        /// reaching it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float step = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (path != null && path.Count > 0 && step > 0)
            {
                Vector3 toNext = path[0] - position;
                float distance = toNext.Length();
                if (distance > step)
                {
                    forward = toNext / distance;
                    position += forward * step;
                    break;
                }
                position = path[0];
                path.RemoveAt(0);
                step -= distance;
            }

            base.Update(gameTime);
        }

        public bool IsGoalReached()
        {
            return position == target;
        }
    }
}
