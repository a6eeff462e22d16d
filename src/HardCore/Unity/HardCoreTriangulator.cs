/*
 * Triangulates a simple polygon by ear clipping and returns triangle indices into the input list.
 * Each overload first uses the signed area to put a working index array V in counterclockwise
 * order. It then walks consecutive vertex triples, cutting off a triangle whenever Snip finds it
 * convex and free of other remaining vertices, and finally reverses the collected indices. The
 * Vector3 overload repeats the same steps on x and y only, after an editor-only check that every z
 * is near zero.
 */
namespace HardCore.Unity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public static class HardCoreTriangulator
    {
        /// <summary>
        /// Triangulates the specified points and returns a list of indices.
        /// </summary>
        /// <returns>The generated list of indices.</returns>
        /// <param name="points">The 2D points.</param>
        public static int[] Triangulate(IList<Vector2> points)
        {
            var indices = new List<int>();

            int n = points.Count;
            // Fewer than three points cannot form a triangle, so an empty array is returned.
            if (n < 3)
            {
                return indices.ToArray();
            }

            int[] V = new int[n];
            // A positive signed area means counterclockwise order, which is kept as is. Otherwise
            // V lists the points backwards, so the clipping below always sees counterclockwise
            // order.
            if (Area(points) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    V[i] = i;
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    V[i] = (n - 1) - i;
                }
            }

            int nv = n;
            // Guard against endless looping: if 2*nv steps pass without clipping an ear, the
            // polygon is treated as degenerate and the partial result is returned, reversed like a
            // full one.
            int count = 2 * nv;
            // v carries over between passes, so the search resumes after the last examined vertex.
            // a, b and c are consecutive positions in V that wrap to 0 at nv. For the unit square
            // (0,0),(1,0),(1,1),(0,1), the first pass tests positions 3,0,1 and clips that
            // triangle, and the second pass clips 1,2,3.
            for (int v = nv - 1, a = 0, b = nv - 1, c = 0; nv > 2; )
            {
                if ((count--) <= 0)
                {
                    // Error, probably bad polygon
                    break;
                }

                a = v;
                if (nv <= a)
                {
                    a = 0;
                }

                b = a + 1;
                if (nv <= b)
                {
                    b = 0;
                }

                v = b;

                c = b + 1;
                if (nv <= c)
                {
                    c = 0;
                }

                // On success the triangle's original point indices are recorded, and b is removed
                // from V by shifting every later entry down one place.
                if (Snip(points, a, b, c, nv, V))
                {
                    int s = V[a];
                    int t = V[b];
                    int u = V[c];
                    indices.Add(s);
                    indices.Add(t);
                    indices.Add(u);
                    for (int i = b, j = b + 1; j < nv; i++, j++)
                    {
                        V[i] = V[j];
                    }

                    nv--;
                    // Each clip resets the budget, so only an unbroken run of failed tests ends
                    // the loop early.
                    count = 2 * nv;
                }
            }

            // Reversing flips each triangle's vertex order as well as the triangle order, so
            // counterclockwise ears come out clockwise. The square above yields 3,2,1,1,0,3.
            indices.Reverse();
            return indices.ToArray();
        }

        /// <summary>
        /// Triangulates the specified flat 3D points and returns a list of indices.
        /// </summary>
        /// <returns>The generated array of indices.</returns>
        /// <param name="points">The flat 3D points.</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when points list is not flat.</exception>
        public static int[] Triangulate(IList<Vector3> points)
        {
            // The flatness check runs only in the editor. In a player, z values are simply dropped
            // by the Vector2 casts below.
            if (Application.isEditor)
            {
                // Safe check
                if (points.Any(v => Mathf.Abs(v.z) > 0.0001f))
                {
                    // Oh, notz!
                    var oops = points.First(v => Mathf.Abs(v.z) > 0.0001f);
                    // Reports the position of the first point whose z exceeds 0.0001 in magnitude.
                    throw new ArgumentOutOfRangeException(
                        "points",
                        string.Format(
                            "Points list is not flat: Element {0} has non-zero Z value {1:0.000000}!",
                            points.IndexOf(oops),
                            oops.z));
                }
            }

            var indices = new List<int>();

            int n = points.Count;
            if (n < 3)
            {
                return indices.ToArray();
            }

            int[] V = new int[n];
            if (Area(points) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    V[i] = i;
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    V[i] = (n - 1) - i;
                }
            }

            int nv = n;
            int count = 2 * nv;
            for (int v = nv - 1, a = 0, b = nv - 1, c = 0; nv > 2; )
            {
                if ((count--) <= 0)
                {
                    // Error, probably bad polygon
                    break;
                }

                a = v;
                if (nv <= a)
                {
                    a = 0;
                }

                b = a + 1;
                if (nv <= b)
                {
                    b = 0;
                }

                v = b;

                c = b + 1;
                if (nv <= c)
                {
                    c = 0;
                }

                if (Snip(points, a, b, c, nv, V))
                {
                    int s = V[a];
                    int t = V[b];
                    int u = V[c];
                    indices.Add(s);
                    indices.Add(t);
                    indices.Add(u);
                    for (int i = b, j = b + 1; j < nv; i++, j++)
                    {
                        V[i] = V[j];
                    }

                    nv--;
                    count = 2 * nv;
                }
            }

            indices.Reverse();
            return indices.ToArray();
        }

        #region 2D Interal Functions

        /// <summary>
        /// Shoelace formula: half the sum of the cross products of consecutive points, closing from
        /// the last point back to the first. The result is positive for counterclockwise order, for
        /// example 1 for the unit square above.
        /// </summary>
        private static float Area(IList<Vector2> points)
        {
            int n = points.Count;
            float A = 0;
            for (int p = n - 1, q = 0; q < n; p = q++)
            {
                Vector2 pval = points[p];
                Vector2 qval = points[q];
                A += pval.x * qval.y - qval.x * pval.y;
            }

            return (A * .5f);
        }

        /// <summary>
        /// u, v and w are positions in V, and n is the number of vertices still in V, so only
        /// unclipped points are tested.
        /// </summary>
        private static bool Snip(IList<Vector2> points, int u, int v, int w, int n, int[] V)
        {
            Vector2 A = points[V[u]];
            Vector2 B = points[V[v]];
            Vector2 C = points[V[w]];

            // A cross product not above Mathf.Epsilon means the corner at B is reflex or the three
            // points are collinear, so the triangle is not an ear.
            if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            {
                return false;
            }

            for (int p = 0; p < n; p++)
            {
                if ((p == u) || (p == v) || (p == w))
                {
                    continue;
                }

                Vector2 P = points[V[p]];
                // A remaining point inside or on the candidate triangle would be cut off with it,
                // so the ear is rejected.
                if (InsideTriangle(A, B, C, P))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// P is inside when it lies on the inner side of all three edges, each tested by a cross
        /// product. Zero counts as inside, so points on an edge or vertex are included.
        /// </summary>
        private static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
        {
            float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
            float cCROSSap, bCROSScp, aCROSSbp;

            ax = C.x - B.x; ay = C.y - B.y;
            bx = A.x - C.x; by = A.y - C.y;
            cx = B.x - A.x; cy = B.y - A.y;
            apx = P.x - A.x; apy = P.y - A.y;
            bpx = P.x - B.x; bpy = P.y - B.y;
            cpx = P.x - C.x; cpy = P.y - C.y;

            aCROSSbp = ax * bpy - ay * bpx;
            cCROSSap = cx * apy - cy * apx;
            bCROSScp = bx * cpy - by * cpx;

            return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
        }

        #endregion

        #region 3D Internal Functions

        /// <summary>
        /// Same signed area as the 2D overload, computed from x and y only.
        /// </summary>
        private static float Area(IList<Vector3> points)
        {
            int n = points.Count;
            float A = 0;
            for (int p = n - 1, q = 0; q < n; p = q++)
            {
                Vector2 pval = (Vector2)points[p];
                Vector2 qval = (Vector2)points[q];
                A += pval.x * qval.y - qval.x * pval.y;
            }

            return (A * .5f);
        }

        /// <summary>
        /// Same ear test as the 2D overload, applied to the x and y of each point.
        /// </summary>
        private static bool Snip(IList<Vector3> points, int u, int v, int w, int n, int[] V)
        {
            Vector2 A = (Vector2)points[V[u]];
            Vector2 B = (Vector2)points[V[v]];
            Vector2 C = (Vector2)points[V[w]];

            if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            {
                return false;
            }

            for (int p = 0; p < n; p++)
            {
                if ((p == u) || (p == v) || (p == w))
                {
                    continue;
                }

                Vector2 P = (Vector2)points[V[p]];
                if (InsideTriangle(A, B, C, P))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool InsideTriangle(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
        {
            float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
            float cCROSSap, bCROSScp, aCROSSbp;

            ax = C.x - B.x; ay = C.y - B.y;
            bx = A.x - C.x; by = A.y - C.y;
            cx = B.x - A.x; cy = B.y - A.y;
            apx = P.x - A.x; apy = P.y - A.y;
            bpx = P.x - B.x; bpy = P.y - B.y;
            cpx = P.x - C.x; cpy = P.y - C.y;

            aCROSSbp = ax * bpy - ay * bpx;
            cCROSSap = cx * apy - cy * apx;
            bCROSScp = bx * cpy - by * cpx;

            return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
        }
        #endregion
    }
}
