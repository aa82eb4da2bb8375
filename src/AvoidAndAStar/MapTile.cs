using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AvoidAndAStar
{
    /// <summary>
    /// One square of the ground, Graph.Scale units wide.
    /// </summary>
    class MapTile
    {
        public bool walkable = true;
        public Point position;

        /// <summary>
        /// The walkable tiles one step away, which A* may move to; empty while this tile is not
        /// walkable.
        /// </summary>
        public List<MapTile> neighbours = new List<MapTile>();

        public MapTile(int x, int y)
        {
            position = new Point(x, y);
        }
    }
}
