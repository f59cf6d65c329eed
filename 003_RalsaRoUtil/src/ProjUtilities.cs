/*
 * Converts points between WGS84 longitude/latitude and a configured coordinate system, in both
 * directions. FromWSG84 reprojects through the caller's proj4 delegate, adds a grid correction,
 * the configured offset and scale, rotates, and optionally swaps X and Y. ToWSG84 undoes these
 * steps in reverse order before reprojecting back. The grid correction comes from locating the
 * grid cell around the point, using a bisection search and then a walk between neighbouring cells.
 * It then bilinearly interpolates the offsets stored at that cell's four corners.
 */
using System;
using CalbedexInternal;
using RalsaRo.Geometry2D;

namespace RalsaRo.Util
{
    class ProjUtilities
    {
        /// <summary>
        /// Proj4 definition of WGS84 longitude/latitude, passed as the source or target projection
        /// string to the reprojection delegate.
        /// </summary>
        public static readonly string wsg84Code = "+proj=longlat +datum=WGS84 +no_defs";
        /// <summary>
        /// The delegate is called as (coordinates, from definition, to definition), and its first
        /// two returned values are read as X and Y. The grid offset is looked up with the same
        /// swapped point in the grid's from-WGS84 table. It is added before the configured offset,
        /// and the scale multiplies the whole sum.
        /// </summary>
        public static Double2 FromWSG84(EPSGCoordinateSystemEntry coordinateSystem, Double2 latLon, Func<double[], string, string, double[]> proj4Reproject)
        {
            // latlng are swapped, since the server expect it to be ordered as ['y', 'x', 'z'] as defined in the EPSGCoordinateSystemEntryController.py

            // Projection 
            double[] projPoint = proj4Reproject(new double[] { latLon.Y, latLon.X }, ProjUtilities.wsg84Code, coordinateSystem.Code);
            var projCoord = new Double2(projPoint[0], projPoint[1]);

            // Grid offset compensation
            var offsetVal = ComputeOffset(coordinateSystem.Grid, new Double2(latLon.Y, latLon.X), true);

            // Scale and Offset
            Double2 scaledCoord =
                       (projCoord + offsetVal + new Double2(coordinateSystem.AdvancedSettings.OffsetX, coordinateSystem.AdvancedSettings.OffsetY))
                       * coordinateSystem.AdvancedSettings.Scale;

            // Rotation
            var rotatedCartesian = RotatePointToSystem(coordinateSystem, scaledCoord);

            // Handle XY-swap if necessary
            return GetCorrectedXY(coordinateSystem, rotatedCartesian);
        }

        /// <summary>
        /// Inverse of FromWSG84. The steps run backwards (swap, rotate back, divide by scale,
        /// subtract configured offset, subtract grid offset, reproject), since each forward step
        /// works on the output of the one before. Scale must be non-zero.
        /// </summary>
        public static Double2 ToWSG84(EPSGCoordinateSystemEntry coordinateSystem, Double2 p, Func<double[], string, string, double[]> proj4Reproject)
        {
            var swappedXYCartesian = GetCorrectedXY(coordinateSystem, p);

            var rotatedBackCartesian = RotatePointFromSystem(coordinateSystem, swappedXYCartesian);
            var scaledBack = rotatedBackCartesian * (1 / coordinateSystem.AdvancedSettings.Scale)
                - new Double2(coordinateSystem.AdvancedSettings.OffsetX, coordinateSystem.AdvancedSettings.OffsetY);

            // The grid correction here is looked up in the to-WGS84 table at the point before the
            // correction is removed.
            var offsetVal = ComputeOffset(coordinateSystem.Grid, scaledBack, false);
            var offsetRemovedCoord = scaledBack - offsetVal;

            // Reproject           
            double[] wsg84Point = proj4Reproject(new double[] { offsetRemovedCoord.X, offsetRemovedCoord.Y }, coordinateSystem.Code, ProjUtilities.wsg84Code);

            // x and y are swapped, since the server expets it to be ordered as ['y', 'x', 'z'] as defined in the EPSGCoordinateSystemEntryController.py
            return new Double2(wsg84Point[1], wsg84Point[0]);
        }

