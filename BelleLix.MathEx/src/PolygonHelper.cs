/*
 * Holds a cleaned-up ring of polygon vertices and computes properties of it: an ear-clipping
 * triangulation, a point-in-polygon test, and the signed area and centroid in the XY plane. The
 * constructor drops repeated and back-tracking points and cuts the input off where it returns to
 * an earlier vertex. Triangulate works on OrderedPoint copies, so each returned TriangleIndices
 * refers to positions in Points even after clipped vertices are removed. The inside tests sum
 * angles from MathUtil.GetVector3DAngle around the tested point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
    public class PolygonHelper
    {
        readonly Collection<Point3D> _points;
        public Collection<Point3D> Points
        {
            get { return _points; }
        }

        public PolygonHelper(IEnumerable<Point3D> points)
        {
            _points = new Collection<Point3D>();

            for (int i = 0; i < points.Count(); i++)
            {
                if (_points.Count() > 1)
                {
                    //如果最后的点和倒数第2个点都和当前点接近，则跳过当前点
                    var dir = _points.ElementAt(_points.Count() - 2) - points.ElementAt(i);
                    // A point equal to the one two back means the path went out and came straight
                    // back, e.g. A, B, A: B is removed and the second A is not added, leaving A.
                    if (dir.Length.EqualsZero())
                    {
                        _points.Remove(_points.ElementAt(_points.Count - 1));
                        continue;
                    }
                }

                if (_points.Count > 0)
                {
                    //如果上一个点和当前点接近，则跳过当前点
                    var dir = _points.ElementAt(_points.Count - 1) - points.ElementAt(i);
                    if (dir.Length.EqualsZero())
                    {
                        continue;
                    }
                }

                //如果当前点与已经存在的点接近，删除已经存在的点，并跳过当前点
                for (int j = 0; j < _points.Count; j++)
                {
                    if ((_points.ElementAt(j) - points.ElementAt(i)).Length.EqualsZero())
                    {
                        for (int k = 0; k < j; k++)
                        {
                            _points.RemoveAt(0);
                        }

                        // When the current point repeats an earlier one at index j, the points
                        // before j are dropped so the ring starts at that point, the current point
                        // is not added, and the rest of the input is ignored.
                        return;
                    }
                }

                _points.Add(points.ElementAt(i));
            }
        }

        public IEnumerable<TriangleIndices> Triangulate()
        {
            // Fewer than three points form no triangle, and null rather than an empty sequence is
            // returned.
            if (_points.Count < 3)
                return null;

            Collection<OrderedPoint> points = new Collection<OrderedPoint>();
            for (int i = 0; i < _points.Count; i++)
            {
                points.Add(new OrderedPoint { SeqNo = i, Point = _points.ElementAt(i) });
            }

            Collection<TriangleIndices> triangles = new Collection<TriangleIndices>();
            // Each pass clips one ear: its triangle is recorded and the ear vertex removed, so a
            // run that finishes turns n points into n - 2 triangles, e.g. a square gives two.
            while (points.Count > 3)
            {
                int vertex = GetConcaveVertex(points);
                if (vertex == -1)
                {
                    // No clippable vertex was found, so the whole triangulation is abandoned and
                    // the triangles already built are discarded.
                    return null;
                }

                triangles.Add(GenerateTriangleIndices(points, vertex));
                points.RemoveAt(vertex);
            }

            triangles.Add(GenerateTriangleIndices(points, 0));

            return triangles;
        }

        //判断点是否处在多边形内
        public bool IsPointInside(Point3D point)
        {
            // Sum the signed angle subtended by all vertices.

            double totalAngle = 0.0;

            // for every neighboring pair of vertices,

            for (int i = 0; i < _points.Count; ++i)
            {
                // find the vectors to the vertices of an edge.
                Vector3D u = _points.ElementAt(i) - point;
                // The last vertex pairs with the first, closing the ring.
                int j = i + 1;
                if (j >= _points.Count)
                    j -= _points.Count;
                Vector3D v = _points.ElementAt(j) - point;

                // take the angle subtended by the edge, and add it to the
                // accumulating total.
                double edgeAngle = MathUtil.GetVector3DAngle(u, v);
                totalAngle += edgeAngle;
            }

            // The total angle should be 2*Pi if point is in the polygon,
            // or zero if point is outside of the polygon.

            return Math.Abs(totalAngle) > Math.PI;
        }

        //计算多边形面积
        public double Area
        {
            get
            {
                double sum = 0;
                for (int i = 0; i < _points.Count; i++)
                {
                    // Shoelace formula on X and Y only, with Z ignored; the result is signed, e.g.
                    // the unit square (0,0),(1,0),(1,1),(0,1) sums to 2 and gives +1, while the
                    // reverse order gives -1.
                    int nextPoint = (i + 1) % _points.Count;
                    sum += _points.ElementAt(i).X * _points.ElementAt(nextPoint).Y
                    - _points.ElementAt(nextPoint).X * _points.ElementAt(i).Y;
                }

                return sum * 0.5;
            }
        }

        private TriangleIndices GenerateTriangleIndices(Collection<OrderedPoint> points, int vertex)
        {
            int prev = vertex - 1;
            int next = vertex + 1;

            // Neighbours wrap around the ring, so vertex 0 takes the last point as prev.
            if (prev < 0)
                prev += points.Count;

            if (next >= points.Count)
                next -= points.Count;

            // SeqNo, not the list position, is stored, so indices stay valid against Points after
            // earlier clips removed vertices.
            return new TriangleIndices
                       {
                           Indices = new[]
                                         {
                                             points[prev].SeqNo,
                                             points[vertex].SeqNo,
                                             points[next].SeqNo
                                         }
                       };
        }

        /// <summary>
        /// Get a return from 3 points in array
        /// </summary>
        /// <param name="points">
        /// Points array
        /// </param>
        /// <returns>
        /// vertex number in points, which should be eliminated to triangulate the polygon
        /// </returns>
        private int GetConcaveVertex(IEnumerable<OrderedPoint> points)
        {
            for (int i = 0; i < points.Count(); i++)
            {
                // VertexAngle gives the signed angle at i; only vertices with a positive angle are
                // tried as ears.
                double angle = VertexAngle(points, i);

                // skip straight vertices
                if (angle <= 0.0)
                    continue;


                int prev = i - 1;
                int next = i + 1;

                if (prev < 0)
                    prev += points.Count();

                if (next >= points.Count())
                    next -= points.Count();

                bool isThereVertexesIntrudeInto = false;
                // The candidate triangle prev, i, next is an ear only if no other remaining vertex
                // lies inside it; the first such i is returned.
                for (var k = 0; k < points.Count(); k++)
                {
                    if (k == i || k == prev || k == next)
                    {
                        //自己不做测试
                        continue;
                    }

                    if (IsPointIntrudeIntoTriangle(points, i, prev, next, k))
                    {
                        //如果其它点位于这个三角形内
                        isThereVertexesIntrudeInto = true;
                        break;
                    }
                }

                if (!isThereVertexesIntrudeInto)
                {
                    return i;
                }
            }

            // polygon is not attached clockwise order.
            return -1;
        }

        //判断某个点是否位于当前指定的3D位置构成的三角形内
        //注意：顶点可能是顺时针，也可能是逆时针
        private bool IsPointIntrudeIntoTriangle(IEnumerable<OrderedPoint> points, int vertex, int prev, int next, int testVertex)
        {
            // Same angle-sum test as IsPointInside, applied to the triangle: the angles a to c, c
            // to b and b to a go round it once, and taking the absolute value makes the result
            // hold for either winding.
            var a = points.ElementAt(vertex).Point - points.ElementAt(testVertex).Point;
            var b = points.ElementAt(prev).Point - points.ElementAt(testVertex).Point;
            var c = points.ElementAt(next).Point - points.ElementAt(testVertex).Point;

            double totalAngle = 0.0;
            totalAngle += MathUtil.GetVector3DAngle(a, c);
            totalAngle += MathUtil.GetVector3DAngle(c, b);
            totalAngle += MathUtil.GetVector3DAngle(b, a);

            return Math.Abs(totalAngle) > Math.PI;
        }

        /// <summary>
        /// Compute angle between vertexes. Angle is negative if polygon is not ordered clockwise
        /// </summary>
        /// <param name="points">
        /// Points array
        /// </param>
        /// <param name="vertex">
        /// Vertex number
        /// </param>
        /// <returns>
        /// angle of conjunction
        /// </returns>
        private double VertexAngle(IEnumerable<OrderedPoint> points, int vertex)
        {
            int prev = vertex - 1;
            int next = vertex + 1;

            if (prev < 0)
                prev += points.Count();

            if (next >= points.Count())
                next -= points.Count();

            // u points back to prev and v forward to next; the angle is measured from v to u.
            Vector3D u = points.ElementAt(prev).Point - points.ElementAt(vertex).Point;
            Vector3D v = points.ElementAt(next).Point - points.ElementAt(vertex).Point;

            double angle = MathUtil.GetVector3DAngle(v, u);
            return angle;
        }

        public Point Centroid
        {
            get
            {
                double cx = 0, cy = 0;

                // Calculate centroid XY-coords
                for (int i = 0; i < _points.Count; i++)
                {
                    // Polygon centroid formula: each edge adds (xi + xj) and (yi + yj) times its
                    // shoelace term, and the sums are divided by 6 times the signed area. For the
                    // unit square, cx and cy both sum to 3, and 3 / 6 gives (0.5, 0.5).
                    int nextPoint = (i + 1) % _points.Count;
                    var centroidFactor = (_points.ElementAt(i).X * _points.ElementAt(nextPoint).Y - _points.ElementAt(nextPoint).X * _points.ElementAt(i).Y);

                    cx += (_points.ElementAt(i).X + _points.ElementAt(nextPoint).X) * centroidFactor;
                    cy += (_points.ElementAt(i).Y + _points.ElementAt(nextPoint).Y) * centroidFactor;
                }

                // Zero area, e.g. collinear points, divides by zero and gives NaN or infinite
                // coordinates.
                var factor = Area * 6;
                return new Point(cx / factor, cy / factor);
            }
        }
    }

    /// <summary>
    /// Pairs a vertex with its index in Points, so triangles built from a shrinking list still
    /// index the original vertices.
    /// </summary>
    public class OrderedPoint
    {
        public int SeqNo { get; set; }
        public Point3D Point { get; set; }
    }
}
