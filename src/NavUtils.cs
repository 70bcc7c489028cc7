namespace Base.Nav
{
    using System;

    public static class NavUtils
    {
        /// <summary>
        /// Squared distance from a point to segment AB in 3D. The squared form avoids a square root
        /// when comparing distances.
        /// </summary>
        public static float PointSegmentDistanceSq(float px, float py, float pz,
            float ax, float ay, float az,
            float bx, float by, float bz)
        {
            // Calculate the vector of the line segment
            float lineVecX = bx - ax;
            float lineVecY = by - ay;
            float lineVecZ = bz - az;

            // Calculate the vector from the starting point of the line segment to the given point
            float pointVecX = px - ax;
            float pointVecY = py - ay;
            float pointVecZ = pz - az;

            // Calculate the squared length of the line segment
            float lineLenSq = lineVecX * lineVecX + lineVecY * lineVecY + lineVecZ * lineVecZ;
            // An exact zero test: only a fully degenerate segment takes this branch, unlike the 2D
            // overload, which uses a tolerance.
            if (lineLenSq == 0)
            {
                // The line segment is actually a point, return distance to that point
                return pointVecX * pointVecX + pointVecY * pointVecY + pointVecZ * pointVecZ;
            }

            // Calculate the dot product of the line segment vector and the point vector along the line
            float dotProduct = lineVecX * pointVecX + lineVecY * pointVecY + lineVecZ * pointVecZ;
            // t is the projection of P onto AB as a fraction of its length: 0 at A, 1 at B.
            float t = dotProduct / lineLenSq;

            if (t < 0)
            {
                // The closest point on the line segment is the starting point
                return pointVecX * pointVecX + pointVecY * pointVecY + pointVecZ * pointVecZ;
            }

            if (t > 1)
            {
                // The closest point on the line segment is the ending point
                return (px - bx) * (px - bx) + (py - by) * (py - by) + (pz - bz) * (pz - bz);
            }

            // Calculate the distance between the closest point on the line segment and the given point
            float distX = ax + t * lineVecX - px;
            float distY = ay + t * lineVecY - py;
            float distZ = az + t * lineVecZ - pz;
            float distSq = distX * distX + distY * distY + distZ * distZ;
            return distSq;
        }
        /// <summary>
        /// 2D version, with the same clamping of t to the segment ends.
        /// </summary>
        public static float PointSegmentDistanceSq(float px, float py,
            float ax, float ay,
            float bx, float by)
        {
            // Calculate the vector of the line segment
            float lineVecX = bx - ax;
            float lineVecY = by - ay;

            // Calculate the vector from the starting point of the line segment to the given point
            float pointVecX = px - ax;
            float pointVecY = py - ay;

            // Calculate the squared length of the line segment
            float lineLenSq = lineVecX * lineVecX + lineVecY * lineVecY;
            if (Approximately(lineLenSq, 0))
            {
                // The line segment is actually a point, return distance to that point
                return pointVecX * pointVecX + pointVecY * pointVecY;
            }

            // Calculate the dot product of the line segment vector and the point vector along the line
            float dotProduct = lineVecX * pointVecX + lineVecY * pointVecY;
            float t = dotProduct / lineLenSq;

            if (t < 0)
            {
                // The closest point on the line segment is the starting point
                return pointVecX * pointVecX + pointVecY * pointVecY;
            }

            if (t > 1)
            {
                // The closest point on the line segment is the ending point
                return (px - bx) * (px - bx) + (py - by) * (py - by);
            }

            // Calculate the distance between the closest point on the line segment and the given point
            float distX = ax + t * lineVecX - px;
            float distY = ay + t * lineVecY - py;
            float distSq = distX * distX + distY * distY;
            return distSq;
        }

        /// <summary>
        /// Tests integer segments AB and CD for intersection. Touching at an endpoint counts, since
        /// both ranges are inclusive.
        /// </summary>
        public static bool SegmentsIntersect(int ax, int ay, int bx, int by, int cx, int cy, int dx, int dy)
        {
            int abX = bx - ax;
            int abY = by - ay;
            int acX = ax - cx;
            int acY = ay - cy;
            int cdX = dx - cx;
            int cdY = dy - cy;

            // The integer cross products can overflow for large coordinates.
            int t = acY * cdX - acX * cdY;
            int u = abX * cdY - abY * cdX;
            // Parallel segments that do not lie on one line never intersect.
            if (u == 0 && t != 0)
            {
                return false;
            }

            // When u and t are both zero the segments are collinear, and the float division gives
            // NaN. Every comparison with NaN is false, so the method returns false.
            float f1 = t / (float)u;
            float f2 = (acY * abX - acX * abY) / (float)u;

            if (f1 >= 0 && f1 <= 1 && f2 >= 0 && f2 <= 1)
            {
                return true;
            }

            return false;
        }

        public static bool Approximately(float a, float b)
        {
            float num = Abs(b - a);
            // Relative tolerance of 1e-6 of the larger magnitude, with a floor of 8e-8 so values
            // near zero still compare equal.
            return num < Max(1E-06f * Max(Abs(a), Abs(b)), 8E-08f);
        }

        public static float Abs(float a)
        {
            if (a < 0) return -a;
            return a;
        }

        public static int Abs(int a)
        {
            // int.MinValue has no positive counterpart, so it comes back unchanged.
            if (a < 0) return -a;
            return a;
        }

        public static float Max(float a, float b)
        {
            if (a > b) return a;
            return b;
        }

        public static float Min(float a, float b)
        {
            if (a < b) return a;
            return b;
        }
        
        public static int Max(int a, int b)
        {
            if (a > b) return a;
            return b;
        }

        public static int Min(int a, int b)
        {
            if (a < b) return a;
            return b;
        }
        
        public static int FloorToInt(float a)
        {
            return (int)Math.Floor(a);
        }
        
        public static int CeilToInt(float a)
        {
            return (int)Math.Ceiling(a);
        }
        
        public static int RoundToInt(float a)
        {
            // Math.Round uses banker's rounding by default, so 2.5 becomes 2.
            return (int)Math.Round(a);
        }

        public static float Sqrt(float val) => (float)Math.Sqrt(val);
    }
}
