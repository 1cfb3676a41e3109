/*
 * Keeps a uniform grid of rectangular cells, each listing the game objects that touch it, so
 * lookups only need the objects of nearby cells. The constructor lays out SizeX by SizeY cells of
 * Width by Height. putIntoCluster adds an object to the cell under its position and to the
 * neighbours its radius or rectangle reaches. getCluster and getClusters map points or rectangles
 * back to cells. Insertion never checks what a cell already holds, so resetClusters must empty the
 * lists before objects are inserted again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FishHunter
{
    /// <summary>
    /// One grid cell: its area in world coordinates and the objects filed into it since the last
    /// reset.
    /// </summary>
    public class Cluster
    {
        public Rectangle bounds;
        public List<GameObject> objects;
    }

    public class Clusters
    {
        /// <summary>
        /// Indexed [column, row]; SizeX and SizeY are the cell counts, Width and Height the size of
        /// one cell.
        /// </summary>
        public Cluster[,] clusters;
        public int SizeX;
        public int SizeY;
        public int Width;
        public int Height;

        /// <summary>
        /// Scratch point reused by the four corner checks in putIntoCluster.
        /// </summary>
        private Vector2 corner = Vector2.Zero;

        public Clusters(int x, int y, int width, int height)
        {
            clusters = new Cluster[x, y];
            SizeX = x;
            SizeY = y;
            Width = width;
            Height = height;

            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    clusters[i, j] = new Cluster();
                    // Cell (i, j) starts at i * width, j * height, so cells tile the area from the
                    // origin with no gaps; with width 100, cell (2, 0) covers X 200 to 299.
                    clusters[i, j].bounds.X = i * width;
                    clusters[i, j].bounds.Y = j * height;
                    clusters[i, j].bounds.Width = width;
                    clusters[i, j].bounds.Height = height;
                    clusters[i, j].objects = new List<GameObject>();
                }
            }
        }

        /// <summary>
        /// Files an object as a circle of the given radius: the cell holding its centre, each side
        /// neighbour the circle crosses into, and each diagonal neighbour whose shared corner lies
        /// within the radius. Each of these is a distinct cell, so one call adds the object to a
        /// cell at most once.
        /// </summary>
        public void putIntoCluster(GameObject e, float radius)
        {
            // The cast truncates toward zero, so a position between -Width and 0 still maps to
            // column 0, while anything at -Width or below gives a negative index and is dropped.
            int x = (int)(e.Position.X / Width);
            int y = (int)(e.Position.Y / Height);

            // special case left
            if ((x < 0) || (x >= SizeX)) return;
            // Objects whose centre falls outside the grid are not filed anywhere, even if their
            // radius reaches inside.
            if ((y < 0) || (y >= SizeY)) return;

            Cluster cluster = clusters[x, y];
            cluster.objects.Add(e);

            // special case in cluster on the left side
            if ((x > 0) && (e.Position.X - radius < cluster.bounds.X))
            {
                clusters[x - 1, y].objects.Add(e);
            }

            // special case in cluster on the right side
            if ((x + 1 < SizeX) && ((e.Position.X + radius > cluster.bounds.X + cluster.bounds.Width)))
            {
                clusters[x + 1, y].objects.Add(e);
            }

            // special case in cluster on the up side
            if ((y > 0) && (e.Position.Y - radius < cluster.bounds.Y))
            {
                clusters[x, y - 1].objects.Add(e);
            }
            
            // special case in cluster on the down side
            if ((y + 1 < SizeY) && ((e.Position.Y + radius > cluster.bounds.Y + cluster.bounds.Height)))
            {
                clusters[x, y + 1].objects.Add(e);
            }
            
            // special case in cluster upper left corner
            if ((x > 0) && (y > 0))
            {
                corner.X = cluster.bounds.X;
                corner.Y = cluster.bounds.Y;
                if (Vector2.Distance(corner, e.Position) < radius)
                {
                    clusters[x - 1, y - 1].objects.Add(e);
                }
            }
            
            // special case in cluster upper right corner
            if ((x + 1 < SizeX) && (y > 0))
            {
                corner.X = cluster.bounds.X + cluster.bounds.Width;
                corner.Y = cluster.bounds.Y;
                if (Vector2.Distance(corner, e.Position) < radius)
                {
                    clusters[x + 1, y - 1].objects.Add(e);
                }
            }

            // special case in cluster down left corner
            if ((x > 0) && (y + 1 < SizeY))
            {
                corner.X = cluster.bounds.X;
                corner.Y = cluster.bounds.Y + cluster.bounds.Height;
                if (Vector2.Distance(corner, e.Position) < radius)
                {
                    clusters[x - 1, y + 1].objects.Add(e);
                }
            }            

            // special case in cluster down right corner
            if ((x + 1 < SizeX) && (y + 1 < SizeY))
            {
                corner.X = cluster.bounds.X + cluster.bounds.Width;
                corner.Y = cluster.bounds.Y + cluster.bounds.Height;
                if (Vector2.Distance(corner, e.Position) < radius)
                {
                    clusters[x + 1, y + 1].objects.Add(e);
                }
            }
        }

        /// <summary>
        /// Files an object by the cells under the four corners of its rectangle plus the cell under
        /// its position; the local list records which cells have already received it so no cell
        /// gets it twice. Only corner cells are used, so a rectangle spanning three or more cells
        /// in a row only reaches the cells holding its corners.
        /// </summary>
        public void putIntoCluster(GameObject e, Rectangle rect)
        {
            List<Cluster> Clusters = new List<Cluster>();
            Cluster cluster = null;

            // Top left corner
            int x = rect.X / Width;
            int y = rect.Y / Height;
            if ((x >= 0) && (x < SizeX) && (y >= 0) && (y < SizeY))
            {
                cluster = clusters[x, y];
                cluster.objects.Add(e);
                Clusters.Add(cluster);
            }

            // Top Right corner
            int x2 = (rect.X + rect.Width) / Width;
            int y2 = rect.Y / Height;
            // x still holds the top-left column here; if the right edge is in the same column the
            // top-right cell is the one already added.
            if (x != x2)
            {
                x = x2;
                if ((x >= 0) && (x < SizeX) && (y >= 0) && (y < SizeY))
                {
                    cluster = clusters[x, y];
                    if (!Clusters.Contains(cluster))
                    {
                        cluster.objects.Add(e);
                        Clusters.Add(cluster);
                    }
                }
            }

            // Button left corner
            x2 = rect.X / Width;
            y2 = (rect.Y + rect.Height) / Height;
            // Bottom-left is only tried when the bottom edge falls in another row; x is reset to
            // the left column because the step above may have moved it right.
            if (y != y2)
            {
                y = y2;
                x = x2;
                if ((x >= 0) && (x < SizeX) && (y >= 0) && (y < SizeY))
                {
                    cluster = clusters[x, y];
                    if (!Clusters.Contains(cluster))
                    {
                        cluster.objects.Add(e);
                        Clusters.Add(cluster);
                    }
                }
            }

            // Button right corner
            x2 = (rect.X + rect.Width) / Width;
            y2 = (rect.Y + rect.Height) / Height;
            // y is now the bottom row if the rectangle spans two rows, otherwise still the top
            // row; in that second case x already equals the right column when the top-right step
            // ran, so nothing is added again.
            if (x != x2)
            {
                x = x2;
                if ((x >= 0) && (x < SizeX) && (y >= 0) && (y < SizeY))
                {
                    cluster = clusters[x, y];
                    if (!Clusters.Contains(cluster))
                    {
                        cluster.objects.Add(e);
                        Clusters.Add(cluster);
                    }
                }
            }

            // The cell under the position is added as well, since the position need not lie inside
            // the rectangle.
            x = (int)(e.Position.X / Width);
            y = (int)(e.Position.Y / Height);
            // special case left
            if ((x < 0) || (x >= SizeX)) return;
            // An out-of-grid position ends the call here; the cells filed above keep the object.
            if ((y < 0) || (y >= SizeY)) return;
            cluster = clusters[x, y];
            if (!Clusters.Contains(cluster))
            {
                cluster.objects.Add(e);
                Clusters.Add(cluster);
            }

            Clusters.Clear();
            Clusters = null;
        }

        public Cluster getCluster(Vector2 pos)
        {
            // Coordinates are truncated to whole numbers before the cell lookup.
            return getCluster((int)pos.X, (int)pos.Y);
        }

        /// <summary>
        /// Takes world coordinates, not cell indices, and returns null outside the grid. Example
        /// with Width 100: x = 250 gives column 2; x = -50 truncates to column 0.
        /// </summary>
        public Cluster getCluster(int x, int y)
        {
            x /= Width;
            y /= Height;

            if ((x >= 0) && (y >= 0) && (x < SizeX) && (y < SizeY))
            {
                return clusters[x, y];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the distinct cells under the rectangle's four corners, from one to four of them,
        /// or none when every corner is outside the grid; the order is top-left, top-right,
        /// bottom-left, bottom-right.
        /// </summary>
        public Cluster[] getClusters(Rectangle rect)
        {
            List<Cluster> arr = new List<Cluster>();

            // up left corner
            Cluster cluster = getCluster(rect.X, rect.Y);
            if (cluster != null)
                arr.Add(cluster);

            // up right corner
            cluster = getCluster(rect.X + rect.Width, rect.Y);
            if (cluster != null)
            {
                if (!arr.Contains(cluster))
                    arr.Add(cluster);
            }

            // down left corner
            cluster = getCluster(rect.X, rect.Y + rect.Height);
            if (cluster != null)
            {
                if (!arr.Contains(cluster))
                    arr.Add(cluster);
            }

            // down right corner
            cluster = getCluster(rect.X + rect.Width, rect.Y + rect.Height);
            if (cluster != null)
            {
                if (!arr.Contains(cluster))
                    arr.Add(cluster);
            }

            return arr.ToArray();
        }

        /// <summary>
        /// Empties every cell's list but keeps the cells and their bounds, so the grid can be
        /// refilled each time without adding to stale entries.
        /// </summary>
        public void resetClusters()
        {
            for (int i = 0; i < SizeX; i++)
            {
                for (int j = 0; j < SizeY; j++)
                {
                    clusters[i, j].objects.Clear();
                }
            }
        }
    }
}
