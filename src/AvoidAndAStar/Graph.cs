using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvoidAndAStar
{
    /// <summary>
    /// The ground from 0 to 1280 on X and Z as 64 by 64 tiles of Scale units. Each walkable tile
    /// links to its walkable neighbours, diagonals included where they cut no corner of an
    /// unwalkable tile, and A* finds paths along those links.
    /// </summary>
    class Graph
    {
        const int size = 64;

        Game game;
        int scale = 20;
        MapTile[,] tiles = new MapTile[size, size];

        VertexPositionColor[] links;

        public Graph(Game game)
        {
            this.game = game;
        }

        public int Scale
        {
            get { return scale; }
        }

        /// <summary>
        /// Makes every tile walkable, links them all, and builds the drawing.
        /// </summary>
        public void Initialize()
        {
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                    tiles[x, y] = new MapTile(x, y);
            }
            UpdatePathFinding(new Point(size / 2, size / 2), new Point(size, size));
            CreateGraph();
        }

        public bool Within(Point tile)
        {
            return tile.X >= 0 && tile.Y >= 0 && tile.X < size && tile.Y < size;
        }

        /// <summary>
        /// The tile at x, y, or null off the grid.
        /// </summary>
        public MapTile GetMapTile(int x, int y)
        {
            if (!Within(new Point(x, y)))
                return null;
            return tiles[x, y];
        }

        bool IsWalkable(int x, int y)
        {
            MapTile tile = GetMapTile(x, y);
            return tile != null && tile.walkable;
        }

        /// <summary>
        /// Relinks the tiles within size / 2 of tile, and one more ring whose links may have led
        /// into them.
        /// </summary>
        public void UpdatePathFinding(Point tile, Point size)
        {
            for (int y = tile.Y - size.Y / 2 - 1; y <= tile.Y + size.Y / 2 + 1; y++)
            {
                for (int x = tile.X - size.X / 2 - 1; x <= tile.X + size.X / 2 + 1; x++)
                {
                    MapTile mapTile = GetMapTile(x, y);
                    if (mapTile == null)
                        continue;
                    mapTile.neighbours.Clear();
                    if (!mapTile.walkable)
                        continue;
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            if ((dx == 0 && dy == 0) || !IsWalkable(x + dx, y + dy))
                                continue;
                            if (dx != 0 && dy != 0 && (!IsWalkable(x + dx, y) || !IsWalkable(x, y + dy)))
                                continue;
                            mapTile.neighbours.Add(tiles[x + dx, y + dy]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The world point at the middle of a tile, on the ground.
        /// </summary>
        Vector3 Centre(MapTile tile)
        {
            return new Vector3(tile.position.X * scale + scale / 2, 0, tile.position.Y * scale + scale / 2);
        }

        static float Distance(MapTile tile1, MapTile tile2)
        {
            float dx = tile1.position.X - tile2.position.X;
            float dy = tile1.position.Y - tile2.position.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// A* from start to goal over the links: the centres of the tiles after start, up to
        /// goal's, or null when no path reaches goal.
        /// </summary>
        public List<Vector3> FindPath(Point start, Point goal)
        {
            MapTile startTile = GetMapTile(start.X, start.Y);
            MapTile goalTile = GetMapTile(goal.X, goal.Y);
            if (startTile == null || goalTile == null)
                return null;

            Dictionary<MapTile, float> cost = new Dictionary<MapTile, float>();
            Dictionary<MapTile, MapTile> cameFrom = new Dictionary<MapTile, MapTile>();
            PriorityQueue<MapTile, float> open = new PriorityQueue<MapTile, float>();
            cost[startTile] = 0;
            open.Enqueue(startTile, Distance(startTile, goalTile));

            MapTile current;
            float priority;
            while (open.TryDequeue(out current, out priority))
            {
                if (current == goalTile)
                {
                    List<Vector3> path = new List<Vector3>();
                    for (MapTile tile = goalTile; tile != startTile; tile = cameFrom[tile])
                        path.Insert(0, Centre(tile));
                    return path;
                }
                foreach (MapTile next in current.neighbours)
                {
                    float newCost = cost[current] + Distance(current, next);
                    float oldCost;
                    if (!cost.TryGetValue(next, out oldCost) || newCost < oldCost)
                    {
                        cost[next] = newCost;
                        cameFrom[next] = current;
                        open.Enqueue(next, newCost + Distance(next, goalTile));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the drawing: a line for each link between walkable tiles.
        /// </summary>
        public void CreateGraph()
        {
            List<VertexPositionColor> vertices = new List<VertexPositionColor>();
            foreach (MapTile tile in tiles)
            {
                foreach (MapTile neighbour in tile.neighbours)
                {
                    // Each link is in both tiles' lists; it is drawn from the one further back.
                    if (neighbour.position.Y < tile.position.Y ||
                        (neighbour.position.Y == tile.position.Y && neighbour.position.X < tile.position.X))
                        continue;
                    vertices.Add(new VertexPositionColor(Centre(tile) + Vector3.Up, Color.Green));
                    vertices.Add(new VertexPositionColor(Centre(neighbour) + Vector3.Up, Color.Green));
                }
            }
            links = vertices.ToArray();
        }

        public void Draw(Matrix view, Matrix projection)
        {
            BoundingRenderer.DrawLines(game.GraphicsDevice, links, view, projection);
        }
    }
}