        /// <summary>
        /// Rotates by minus the configured angle in radians, which is clockwise for positive
        /// values. With rotation π/2, (1, 0) becomes (0, -1), and RotatePointFromSystem turns it
        /// back into (1, 0).
        /// </summary>
        static Double2 RotatePointToSystem(EPSGCoordinateSystemEntry coordinateSystem, Double2 p)
        {
            var rotation = coordinateSystem.AdvancedSettings.Rotation;

            var hatX = p.X * Math.Cos(rotation) + p.Y * Math.Sin(rotation);
            var hatY = p.Y * Math.Cos(rotation) - p.X * Math.Sin(rotation);

            return new Double2(hatX, hatY);
        }

        /// <summary>
        /// Rotation by plus the configured angle, the exact inverse of RotatePointToSystem, so both
        /// directions must use the same entry.
        /// </summary>
        static Double2 RotatePointFromSystem(EPSGCoordinateSystemEntry coordinateSystem, Double2 pHat)
        {
            var rotation = coordinateSystem.AdvancedSettings.Rotation;

            var x = pHat.X * Math.Cos(rotation) - pHat.Y * Math.Sin(rotation);
            var y = pHat.X * Math.Sin(rotation) + pHat.Y * Math.Cos(rotation);

            return new Double2(x, y);
        }

        /// <summary>
        /// Swapping is its own inverse, so the same method serves both directions.
        /// </summary>
        static Double2 GetCorrectedXY(EPSGCoordinateSystemEntry coordinateSystem, Double2 p)
        {
            if (coordinateSystem.AdvancedSettings.Inverted)
            {
                return new Double2(p.Y, p.X);
            }
            return p;
        }

        /// <summary>
        /// Returns a zero offset when no grid is configured. It also returns zero when the point is
        /// outside the box spanned by the values of tile (0, 0) and tile (Width-1, Height-1). The
        /// test is strict, so a point exactly on that box's edge also gets zero. useLatLon picks
        /// which of the grid's two tables every tile lookup reads.
        /// </summary>
        static Double2 ComputeOffset(EPSGGrid grid, Double2 p, bool useLatLon)
        {
            if (grid == null)
            {
                return new Double2(0.0, 0.0);
            }

            // Determine if we are in suppoerted area
            var area1 = GetTile(grid, 0, 0, useLatLon).Value;
            var area2 = GetTile(grid, grid.Width - 1, grid.Height - 1, useLatLon).Value;
            bool inSupportedArea = Math.Max(area1.X, area2.X) > p.X &&
                                   Math.Min(area1.X, area2.X) < p.X &&
                                   Math.Max(area1.Y, area2.Y) > p.Y &&
                                   Math.Min(area1.Y, area2.Y) < p.Y;

            if (!inSupportedArea)
            {
                return new Double2(0.0, 0.0);
            }

            var boundries = GetCornerValues(grid, p.X, p.Y, useLatLon);

            // Corners are passed in the order BilinearInterpolation expects: tile1 and tile2 share
            // row MaxY, tile3 and tile4 share row MinY, and tile1 and tile3 lie in column MaxX.
            var maxMax = GetTile(grid, boundries.MaxX, boundries.MaxY, useLatLon);
            var minMax = GetTile(grid, boundries.MinX, boundries.MaxY, useLatLon);
            var maxMin = GetTile(grid, boundries.MaxX, boundries.MinY, useLatLon);
            var minMin = GetTile(grid, boundries.MinX, boundries.MinY, useLatLon);

            return BilinearInterpolation(p.X, p.Y, maxMax, minMax, maxMin, minMin);
        }

        /// <summary>
        /// First interpolates linearly along Value.Y within each row pair (tile1-tile2 and
        /// tile3-tile4). It then blends the two row results along Value.X, using the average of the
        /// fractions measured on the two columns. Example: tiles at (0,1), (0,0), (1,1), (1,0) with
        /// X offsets 4, 0, 8, 2 and point (0.5, 0.5) give hatX1 = 2, hatX2 = 5 and xOut = 0.5·2 +
        /// 0.5·5 = 3.5.
        /// </summary>
        static Double2 BilinearInterpolation(double x, double y, Tile tile1, Tile tile2, Tile tile3, Tile tile4)
        {
            // Perform bilinear interpolation for the respective axis on both points
            double hatX1 = (tile1.Value.Y - y) / (tile1.Value.Y - tile2.Value.Y) * tile2.Offset.X + (y - tile2.Value.Y) / (tile1.Value.Y - tile2.Value.Y) * tile1.Offset.X;
            double hatY1 = (tile1.Value.Y - y) / (tile1.Value.Y - tile2.Value.Y) * tile2.Offset.Y + (y - tile2.Value.Y) / (tile1.Value.Y - tile2.Value.Y) * tile1.Offset.Y;

            double hatX2 = (tile3.Value.Y - y) / (tile3.Value.Y - tile4.Value.Y) * tile4.Offset.X + (y - tile4.Value.Y) / (tile3.Value.Y - tile4.Value.Y) * tile3.Offset.X;
            double hatY2 = (tile3.Value.Y - y) / (tile3.Value.Y - tile4.Value.Y) * tile4.Offset.Y + (y - tile4.Value.Y) / (tile3.Value.Y - tile4.Value.Y) * tile3.Offset.Y;

            // Interpolate the points vertically
            var xOut = ((tile4.Value.X - x) / (tile4.Value.X - tile2.Value.X) + (tile3.Value.X - x) / (tile3.Value.X - tile1.Value.X)) / 2.0 * hatX1
                       + ((x - tile2.Value.X) / (tile4.Value.X - tile2.Value.X) + (x - tile1.Value.X) / (tile3.Value.X - tile1.Value.X)) / 2.0 * hatX2;
            var yOut = ((tile4.Value.X - x) / (tile4.Value.X - tile2.Value.X) + (tile3.Value.X - x) / (tile3.Value.X - tile1.Value.X)) / 2.0 * hatY1
                       + ((x - tile2.Value.X) / (tile4.Value.X - tile2.Value.X) + (x - tile1.Value.X) / (tile3.Value.X - tile1.Value.X)) / 2.0 * hatY2;

            return new Double2(xOut, yOut);
        }

        /// <summary>
        /// Cell found by GetCornerValues: MinX/MaxX are adjacent column indices (the i argument of
        /// GetTile) and MinY/MaxY are adjacent row indices (the j argument).
        /// </summary>
        struct BBox
        {
            public int MinX;
            public int MinY;
            public int MaxX;
            public int MaxY;
        }
        /// <summary>
        /// Bisects column indices along row 0, raising the lower bound while the tile's Value.Y is
        /// above targetY. It then bisects row indices along the column found, the same way with
        /// Value.X against targetX. The neighbours on each side of the resulting tile pick the
        /// adjacent pair whose values bracket the target, with the +1 side winning when both do,
        /// and fields left unset stay 0. Finally the cell is shifted one step at a time until the
        /// target lies inside its four corners.
        /// </summary>
        static BBox GetCornerValues(EPSGGrid grid, double targetX, double targetY, bool useLatLon)
        {
            double minXidx = 0.0;
            double minYidx = grid.Height - 1.0;
            double maxXidx = 0.0;
            double maxYidx = grid.Width - 1.0;

            // Search for relevant coordinates in x-axis
            int y = 0;
            // In this method y holds a column index and x a row index, matching the i and j
            // arguments of GetTile.
            int x = 0;
            Tile tile;
            while (maxXidx < maxYidx)
            {
                y = (int)Math.Floor((maxXidx + maxYidx) / 2.0);
                tile = GetTile(grid, y, x, useLatLon);

                if (tile.Value.Y > targetY)
                {
                    maxXidx = y + 1.0;
                }
                else
                {
                    maxYidx = y - 1.0;
                }
            }

            // Search for relevant coordinates in y-axis
            y = (int)Math.Floor((maxXidx + maxYidx) / 2.0);
            while (minXidx < minYidx)
            {
                x = (int)Math.Floor((minXidx + minYidx) / 2.0);
                tile = GetTile(grid, y, x, useLatLon);

                if (tile.Value.X > targetX)
                {
                    minXidx = x + 1.0;
                }
                else
                {
                    minYidx = x - 1.0;
                }
            }

            // Determine four corners
            x = (int)Math.Floor((minXidx + minYidx) / 2.0);
            var boundries = new BBox();
            Tile neighboor;

            tile = GetTile(grid, y, x, useLatLon);
            if (x > 0)
            {
                neighboor = GetTile(grid, y, x - 1, useLatLon);
                if ((tile.Value.X >= targetX && targetX >= neighboor.Value.X) || (tile.Value.X <= targetX && targetX <= neighboor.Value.X))
                {
                    boundries.MinY = x - 1;
                    boundries.MaxY = x;
                }
            }
            if (x < grid.Height - 1)
            {
                neighboor = GetTile(grid, y, x + 1, useLatLon);
                if ((tile.Value.X >= targetX && targetX >= neighboor.Value.X) || (tile.Value.X <= targetX && targetX <= neighboor.Value.X))
                {
                    boundries.MinY = x;
                    boundries.MaxY = x + 1;
                }
            }
            if (y > 0)
            {
                neighboor = GetTile(grid, y - 1, x, useLatLon);
                if ((tile.Value.Y >= targetY && targetY >= neighboor.Value.Y) || (tile.Value.Y <= targetY && targetY <= neighboor.Value.Y))
                {
                    boundries.MinX = y - 1;
                    boundries.MaxX = y;
                }
            }
            if (y < grid.Width - 1)
            {
                neighboor = GetTile(grid, y + 1, x, useLatLon);
                if ((tile.Value.Y >= targetY && targetY >= neighboor.Value.Y) || (tile.Value.Y <= targetY && targetY <= neighboor.Value.Y))
                {
                    boundries.MinX = y;
                    boundries.MaxX = y + 1;
                }
            }

            var convexPoint = new Double2(targetX, targetY);

            // Iterate as long as the point is not inside the convex four corner area
            while (true)
            {
                var maxMax = GetTile(grid, boundries.MaxX, boundries.MaxY, useLatLon);
                var minMax = GetTile(grid, boundries.MinX, boundries.MaxY, useLatLon);
                var maxMin = GetTile(grid, boundries.MaxX, boundries.MinY, useLatLon);
                var minMin = GetTile(grid, boundries.MinX, boundries.MinY, useLatLon);

                // Each test takes one edge of the cell and checks which side of it the target lies
                // on. A negative value means the target is outside that edge, so the cell moves
                // one column or row toward it. The loop ends only when all four values are
                // non-negative, that is, when the target is inside or on the cell.
                if (GetAreaOfTiles(minMax, minMin, convexPoint) < 0.0)
                {
                    boundries.MinX--;
                    boundries.MaxX--;
                }
                else if (GetAreaOfTiles(minMin, maxMin, convexPoint) < 0.0)
                {
                    boundries.MinY--;
                    boundries.MaxY--;
                }
                else if (GetAreaOfTiles(maxMin, maxMax, convexPoint) < 0.0)
                {
                    boundries.MinX++;
                    boundries.MaxX++;
                }
                else if (GetAreaOfTiles(maxMax, minMax, convexPoint) < 0.0)
                {
                    boundries.MinY++;
                    boundries.MaxY++;
                }
                else
                {
                    break;
                }
            }

            return boundries;
        }

        /// <summary>
        /// Cross product from Double2.Cross of (tile1 - tile2) and (target - tile2); the caller
        /// uses only its sign, which tells the target's side of the line from tile2 to tile1.
        /// </summary>
        static double GetAreaOfTiles(Tile tile1, Tile tile2, Double2 targetPoint)
        {
            var v1 = tile1.Value - tile2.Value;
            var v2 = targetPoint - tile2.Value;

            return Double2.Cross(v1, v2);
        }

        /// <summary>
        /// One grid node: Value is its coordinate and Offset is the correction stored there.
        /// </summary>
        struct Tile
        {
            public Double2 Offset;
            public Double2 Value;
        };
        /// <summary>
        /// Tables are flattened row by row: column i and row j read entry Width·j + i, so with
        /// Width 10, (3, 2) reads entry 23. useLatLon selects the from-WGS84 table, otherwise the
        /// to-WGS84 table is read.
        /// </summary>
        static Tile GetTile(EPSGGrid grid, int i, int j, bool useLatLon)
        {
            EPSGGridPoint point;
            if (useLatLon)
            {
                point = grid.GridFromWSG84[grid.Width * j + i];
            }
            else
            {
                point = grid.GridToWSG84[grid.Width * j + i];
            }

            return new Tile
            {
                Offset = new Double2(point.OffsetX, point.OffsetY),
                Value = new Double2(point.x, point.y)
            };

        }

    }
}
