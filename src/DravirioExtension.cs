/*
 * Extension methods over Clipper2 geometry types that build paths and a PolyTree64 from a flat
 * point array with part start indices, test whether points lie in paths and trees, and offset,
 * simplify and width-filter tree nodes in place. They also find intersections, overlaps, free ends
 * and uncovered stretches between paths within a tolerance. Most tolerance queries first reject by
 * comparing bounding boxes grown by the tolerance truncated to an integer, then compare squared
 * distances with the squared tolerance. The nested Segment64 struct does the per-edge work: ToList
 * turns paths into flagged segments, and IsOn, GetOverlap and GetIntersect test pairs of them.
 * Trees made by CreatePolyTree64 feed the containment, Inflate, Simplify and
 * RemovePolygonsByMinWidth methods, which start from the top-level nodes and descend into
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Clipper2Lib
{
    public static class DravirioExtension
    {
        /// <summary>
        /// Reports whether the point lies inside the closed path or within tol64 of it, by growing
        /// the path outward by tol64 and running a point-in-polygon test on the grown outline.
        /// </summary>
        public static bool IsInBoundary(this Point64 point64, Path64 closedPath64, double tol64)
        {
            // Rectangle inflation takes whole units only, so a tolerance of 2.7 grows the box by 2
            // on each side, while the offset below uses the full 2.7.
            int tol64Int = (int)tol64;

            Rect64 bounds64 = Clipper.GetBounds(closedPath64);
            Clipper.InflateRect(ref bounds64, tol64Int, tol64Int);

            // A point outside the grown bounding box cannot be inside the grown path, so the
            // costly offset is skipped.
            if (Intersects(bounds64, point64))
            {
                // Round joins give the grown outline arcs at convex corners, so the accepted zone
                // there follows the tolerance distance instead of a square corner.
                var paths64 = Clipper.InflatePaths(new Paths64 { closedPath64 }, tol64, JoinType.Round, EndType.Polygon);
                // Only the first path of the offset result is tested.
                var p = Clipper.PointInPolygon(point64, paths64[0]);
                // A point on the grown boundary counts as inside.
                if (p == PointInPolygonResult.IsInside || p == PointInPolygonResult.IsOn)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits a flat point array into one path per part. parts holds each part's starting index
        /// in ascending order, and a part runs up to the point before the next start, or to numPts
        /// - 1 for the last part. For numPts 10 and parts {0, 4}, part 0 takes points 0-3 and part
        /// 1 takes points 4-9.
        /// </summary>
        public static Paths64 GetPaths64(this Point64[] points, int numPts, int numParts, int[] parts)
        {
            var paths = new Paths64();
            for (int i = 0; i < numParts; i++)
            {
                // parts needs at least numParts entries, and every index from begin to end must
                // lie within points.
                int begin = parts[i];
                int end;
                if (i + 1 < numParts)
                {
                    end = parts[i + 1] - 1; //  getting one next index forward and the we are minusing some indexes forward.
                }
                else
                {
                    end = numPts - 1; // this is for last count which we do not have the nect index to get the beggingin inedx we need to mins fistr the last index eg. 10 data is 0-9
                }
                var path = new Path64();
                for (int j = begin; j <= end; j++) // ading the polyts in loop forward
                {
                    path.Add(points[j]);
                }
                // Example: for the part 4-9 with points[4] equal to points[9], the path keeps
                // points 4-8; an open part keeps every point.
                if (points[begin] == points[end]) // for closed polugons last pass is element does not need to repeat
                {
                    path.RemoveAt(path.Count - 1);
                }
                paths.Add(path);
            }
            return paths;
        }

        /// <summary>
        /// Splits the points into parts exactly as GetPaths64 does, then unions all parts into a
        /// PolyTree64 with the NonZero fill rule, so overlapping parts merge and the tree records
        /// outlines, holes and islands by nesting.
        /// </summary>
        public static PolyTree64 CreatePolyTree64(this Point64[] points, int numPts, int numParts, int[] parts)
        {
            var polyTree64 = new PolyTree64();
            var paths64 = new Paths64();
            for (int i = 0; i < numParts; i++)
            {
                int begin = parts[i];
                int end;
                if (i + 1 < numParts)
                {
                    end = parts[i + 1] - 1; //  getting one next index forward and the we are minusing some indexes forward.
                }
                else
                {
                    end = numPts - 1; // this is for last count which we do not have the nect index to get the beggingin inedx we need to mins fistr the last index eg. 10 data is 0-9
                }
                var path64 = new Path64();
                for (int j = begin; j <= end; j++) // ading the polyts in loop forward
                {
                    path64.Add(points[j]);
                }
                if (points[begin] == points[end]) // for closed polugons last pass is element does not need to repeat
                {
                    path64.RemoveAt(path64.Count - 1);
                }
                paths64.Add(path64);
            }
            // With no parts the union is skipped and an empty tree is returned.
            if (paths64.Count > 0)
            {
                // The clip set is null, so only the subject paths take part; the resulting nesting
                // is what IsInPolyTree64, Inflate and the other tree methods walk.
                Clipper.BooleanOp(ClipType.Union, paths64, null, polyTree64, FillRule.NonZero);
            }

            return polyTree64;
        }
        /// <summary>
        /// Flattens a subtree depth first, skipping nodes with no points, then orders the result by
        /// the level of each node's outline, a hole counting at its parent's level. OrderBy is
        /// stable, so each outline is followed by its own holes.
        /// </summary>
        private static List<Path64P> ToListPath64P(this PolyPath64 polygons)
        {
            List<Path64P> list = new List<Path64P>();
            Path64P p = new Path64P(polygons);
            if (p.isValid)
            {
                list.Add(p);
            }
            foreach (PolyPath64 polyPath64 in polygons)
            {
                list.AddRange(ToListPath64P(polyPath64));
            }

            // Example: an outline at level 1 and its hole at level 2 both sort under key 1, while
            // an island inside that hole, at level 3, sorts under 3 and so comes after every
            // level-1 outline and its holes.
            return list.OrderBy(o => o.isHole ? o.level - 1 : o.level).ToList();
        }
        /// <summary>
        /// Groups a subtree into one Paths64 per outline, each holding the outline first and then
        /// its holes, in the order given by ToListPath64P; an island inside a hole starts a group
        /// of its own.
        /// </summary>
        public static List<Paths64> ToSinglePaths64List(this PolyPath64 polygons)
        {
            List<Paths64> paths = new List<Paths64>();

            var plist = polygons.ToListPath64P();
            foreach (Path64P p in plist)
            {
                if (p.isValid)
                {
                    // A hole joins the most recently started group, which the level sort makes its
                    // own outline's group.
                    if (!p.isHole)
                    {
                        paths.Add(new Paths64());
                        paths[paths.Count - 1].Add(p.path64);
                    }
                    else
                    {
                        paths[paths.Count - 1].Add(p.path64);
                    }
                }
            }

            return paths;
        }
        /// <summary>
        /// Reports whether any hole in the subtree has child nodes, that is an island nested inside
        /// a hole. Descent stops at a node whose Polygon is null, which reports false.
        /// </summary>
        public static bool ContainsHoleWithNestedPolygon(this PolyPath64 polygons)
        {
            bool retVal = false;
            if (polygons.Polygon != null)
            {
                // A hole with children settles the answer at once; otherwise each child is
                // searched and the first true ends the loop.
                if (polygons.IsHole && polygons.Count > 0)
                {
                    return true;
                }
                else
                {
                    foreach (PolyPath64 p in polygons)
                    {
                        retVal = ContainsHoleWithNestedPolygon(p);
                        if (retVal)
                        {
                            break;
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Searches each top-level node; the tree root itself is not examined.
        /// </summary>
        public static bool ContainsHoleWithNestedPolygon(this PolyTree64 polyTree64)
        {
            foreach (PolyPath64 p in polyTree64)
            {
                if (ContainsHoleWithNestedPolygon(p))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Walks the node and its descendants depth first, carrying inHole both through the ref
        /// parameter and the return value. A hole that strictly contains the point sets inHole;
        /// while it is set, any later node that contains the point, inside or on its edge, clears
        /// it again, so an island within the hole takes the point back.
        /// </summary>
        public static bool IsInPolyPath64Hole(this Point64 point64, PolyPath64 polygons, ref bool inHole)
        {
            if (polygons.Polygon != null)
            {
                var retVal = Clipper.PointInPolygon(point64, polygons.Polygon);
                if (polygons.IsHole && !inHole)
                {
                    inHole = retVal == PointInPolygonResult.IsInside; //here inHole status can be mistake order in nested requence but not important
                }
                else if (inHole)
                {
                    inHole = (retVal != PointInPolygonResult.IsInside && retVal != PointInPolygonResult.IsOn);
                }
                foreach (PolyPath64 p in polygons) // as childs are are hole it returns nothing
                {
                    // Each child's result becomes the running state for the next child, so the
                    // order of the walk decides the final value.
                    inHole = IsInPolyPath64Hole(point64 ,p, ref inHole);
                }

            }
            return inHole;
        }
        /// <summary>
        /// Returns true when the point lies inside or on this node's outline and IsInPolyPath64Hole
        /// does not leave it in one of the node's holes; nodes at other levels or without a polygon
        /// give false.
        /// </summary>
        public static bool IsInPolyPath64(this Point64 point64, PolyPath64 polygons)
        {
            if (polygons.Polygon != null)
            {
                if (polygons.Level == 1) // below check (checking in cascade) is not needed level 0 can only contain level 1 polygons so Level 1 is important
                {
                    var retVal = Clipper.PointInPolygon(point64, polygons.Polygon);
                    if (retVal == PointInPolygonResult.IsInside || retVal == PointInPolygonResult.IsOn)
                    {
                        // The walk starts with a false flag, so the outline node itself, not being
                        // a hole, leaves it unchanged and only descendants can set it.
                        var inHole = false;
                        if (IsInPolyPath64Hole(point64, polygons, ref inHole))
                        {
                            return false; // inside hole
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when any top-level outline of the tree holds the point; an empty tree gives false.
        /// </summary>
        public static bool IsInPolyTree64(this Point64 point64, PolyTree64 polyTree64)
        {
            foreach(PolyPath64 polygon in polyTree64)
            {
                if (point64.IsInPolyPath64(polygon))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when every point is in the tree; the first miss returns false, and an empty
        /// array gives true.
        /// </summary>
        public static bool IsInPolyTree64(this Point64[] points64, PolyTree64 polyTree64)
        {
            foreach (var point64 in points64)
            {
                if(!point64.IsInPolyTree64(polyTree64))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same test over every vertex of every path; only vertices are checked, not the edges
        /// between them, and empty input gives true.
        /// </summary>
        public static bool IsInPolyTree64(this Paths64 paths64, PolyTree64 polyTree64)
        {
            foreach (var path64 in paths64)
            {
                foreach (var point64 in path64)
                {
                    if (!point64.IsInPolyTree64(polyTree64))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when no vertex of internalPolygon lies outside externalPolygon; vertices on the
        /// boundary count as inside, edges are not tested, and an empty internalPolygon gives true.
        /// </summary>
        public static bool IsInPolygon(this Path64 internalPolygon, Path64 externalPolygon)
        {
            foreach (var point in internalPolygon)
            {
                if (Clipper.PointInPolygon(point, externalPolygon) == PointInPolygonResult.IsOutside)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Offsets the node's outline in place by delta and then recurses into its children, so a
        /// whole subtree is grown or shrunk together. Hole nodes use the negated delta. Only the
        /// first path of the offset result is kept; if the offset produces nothing the node is left
        /// with an empty point list and its children are still processed.
        /// </summary>
        public static void Inflate(this PolyPath64 polyPath64, double delta, JoinType joinType, EndType endType, double mitterLimit = 2.0)
        {
            // for levels
            if (polyPath64.Polygon != null)
            {
                // The node's own point list is offset, then cleared and refilled, so the node
                // object and its place in the tree stay the same.
                Paths64 inflatedPointsList = new Paths64() { polyPath64.Polygon };

                Paths64 outputList;
                if (polyPath64.IsHole)
                    outputList = Clipper.InflatePaths(inflatedPointsList, -1 * delta, joinType, endType, mitterLimit);
                else
                    outputList = Clipper.InflatePaths(inflatedPointsList, delta, joinType, endType, mitterLimit);

                polyPath64.Polygon.Clear();
                if (outputList.Count > 0)
                {
                    polyPath64.Polygon.AddRange(outputList[0]);
                }
                foreach (PolyPath64 polyPath64Child in polyPath64)
                {
                    polyPath64Child.Inflate(delta, joinType, endType, mitterLimit);
                }
            }
        }
        /// <summary>
        /// Runs the node offset on each top-level node, which carries it to every descendant
        /// reached through parents that have a polygon.
        /// </summary>
        public static void Inflate(this PolyTree64 polyTree64, double delta, JoinType joinType, EndType endType, double mitterLimit = 2.0)
        {
            foreach (PolyPath64 polyPath64 in polyTree64)
            {
                polyPath64.Inflate(delta, joinType, endType, mitterLimit);
            }
        }
        /// <summary>
        /// Scans the segments of closed paths for a vertex lying within the distance of exactly two
        /// other segments that meet at a shared point farther than the distance from that vertex;
        /// finding one returns false, otherwise the result is true. IsLessMinWidth calls it after a
        /// shrink has removed the whole area.
        /// </summary>
        private static bool IsAdjacentVerticesCloser(List<Segment64> segments64, double distSqr)
        {
            Segment64 ms, ts; 

            List<Segment64> adjSegs = new List<Segment64>();
            // zeroSeg remembers the most recent path-start segment, the first edge of the current
            // path, so the closing case below can test against it.
            Segment64 zeroSeg = new Segment64();
            for (int i = 0; i < segments64.Count; i++)
            {
                ms = segments64[i];
                if (ms.IsPathStartSegment )
                {
                    zeroSeg = ms;
                }
                adjSegs.Clear();
                // Only later segments are compared, so each unordered pair is visited once.
                for (int j = i+1; j < segments64.Count; j++)
                {
                    ts = segments64[j];
                    // ms.StartPoint is the end of the same path's last segment, so that segment
                    // would always count as near and is skipped.
                    if(ms.PolygonIndex == ts.PolygonIndex && ms.IsPathStartSegment && ts.IsPathEndSegment)
                    {
                        continue;
                    }
                    else
                    {
                        if (Segment64.IsOn(ms.StartPoint, ts, distSqr))
                        {
                            adjSegs.Add(ts);
                        }
                        if(i == segments64.Count -2 && ts.IsPathEndSegment && Segment64.IsOn(ms.StartPoint, zeroSeg, distSqr)) // only for closed polygons
                        {
                            adjSegs.Add(zeroSeg);
                        }
                    }
                }
                // Exactly two near segments means the vertex sits between two edges. Example with
                // distSqr 100, a distance of 10: a vertex 4 units from each of two edges whose
                // common corner is 20 units away returns false.
                if (adjSegs.Count == 2)
                {
                    if (adjSegs[0].StartPoint == adjSegs[1].EndPoint && Clipper.DistanceSqr(adjSegs[0].StartPoint, ms.StartPoint) > distSqr)
                    {
                        return false;
                    }
                    if (adjSegs[0].EndPoint == adjSegs[1].StartPoint && Clipper.DistanceSqr(adjSegs[0].EndPoint, ms.StartPoint) > distSqr)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Yields every cyclic rotation lazily; for [A, B, C] it gives A B C, then B C A, then C A
        /// B. An empty list yields nothing.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> Rotate<T>(this List<T> source)
        {
            for (int i = 0; i < source.Count; i++)
            {
                //start at index, then wrap
                yield return source.TakeFrom(i).Concat(source.TakeUntil(i));
            }
        }
        /// <summary>
        /// Lazily yields the items from index to the end.
        /// </summary>
        private static IEnumerable<T> TakeFrom<T>(this List<T> source, int index)
        {
            for (int i = index; i < source.Count; i++)
            {
                yield return source[i];
            }
        }
        /// <summary>
        /// Lazily yields the items before index.
        /// </summary>
        private static IEnumerable<T> TakeUntil<T>(this List<T> source, int index)
        {
            for (int i = 0; i < index; i++)
            {
                yield return source[i];
            }
        }
        /// <summary>
        /// Decides whether a node's area is too narrow: each outline-with-holes group is shrunk by
        /// half of minWidth, and a group that keeps any area is wide enough. For minWidth 10 the
        /// shrink is 5 on every side, so a strip 8 wide vanishes, while one 12 wide leaves a strip
        /// 2 wide and gives false.
        /// </summary>
        private static bool IsLessMinWidth(this PolyPath64 polyPath64, double minWidth)
        {
            // Every branch of the loop body returns, so the first group alone decides, and a node
            // with no groups gives true.
            foreach (Paths64 area1 in polyPath64.ToSinglePaths64List()) //main part if polyPath64 is hole then shrink
            {
                Paths64 inflatedPointsList = Clipper.InflatePaths(area1, -minWidth / 2, JoinType.Miter, EndType.Polygon);

                // Reached only when the shrink removed the whole group.
                if (inflatedPointsList == null || inflatedPointsList.Count == 0)
                {
                    // An outline of three points is taken as too narrow without further checks.
                    if (area1[0].Count == 3)
                    {
                        //special rule dravirio
                        //we are using this third point is wrong rule to get washing hole points not to create island everytie
                        return true;
                    }

                    // The adjacency test compares squared distances against the full width, so
                    // minWidth 10 becomes 100.
                    var minWidthSqr = minWidth * minWidth;
                    //if polyPath64.IsHole then no need to check all version as hole is already shrinked
                    if (area1.Count == 1)
                    {
                        // Passing true appends each path's closing edge to the segment list.
                        return IsAdjacentVerticesCloser(Segment64.ToList(area1, true), minWidthSqr);
                    }
                    else
                    {
                        // With holes the paths are tried in every cyclic order, since which path
                        // comes first changes the adjacency test's first-edge handling; any order
                        // that fails returns false at once.
                        foreach (IEnumerable<Path64> a in area1.Rotate())
                        {
                            if (IsAdjacentVerticesCloser(Segment64.ToList(new Paths64(a), true), minWidthSqr))// when it gets false go out imediately thats why not for !IsAdjacentVerticesCloser
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
                else
                {
                    // Some area survived the shrink, so this group is wide enough.
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// For each top-level node with a polygon, simplifies it and its descendants with epsilon
        /// 2.0, then empties the outline's points when IsLessMinWidth finds it too narrow. An
        /// emptied node stays in the tree, where Path64P treats it as invalid.
        /// </summary>
        public static void RemovePolygonsByMinWidth(this PolyTree64 polyTree64, double minWidth)
        {
            foreach (PolyPath64 polyPath64 in polyTree64)
            {
                if (polyPath64.Polygon != null)
                {
                    // Simplification runs before the width test and changes the node's points in
                    // place whether or not the node is emptied afterwards.
                    polyPath64.Simplify(2.0);
                    if (polyPath64.IsLessMinWidth(minWidth))
                    {
                        polyPath64.Polygon.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Simplifies the node's points in place with Clipper.SimplifyPath as a closed path, then
        /// recurses into children. A node with fewer than 3 points is left unchanged and its
        /// children are not visited.
        /// </summary>
        public static void Simplify(this PolyPath64 polyPath64, double epsilon)
        {
            // for levels
            if (polyPath64.Polygon != null && polyPath64.Polygon.Count >= 3) // shrink below 3 points might not be able to fit in
            {
                Path64 pointsList = new Path64(polyPath64.Polygon);
                if (pointsList.Count == 3) // with one epsilon remove one point
                {
                    // Only the copy gets the extra point; the node is then refilled from the
                    // simplified output.
                    pointsList.Add(pointsList[0]);
                }
                var outputList = Clipper.SimplifyPath(pointsList, epsilon, true);
                polyPath64.Polygon.Clear();
                polyPath64.Polygon.AddRange(outputList);
                foreach (PolyPath64 polyPath64Child in polyPath64)
                {
                    polyPath64Child.Simplify(epsilon);
                }
            }
        }
        /// <summary>
        /// Runs the node simplification on each top-level node and, through it, on their
        /// descendants.
        /// </summary>
        public static void Simplify(this PolyTree64 polyTree64, double epsilon)
        {
            foreach (PolyPath64 polyPath64 in polyTree64)
            {
                polyPath64.Simplify(epsilon);
            }
        }
        /// <summary>
        /// Checks a set of paths for too few points and for crossings or touches between segments
        /// within tol64, returning the points found through selfIntersectionPoints. Any path with 3
        /// or fewer points sets tooFewVertices and returns at once with an empty list. Segments are
        /// built without appending a closing point, so a closing edge exists only where a path
        /// repeats its first point.
        /// </summary>
        public static void IsGeometricalyCorrect(this Paths64 polygon, double tol64, out List<Point64> selfIntersectionPoints, out bool tooFewVertices)
        {
            selfIntersectionPoints = new List<Point64>();
            tooFewVertices = false;

            foreach (Path64 polygon1 in polygon)
            {
                if (polygon1.Count <= 3)
                {
                    tooFewVertices = true;
                    return;
                }
            }

            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;
            bool isOnEnd1 = false;
            bool isOnEnd2 = false;
            bool isOnEnd3 = false;
            bool isOnEnd4 = false;
            var segs = Segment64.ToList(polygon);
            Point64 intersectPoint;
            for (int i = 0; i < segs.Count - 1; i++)
            {
                var seg1 = segs[i];
                for (int j = i + 1; j < segs.Count; j++)
                {
                    var seg2 = segs[j];
                    //don't process neighbors fix start and end intersection above
                    if (seg1.PolygonIndex != seg2.PolygonIndex || j != i + 1 && !(seg1.IsPathStartSegment && seg2.IsPathEndSegment))
                    {
                        // Each endpoint of one segment lying within the tolerance of the other
                        // adds the nearest point on the touched segment, so a T-junction is
                        // reported where the end rests on it.
                        isOnEnd1 = Segment64.IsOn(seg2.StartPoint, seg1, tol64Sqr, out intersectPoint);
                        if (isOnEnd1)//equal point not need to check intersect
                        {
                            selfIntersectionPoints.Add(intersectPoint);
                        }
                        isOnEnd2 = Segment64.IsOn(seg2.EndPoint, seg1, tol64Sqr, out intersectPoint);
                        if (isOnEnd2)//equal point not need to check intersect
                        {
                            selfIntersectionPoints.Add(intersectPoint);
                        }
                        isOnEnd3 = Segment64.IsOn(seg1.StartPoint, seg2, tol64Sqr, out intersectPoint);
                        if (isOnEnd3)//equal point not need to check intersect
                        {
                            selfIntersectionPoints.Add(intersectPoint);
                        }
                        isOnEnd4 = Segment64.IsOn(seg1.EndPoint, seg2, tol64Sqr, out intersectPoint);
                        if (isOnEnd4)//equal point not need to check intersect
                        {
                            selfIntersectionPoints.Add(intersectPoint);
                        }
                        // When any endpoint touched, the crossing test is skipped for this pair.
                        if (isOnEnd1 || isOnEnd2 || isOnEnd3 || isOnEnd4)
                        {
                            continue;
                        }
                        // A proper crossing adds the computed crossing point.
                        if (Segment64.GetIntersect(seg1, seg2, tol64Int, tol64Sqr, out intersectPoint))
                        {
                            selfIntersectionPoints.Add(intersectPoint);
                        }
                    }
                }
            }

            // Points with equal coordinates reported by several pairs are kept once.
            selfIntersectionPoints = selfIntersectionPoints.Distinct().ToList();// remove duplicated
        }

        /// <summary>
        /// True when the point lies in the rectangle, edges included; min and max are taken on each
        /// axis, so either ordering of left/right and top/bottom works.
        /// </summary>
        private static bool Intersects(Rect64 rect64, Point64 point64)
        {
            if (point64.X >= (rect64.left < rect64.right ? rect64.left : rect64.right) && point64.X <= (rect64.left > rect64.right ? rect64.left : rect64.right))
            {
                if (point64.Y >= (rect64.bottom < rect64.top ? rect64.bottom : rect64.top) && point64.Y <= (rect64.bottom > rect64.top ? rect64.bottom : rect64.top))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rectangle overlap with edges included: on each axis one rectangle's left or bottom must
        /// fall within the other's span. Unlike the point test, this assumes top is not greater
        /// than bottom in both rectangles.
        /// </summary>
        private static bool Intersects(Rect64 rect1, Rect64 rect2)
        {
            if (
                (rect1.left >= rect2.left && rect1.left <= rect2.right || rect2.left >= rect1.left && rect2.left <= rect1.right) &&
                (rect1.bottom <= rect2.bottom && rect1.bottom >= rect2.top || rect2.bottom <= rect1.bottom && rect2.bottom >= rect1.top)
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reports whether the point lies within tol64 of any segment of the path, testing segments
        /// in order and stopping at the first hit. isOnEndpoints then says whether the nearest
        /// point found lies within tol64 of either end of an open path; for a closed path, first
        /// point equal to last, it is false.
        /// </summary>
        public static bool IsOn(this Point64 p64, Path64 path64, double tol64, out bool isOnEndpoints)
        {
            int tol64Int = (int)tol64;

            Rect64 bounds64 = Clipper.GetBounds(path64);
            Clipper.InflateRect(ref bounds64, tol64Int, tol64Int);

            if (Intersects(bounds64, p64))
            {
                var tol64Sqr = tol64 * tol64;
                for (var i = 1; i < path64.Count; i++)
                {
                    Segment64 seg = new Segment64(path64[i - 1], path64[i]);
                    // Each segment also gets its own grown box, so distant segments skip the
                    // closest-point computation.
                    bounds64 = seg.Bounds;
                    Clipper.InflateRect(ref bounds64, tol64Int, tol64Int);
                    if (Intersects(bounds64, p64))
                    {
                        // The squared distance to the closest point on the segment is compared
                        // with tol64 squared, so a tolerance of 3 accepts a squared distance up to
                        // 9.
                        var ptOnSegment = InternalClipper.GetClosestPtOnSegment(p64, seg.StartPoint, seg.EndPoint);
                        var p64DistSegSqr = Clipper.DistanceSqr(ptOnSegment, p64);
                        if (p64DistSegSqr <= tol64Sqr)
                        {
                            if (path64[0] == path64[path64.Count - 1])
                            {
                                isOnEndpoints = false; // closed polygon not need to check
                            }
                            else if (Clipper.DistanceSqr(ptOnSegment, path64[0]) <= tol64Sqr || Clipper.DistanceSqr(ptOnSegment, path64[path64.Count - 1]) <= tol64Sqr)
                            {
                                isOnEndpoints = true;
                            }
                            else
                            {
                                isOnEndpoints = false;
                            }

                            return true;
                        }
                    }
                }
            }
            isOnEndpoints = false;
            return false;
        }
        /// <summary>
        /// Same segment search as above without the endpoint report; a one-point path has no
        /// segments and gives false.
        /// </summary>
        public static bool IsOn(this Point64 p64, Path64 path64, double tol64)
        {
            int tol64Int = (int)tol64;

            Rect64 bounds64 = Clipper.GetBounds(path64);
            Clipper.InflateRect(ref bounds64, tol64Int, tol64Int);

            if (Intersects(bounds64, p64))
            {
                var tol64Sqr = tol64 * tol64;
                for (var i = 1; i < path64.Count;i++)
                {
                    Segment64 seg = new Segment64(path64[i - 1], path64[i]);
                    bounds64 = seg.Bounds;
                    Clipper.InflateRect(ref bounds64, tol64Int, tol64Int);

                    if (Intersects(bounds64, p64))
                    {
                        var ptOnSegment = InternalClipper.GetClosestPtOnSegment(p64, seg.StartPoint, seg.EndPoint);

                        var p64DistSegSqr = Clipper.DistanceSqr(ptOnSegment, p64);
                        if (p64DistSegSqr <= tol64Sqr)
                        {

                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when the point is within tol64 of any path's segments; the first hit ends the
        /// search and an empty set gives false.
        /// </summary>
        public static bool IsOn(this Point64 p64, Paths64 paths64, double tol64)
        {
            foreach (var path64 in paths64)
            {
                if(p64.IsOn(path64, tol64))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Compares every segment of path1 with every segment of path2 and collects each shared
        /// collinear stretch longer than the tolerance as a two-point path. The grown bounding
        /// boxes of the whole paths are compared first, so distant paths return an empty result
        /// without segment work. Only consecutive points form segments, so a closing edge is
        /// included only when a path repeats its first point.
        /// </summary>
        public static Paths64 GetOverlap(this Path64 path1, Path64 path2, double tol64) // pay attention to sequence order    //if you want to udpate path1 then you have to use code like https://github.com/AngusJohnson/Clipper2/blob/main/CPP/Examples/SelfIntersections/SelfIntersections.cpp  Event Based Sweep  Left-Right
        {
            Paths64 overlaps = new Paths64();

            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;

            Rect64 bounds64_1 = Clipper.GetBounds(path1);
            Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
            Rect64 bounds64_2 = Clipper.GetBounds(path2);
            Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);

            if (Intersects(bounds64_1, bounds64_2))
            {
                for (int i = 1; i < path1.Count; i++)
                {
                    var ms = new Segment64(path1[i - 1], path1[i]);
                    for (int j = 1; j < path2.Count; j++)
                    {
                        var ts = new Segment64(path2[j - 1], path2[j]);

                        var overlap = Segment64.GetOverlap(ms, ts, tol64Int, tol64Sqr);
                        if (overlap.Count > 0)
                        {
                            overlaps.Add(overlap);
                        }
                    }
                }
            }
            return overlaps;
        }
        /// <summary>
        /// Same overlap search between the segments of one path, each pair once. Adjacent segments
        /// share only one vertex, which is not enough for an overlap, so they yield one only when
        /// the path doubles back over itself.
        /// </summary>
        public static Paths64 GetSelfOverlap(this Path64 path1, double tol64)
        {
            Paths64 overlaps = new Paths64();

            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;

            for (int i = 1; i < path1.Count - 1; i++)
            {
                var ms = new Segment64(path1[i - 1], path1[i]);
                for (int j = i + 1; j < path1.Count; j++)
                {
                    var ts = new Segment64(path1[j - 1], path1[j]);

                    var overlap = Segment64.GetOverlap(ms, ts, tol64Int, tol64Sqr);
                    if (overlap.Count > 0)
                    {
                        overlaps.Add(overlap);
                    }
                }
            }
            return overlaps;
        }
        /// <summary>
        /// Returns the parts of path64's segments that no segment of the other paths covers, each
        /// as a two-point path. Every main segment starts as one piece; each overlapping candidate
        /// segment cuts its covered part away through the leftover-returning GetOverlap, and
        /// whatever is left is returned. If no other path's grown box meets path64's, the whole
        /// path is returned unchanged.
        /// </summary>
        public static Paths64 GetMustOverlap(this Path64 path64, Paths64 paths64, double tol64)
        {
            Paths64 mustOverlapSections = new Paths64();
            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;
            Rect64 bounds64_1 = Clipper.GetBounds(path64);
            Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
            List<Segment64> intersectableSegments = new List<Segment64>();

            foreach (var path in paths64)
            {
                Rect64 bounds64_2 = Clipper.GetBounds(path);
                Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);

                if (Intersects(bounds64_1, bounds64_2))
                {
                    // Only paths whose grown boxes meet path64's contribute candidate segments.
                    intersectableSegments.AddRange(Segment64.ToList(path));
                }
            }

            if (intersectableSegments.Count > 0) //if intersect to other ones
            {
                foreach (var ms in Segment64.ToList(path64)) //main segments
                {

                    List<Segment64> matchedSegs = new List<Segment64>() { ms }; // to accrue if there is nested overalaps----->>> A-----B----A----- first A have two overlapping parts with B, so we need to overlap twice (that's why whole main path A and B start and end points must be same) ALl points must be the same which is OK as the all paths come from the same Subject or Object; I dont't know for clip
                    List<Segment64> leftSegs = new List<Segment64>();
                    foreach (var ts in intersectableSegments)
                    {
                        bool reset;
                        do
                        {
                            reset = false;
                            // Pieces are scanned from the end; when a cut leaves leftovers they
                            // are appended and the scan restarts, since the list has changed. A
                            // fully covered piece is removed with no leftovers and the scan goes
                            // on. Example: piece (0,0)-(10,0) against (5,0)-(20,0) leaves
                            // (5,0)-(0,0).
                            for (int j = matchedSegs.Count - 1; j >= 0; j--)
                            {
                                var overlaps = Segment64.GetOverlap(matchedSegs[j], ts, tol64Int, tol64Sqr, out leftSegs);
                                if (overlaps.Count > 0)
                                {
                                    matchedSegs.RemoveAt(j);
                                    if (leftSegs.Count > 0) // overlap in 2 points left rest
                                    {
                                        matchedSegs.AddRange(leftSegs);
                                        reset = true;
                                        break;
                                    }
                                }
                            }
                        } while (reset);
                        // Once nothing of the main segment remains, the remaining candidates are
                        // skipped.
                        if (matchedSegs.Count == 0)
                        {
                            break;
                        }
                    }

                    if (matchedSegs.Count > 0)// main polygon have paths have to be checked //
                    {
                        mustOverlapSections.AddRange(Segment64.ToPaths(matchedSegs)); // instead of using ms.IsPathStartSegment || ms.IsPathEndSegment we do not need to check them as we did with matchedSegs.Count on the above line before
                    }
                }
                return mustOverlapSections;
            }
            else
            {
                mustOverlapSections.Add(path64);
                return mustOverlapSections;
            }
        }
        /// <summary>
        /// Collects the distinct points where segments of path1 cross segments of path2 within the
        /// tolerance. A path counts as open when its first and last points differ, and only then
        /// are its first start and last end flagged as free ends, which GetIntersect ignores when a
        /// crossing falls on them.
        /// </summary>
        public static List<Point64> GetIntersections(this Path64 path1, Path64 path2, double tol64) // path1 is pasted of the main polygon
        {
            List<Point64> intersects = new List<Point64>();

            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;

            Rect64 bounds64_1 = Clipper.GetBounds(path1);
            Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
            Rect64 bounds64_2 = Clipper.GetBounds(path2);
            Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);

            if (Intersects(bounds64_1, bounds64_2))
            {
                Point64 ip;
                Segment64 ms, ts;
                bool path1IsOpen = path1[0] != path1[path1.Count - 1];
                bool path2IsOpen = path2[0] != path2[path2.Count - 1];
                for (int i = 1; i < path1.Count; i++)
                {
                    ms = new Segment64(path1[i - 1], path1[i], i == 1 & path1IsOpen, i == path1.Count - 1 & path1IsOpen);
                    for (int j = 1; j < path2.Count; j++)
                    {
                        ts = new Segment64(path2[j - 1], path2[j], j == 1 & path2IsOpen, j == path2.Count - 1 & path2IsOpen);

                        // A point already found by another pair is not added again.
                        if (Segment64.GetIntersect(ms, ts, tol64Int, tol64Sqr, out ip) && !intersects.Contains(ip))
                        {
                            intersects.Add(ip);
                        }
                    }
                }
            }
            return intersects;
        }
        /// <summary>
        /// Collects the distinct crossings between segments of one path that do not share a vertex;
        /// an open path's two free ends are flagged as in GetIntersections.
        /// </summary>
        public static List<Point64> GetSelfIntersections(this Path64 path1, double tol64)
        {
            List<Point64> intersects = new List<Point64>();

            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;

            Point64 ip;
            Segment64 ms, ts;
            bool path1IsOpen = path1[0] != path1[path1.Count - 1];
            for (int i = 1; i < path1.Count - 1; i++)
            {
                ms = new Segment64(path1[i - 1], path1[i], i == 1 & path1IsOpen, i == path1.Count - 1 & path1IsOpen);
                // j starts at i + 2, so the segment ending at vertex i is never paired with the
                // next segment, which starts there.
                for (int j = i + 2; j < path1.Count; j++)
                {
                    if (!path1IsOpen && i == 1 && j == path1.Count - 1) // no need to test as polygon is closed neigbour segments
                    {
                        continue;
                    }
                    ts = new Segment64(path1[j - 1], path1[j], j == 1 & path1IsOpen, j == path1.Count - 1 & path1IsOpen);
                    if (Segment64.GetIntersect(ms, ts, tol64Int, tol64Sqr, out ip) && !intersects.Contains(ip))
                    {
                        intersects.Add(ip);
                    }
                }
            }
            return intersects;
        }

        /// <summary>
        /// For an open path with at least two points, returns its start and end points that are not
        /// held. An end is held when it lies within tol64 of one of the path's own other segments
        /// or of any path in paths other than the one at pathIndex. A closed path or a single point
        /// returns an empty list.
        /// </summary>
        public static List<Point64> GetFreeEnds(this Path64 path, int pathIndex, Paths64 paths, double tol64) //get sections which is not overlapping with any polygon
        {
            List<Point64> freeEnds = new List<Point64>();

            double tol64Sqr = tol64 * tol64;
            bool startPointIsOn = false;
            bool endPointIsOn = false;

            if (path.Count > 1 && path[0] != path[path.Count - 1]) //only thing not closed one
            {
                Point64 startPoint = path[0];
                Point64 endPoint = path[path.Count - 1];

                // Self-holding is checked only for 4 or more points; shorter paths go straight to
                // the test against other paths.
                if (path.Count >= 4) // 2 points is main points, so segments are going to be 1 and one line , I think these very little distance lines are resulting broken clipper results 
                {
                    for (int j = 1; j < path.Count; j++)// we don'r need to control path
                    {
                        if (j == 1)
                        {
                            // The first segment holds the start point, so only the end point is
                            // tested against it. The last segment holds the end point, so only the
                            // start point is tested there. An end held by any of these segments
                            // stays held.
                            endPointIsOn = Segment64.IsOn(endPoint, new Segment64(path[j - 1], path[j]), tol64Sqr); // endpoint of the main path
                        }
                        else if (j == path.Count - 1)
                        {
                            startPointIsOn |= Segment64.IsOn(startPoint, new Segment64(path[j - 1], path[j]), tol64Sqr); // start point of the main path
                        }
                        else
                        {
                            startPointIsOn |= Segment64.IsOn(startPoint, new Segment64(path[j - 1], path[j]), tol64Sqr); // start point of the main path
                            endPointIsOn |= Segment64.IsOn(endPoint, new Segment64(path[j - 1], path[j]), tol64Sqr); // endpoint of the main path
                        }
                    }
                }

                // Other paths are searched only for an end not already held by the path itself;
                // pathIndex is the path's own entry in paths, which is skipped.
                if (!startPointIsOn)
                {
                    for (int i = 0; i < paths.Count; i++)
                    {
                        if (pathIndex != i)
                        {
                            startPointIsOn = startPoint.IsOn(paths[i], tol64); // start point of the main path
                            if (startPointIsOn)
                                break;
                        }
                    }
                }
                if (!endPointIsOn)
                {
                    for (int i = 0; i < paths.Count; i++)
                    {
                        if (pathIndex != i)
                        {
                            endPointIsOn = endPoint.IsOn(paths[i], tol64); // endpoint of the main path
                            if (endPointIsOn)
                                break;
                        }
                    }
                }

                // Example: an open path whose start touches another path and whose end touches
                // nothing returns only its end point.
                if (!startPointIsOn) // no overlap with other polygons and improved
                {
                    freeEnds.Add(startPoint);
                }
                if (!endPointIsOn) // no overlap with other polygons and improved
                {
                    freeEnds.Add(endPoint);
                }
            }
            return freeEnds;
        }
        /// <summary>
        /// Returns, as two-point paths, the segments of path that overlap two or more segments of
        /// the given polygons when the first two overlaps found belong to different layer strings.
        /// polygonLayers is read by the same index as polygons and must be at least as long. Only
        /// polygons whose grown bounding box meets the path's are scanned.
        /// </summary>
        public static Paths64 GetMustSplitSameLayerPolygons(this Path64 path, List<Paths64> polygons, List<string> polygonLayers, double tol64)
        {
            Paths64 mustSplitSections = new Paths64();
            int tol64Int = (int)tol64;
            double tol64Sqr = tol64 * tol64;
            Rect64 bounds64_1 = Clipper.GetBounds(path);
            Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
            Rect64 bounds64_2;
            // As a set of structs, entries with the same Paths64 instance and the same layer
            // string are kept once.
            HashSet<Polygon64wLayer> intersectablePolygons64 = new HashSet<Polygon64wLayer>();
            for (int i = 0; i < polygons.Count; i++)
            {
                bounds64_2 = Clipper.GetBounds(polygons[i]);
                Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);

                if (Intersects(bounds64_1, bounds64_2))
                {
                    intersectablePolygons64.Add(new Polygon64wLayer(polygons[i], polygonLayers[i]));
                }
            }
            List<Segment64> mainSegments = Segment64.ToList(path);
            List<Segment64> segsToSeperate = new List<Segment64>();
            foreach(Segment64 main in mainSegments)
            {
                int overlapCount = 0;
                bool segToSeperate = false;
                string firstLayer ="";
                string secondLayer = "";
                foreach (var polygon64 in intersectablePolygons64)
                {
                    foreach (Segment64 poly in Segment64.ToList(polygon64.Paths64))
                    {
                        // Counting is per overlapping segment, not per polygon, so two edges of
                        // one polygon can fill both slots and, sharing one layer, keep the segment
                        // out.
                        if(Segment64.GetOverlap(main, poly, tol64Int, tol64Sqr).Count > 0)
                        {
                            overlapCount++;
                            if (overlapCount == 1)
                            {
                                firstLayer = polygon64.Layer;
                            }
                            else if (overlapCount == 2)
                            {
                                secondLayer = polygon64.Layer; 
                                segToSeperate = true;
                            }
                            else
                            {
                                // A third overlap ends the scan of the current polygon's segments
                                // only; later polygons are still scanned but cannot change the two
                                // layers already taken.
                                break;
                            }
                        }
                    }
                }
                if(segToSeperate)
                {
                    // Example: a segment overlapped by an edge on layer A and an edge on layer B
                    // is kept; two edges on layer A are not.
                    if (firstLayer != secondLayer)
                        segsToSeperate.Add(main);
                }
            }
            if(segsToSeperate.Count > 0)
            {
                mustSplitSections.AddRange(Segment64.ToPaths(segsToSeperate));
            }
            return mustSplitSections;
        }
        /// <summary>
        /// Snapshot of a tree node's points, level and hole flag used for sorting; path64 refers to
        /// the node's own point list rather than a copy. A node with a null or empty polygon
        /// becomes an invalid entry with an empty path at level 0.
        /// </summary>
        private struct Path64P
        {
            public Path64 path64 { get; }
            public int level { get; }
            public bool isHole { get; }
            public bool isValid { get; }
            public Path64P(PolyPath64 polygons)
            {
                if (polygons.Polygon != null && polygons.Polygon.Count > 0)
                {
                    path64 = polygons.Polygon;
                    level = polygons.Level;
                    isHole = polygons.IsHole;
                    isValid = true;
                }
                else
                {
                    path64 = new Path64();
                    level = 0;
                    isHole = false;
                    isValid = false;
                }
            }

        };
        /// <summary>
        /// Pairs a candidate polygon's paths with its layer string for the layer comparison in
        /// GetMustSplitSameLayerPolygons.
        /// </summary>
        private struct Polygon64wLayer
        {
            public Paths64 Paths64;
            public string Layer;
            public Polygon64wLayer(Paths64 paths64, string layer)
            {
                Paths64 = paths64;
                Layer = layer;
            }
        };
        /// <summary>
        /// One edge of a path with its bounding box and flags. IsStartPointPathEnd and
        /// IsEndPointPathEnd mark the free ends of an open path, which GetIntersect ignores for
        /// crossings; PolygonIndex, IsPathStartSegment and IsPathEndSegment are set only by ToList
        /// and say which path an edge came from and whether it is that path's first or last edge.
        /// </summary>
        private struct Segment64
        {
            public Point64 StartPoint;
            public Point64 EndPoint;
            public Rect64 Bounds;
            public bool IsStartPointPathEnd;
            public bool IsEndPointPathEnd;
            public int PolygonIndex; // path64 index in paths64
            public bool IsPathStartSegment; // segment is starting segment for path64
            public bool IsPathEndSegment;
            /// <summary>
            /// The direction vector from start to end; (2, 3) to (7, 1) gives (5, -2).
            /// </summary>
            public long VecX
            {
                get
                {
                    return EndPoint.X - StartPoint.X;
                }
            }
            public long VecY
            {
                get
                {
                    return EndPoint.Y - StartPoint.Y;
                }
            }

            /// <summary>
            /// Builds the box from the smaller and larger coordinate on each axis, so (7, 1) to (2,
            /// 3) gets the same box as (2, 3) to (7, 1). All flags start false and PolygonIndex
            /// starts at 0.
            /// </summary>
            public Segment64(Point64 startPoint, Point64 endPoint)
            {
                StartPoint = startPoint;
                EndPoint = endPoint;
                long left64, bottom64, right64, top64;
                if (startPoint.X < endPoint.X)
                {
                    left64 = startPoint.X; right64 = endPoint.X;
                }
                else
                {
                    left64 = endPoint.X; right64 = startPoint.X;
                }
                if (startPoint.Y < endPoint.Y)
                {
                    bottom64 = startPoint.Y; top64 = endPoint.Y;
                }
                else
                {
                    bottom64 = endPoint.Y; top64 = startPoint.Y;
                }
                Bounds = new Rect64(left64, bottom64, right64, top64);
                IsStartPointPathEnd = false;
                IsEndPointPathEnd = false;
                PolygonIndex = 0;
                IsPathStartSegment = false;
                IsPathEndSegment = false;
            }
            /// <summary>
            /// Same box, also recording whether each end is a free end of an open path.
            /// </summary>
            public Segment64(Point64 startPoint, Point64 endPoint, bool isStartPointPathEnd, bool isEndPointPathEnd)
            {
                StartPoint = startPoint;
                EndPoint = endPoint;
                long left64, bottom64, right64, top64;
                if (startPoint.X < endPoint.X)
                {
                    left64 = startPoint.X; right64 = endPoint.X;
                }
                else
                {
                    left64 = endPoint.X; right64 = startPoint.X;
                }
                if (startPoint.Y < endPoint.Y)
                {
                    bottom64 = startPoint.Y; top64 = endPoint.Y;
                }
                else
                {
                    bottom64 = endPoint.Y; top64 = startPoint.Y;
                }
                Bounds = new Rect64(left64, bottom64, right64, top64);
                IsStartPointPathEnd = isStartPointPathEnd;
                IsEndPointPathEnd = isEndPointPathEnd;
                PolygonIndex = 0;
                IsPathStartSegment = false;
                IsPathEndSegment = false;
            }
            /// <summary>
            /// The sign tells on which side of the segment's line pt lies, zero meaning on the
            /// line. The long differences become double before multiplying, so large coordinates
            /// cannot overflow long. Example: segment (0,0)-(10,0) and pt (3,4) give 10 * 4 - 0 * 3
            /// = 40.
            /// </summary>
            static double CrossProduct(Segment64 seg, Point64 pt)
            {
                return (double)seg.VecX * (pt.Y - seg.StartPoint.Y) - (double)seg.VecY * (pt.X - seg.StartPoint.X);
            }
            /// <summary>
            /// Turns consecutive points into segments tagged with polygonIndex; a path with fewer
            /// than two points gives none. The first segment is flagged as path start and the last
            /// as path end, so a two-point path gives one segment flagged only as start. For an
            /// open path, its first start and last end are also marked as free ends.
            /// </summary>
            public static List<Segment64> ToList(Path64 path64, int polygonIndex = 0, bool isClipperPolygon = false)
            {
                List<Segment64> segments64 = new List<Segment64>();
                if (path64.Count >= 2)
                {
                    // The closing point is appended to a copy, so the caller's path, which may be
                    // a tree node's own point list, is left as it is.
                    if (isClipperPolygon)
                    {
                        path64 = new Path64(path64);
                        path64.Add(path64[0]);
                    }
                    // With isClipperPolygon the appended point closes the copy, so no free ends
                    // are marked.
                    bool pathIsOpen = path64[0] != path64[path64.Count - 1];
                    Segment64 seg;
                    for (var j = 1; j < path64.Count; j++)
                    {
                        seg = new Segment64(path64[j - 1], path64[j], j == 1 & pathIsOpen, j == path64.Count - 1 & pathIsOpen);
                        seg.PolygonIndex = polygonIndex;
                        if (j == 1)
                        {
                            seg.IsPathStartSegment = true;
                        }
                        else if (j == path64.Count - 1)
                        {
                            seg.IsPathEndSegment = true;
                        }
                        segments64.Add(seg);
                    }
                }
                return segments64;
            }
            /// <summary>
            /// Concatenates the segments of all paths, tagging each with its path's position k.
            /// </summary>
            public static List<Segment64> ToList(Paths64 paths64, bool isClipperPolygon = false)
            {
                List<Segment64> segments64 = new List<Segment64>();
                for (int k = 0; k < paths64.Count; k++)
                {
                    segments64.AddRange(ToList(paths64[k], k, isClipperPolygon));
                }
                return segments64;
            }
            /// <summary>
            /// Each segment becomes its own two-point path; touching segments are not joined.
            /// </summary>
            public static Paths64 ToPaths(List<Segment64> segments64)
            {
                Paths64 paths64 = new Paths64();
                foreach (var segment64 in segments64)
                {
                    paths64.Add(new Path64 { segment64.StartPoint, segment64.EndPoint });
                }
                return paths64;
            }
            /// <summary>
            /// True when the point is within the tolerance of its closest point on the segment;
            /// tol64Sqr is the squared tolerance, 4 for a tolerance of 2.
            /// </summary>
            public static bool IsOn(Point64 offPnt, Segment64 seg, double tol64Sqr)
            {
                var ptOnSegment = InternalClipper.GetClosestPtOnSegment(offPnt, seg.StartPoint, seg.EndPoint);
                var p64DistSegSqr = Clipper.DistanceSqr(ptOnSegment, offPnt);
                return p64DistSegSqr <= tol64Sqr;
            }
            /// <summary>
            /// Same test, also returning the closest point on the segment.
            /// </summary>
            public static bool IsOn(Point64 offPnt, Segment64 seg, double tol64Sqr, out Point64 pointOnSegment)
            {
                pointOnSegment = InternalClipper.GetClosestPtOnSegment(offPnt, seg.StartPoint, seg.EndPoint);
                var p64DistSegSqr = Clipper.DistanceSqr(pointOnSegment, offPnt);
                return p64DistSegSqr <= tol64Sqr;
            }
            /// <summary>
            /// Same test, also telling whether the closest point lies within tolerance of the
            /// segment's start, which is checked first, or else of its end. Both flags are false
            /// when the point is not on the segment.
            /// </summary>
            public static bool IsOn(Point64 offPnt, Segment64 seg, double tol64Sqr, out bool isOnStartPoint, out bool isOnEndPoint, out Point64 pointOnSegment)
            {
                pointOnSegment = InternalClipper.GetClosestPtOnSegment(offPnt, seg.StartPoint, seg.EndPoint);
                var p64DistSegSqr = Clipper.DistanceSqr(pointOnSegment, offPnt);
                if (p64DistSegSqr <= tol64Sqr)
                {
                    if(Clipper.DistanceSqr(pointOnSegment, seg.StartPoint) <= tol64Sqr)
                    {
                        isOnStartPoint = true;
                        isOnEndPoint = false;
                    }
                    else if (Clipper.DistanceSqr(pointOnSegment, seg.EndPoint) <= tol64Sqr)
                    {
                        isOnStartPoint = false;
                        isOnEndPoint = true;
                    }
                    else
                    {
                        isOnStartPoint = false;
                        isOnEndPoint = false;
                    }
                    return true;
                }
                else
                {
                    isOnStartPoint = false;
                    isOnEndPoint = false;
                    return false;
                }
            }
            /// <summary>
            /// Finds the stretch two segments share within the tolerance, collecting up to two
            /// points: TS's ends projected onto MS, then MS's own ends lying on TS. Example with
            /// tolerance 1: MS (0,0)-(10,0) and TS (5,0)-(20,0) give (5,0) from TS's start and
            /// (10,0) from MS's end.
            /// </summary>
            public static Path64 GetOverlap(Segment64 MS, Segment64 TS, int tol64Int, double tol64Sqr)
            {
                Path64 overlaps = new Path64();

                var bounds64_1 = MS.Bounds;
                Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
                var bounds64_2 = TS.Bounds;
                Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);

                if (Intersects(bounds64_1, bounds64_2))
                {
                    Point64 ip;
                    bool isOnMStart = false, isOnMEnd = false, isOnTStart = false, isOnTEnd = false;

                    if (IsOn(TS.StartPoint, MS, tol64Sqr, out isOnMStart, out isOnMEnd, out ip))
                    {
                        overlaps.Add(ip);
                    }
                    // This call writes isOnTStart and isOnTEnd, which say whether TS's end point
                    // is near MS's start or MS's end.
                    if (IsOn(TS.EndPoint, MS, tol64Sqr, out isOnTStart, out isOnTEnd, out ip))
                    {
                        overlaps.Add(ip);
                    }
                    if (overlaps.Count != 2)
                    {
                        // An MS end is added only when neither TS end already sits at it, so one
                        // point is not counted twice.
                        if (!(isOnMStart || isOnTStart) && IsOn(MS.StartPoint, TS, tol64Sqr))
                        {
                            overlaps.Add(MS.StartPoint);
                        }
                        if (overlaps.Count != 2 && !(isOnMEnd || isOnTEnd) && IsOn(MS.EndPoint, TS, tol64Sqr))
                        {
                            overlaps.Add(MS.EndPoint);
                        }
                    }
                    // One point, or two within the tolerance of each other, is only a touch, so
                    // the result is cleared.
                    if (!(overlaps.Count == 2 && Clipper.DistanceSqr(overlaps[0], overlaps[1]) > tol64Sqr))
                    {
                        overlaps.Clear(); // only one point not a line
                    }
                }
                return overlaps;
            }

            /// <summary>
            /// Same overlap search, also returning through leftSegments what remains of MS once the
            /// overlap is removed. With no overlap leftSegments holds MS itself; with one it holds
            /// zero, one or two pieces. The inside flags mark an end of one segment that falls
            /// strictly between the other's ends, and they choose which leftover to build.
            /// </summary>
            public static Path64 GetOverlap(Segment64 MS, Segment64 TS, int tol64Int, double tol64Sqr, out List<Segment64> leftSegments)
            {
                leftSegments = new List<Segment64>() { MS };
                Path64 overlaps = new Path64();
                var bounds64_1 = MS.Bounds;
                Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
                var bounds64_2 = TS.Bounds;
                Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);
                bool isOnMStart = false, isOnMEnd = false, isOnTStart = false, isOnTEnd = false , isMStartInside = false, isMEndInside = false, isTStartInside = false, isTEndInside = false;
                Point64 ipTS, ipTE;
                ipTS = new Point64();
                ipTE = new Point64();
                if (Intersects(bounds64_1, bounds64_2))
                {
                    if (IsOn(TS.StartPoint, MS, tol64Sqr, out isOnMStart, out isOnMEnd, out ipTS))
                    {
                        if (!(isOnMStart || isOnMEnd))
                        {
                            isTStartInside = true;
                        }
                        overlaps.Add(ipTS);
                    }
                    if (IsOn(TS.EndPoint, MS, tol64Sqr, out isOnTStart, out isOnTEnd, out ipTE))
                    {
                        if (!(isOnTStart || isOnTEnd))
                        {
                            isTEndInside = true;
                        }
                        overlaps.Add(ipTE);
                    }
                    if (overlaps.Count != 2)
                    {
                        if (!(isOnMStart || isOnTStart) && IsOn(MS.StartPoint, TS, tol64Sqr))
                        {
                            isMStartInside = true;
                            overlaps.Add(MS.StartPoint);
                        }
                        if (overlaps.Count != 2 && !(isOnMEnd || isOnTEnd) && IsOn(MS.EndPoint, TS, tol64Sqr))
                        {
                            isMEndInside = true;
                            overlaps.Add(MS.EndPoint);
                        }
                    }
                    if (overlaps.Count == 2 && Clipper.DistanceSqr(overlaps[0], overlaps[1]) > tol64Sqr)
                    {
                        leftSegments.Clear();
                        // When every end meets an end of the other segment, nothing of MS remains
                        // and leftSegments stays empty.
                        if (isMStartInside || isMEndInside || isTStartInside || isTEndInside)
                        {
                            if(isOnMStart && (!isMEndInside)) // this is special condition is similar as after reset condition works, not overlapping with any other TS just this MS. this is covers for both overlapping and no overlapping parts
                            {
                                leftSegments.Add(new Segment64(TS.EndPoint, MS.EndPoint));
                            }
                            else if (isMStartInside && isTEndInside)
                            {
                                leftSegments.Add(new Segment64(ipTE, MS.EndPoint));
                            }
                            else if (isOnMEnd && (!isMStartInside))
                            {
                                leftSegments.Add(new Segment64(TS.EndPoint, MS.StartPoint));
                            }
                            else if (isMEndInside && isTEndInside)
                            {
                                leftSegments.Add(new Segment64(ipTE, MS.StartPoint));
                            }
                            else if (isOnTStart && (!isMEndInside))
                            {
                                leftSegments.Add(new Segment64(TS.StartPoint, MS.EndPoint));
                            }
                            else if (isMStartInside && isTStartInside)
                            {
                                leftSegments.Add(new Segment64(ipTS, MS.EndPoint));
                            }
                            else if (isOnTEnd && (!isMStartInside))
                            {
                                leftSegments.Add(new Segment64(TS.StartPoint, MS.StartPoint));
                            }
                            else if (isMEndInside && isTStartInside)
                            {
                                // Example: MS (0,0)-(10,0) and TS (5,0)-(20,0) have MS's end
                                // inside TS and TS's start inside MS, leaving (5,0)-(0,0).
                                leftSegments.Add(new Segment64(ipTS, MS.StartPoint));
                            }
                            else if (isTStartInside && isTEndInside) // TS lies inside MS
                            {
                                // The TS end nearer MS's start bounds the first piece, so the
                                // leftovers keep MS's direction whichever way TS runs; MS
                                // (0,0)-(10,0) with TS (3,0)-(6,0) leaves (0,0)-(3,0) and
                                // (6,0)-(10,0).
                                if (Clipper.DistanceSqr(MS.StartPoint, ipTS) < Clipper.DistanceSqr(MS.StartPoint, ipTE))
                                {
                                    leftSegments.Add(new Segment64(MS.StartPoint, ipTS));
                                    leftSegments.Add(new Segment64(ipTE, MS.EndPoint));
                                }
                                else
                                {
                                    leftSegments.Add(new Segment64(MS.StartPoint, ipTE));
                                    leftSegments.Add(new Segment64(ipTS, MS.EndPoint));
                                }
                            }
                        }
                    }
                    else
                    {
                        overlaps.Clear(); // only one point not a line
                    }
                }
                return overlaps;
            }
            /// <summary>
            /// Finds where MS crosses TS. s is the position along MS, 0 at its start and 1 at its
            /// end, and TS's ends must lie on opposite sides of MS's line or on it. The crossing
            /// point is truncated to whole coordinates. Example: MS (0,0)-(10,0) and TS
            /// (5,-5)-(5,5) give s 0.5 and ip (5,0).
            /// </summary>
            public static bool GetIntersect(Segment64 MS, Segment64 TS, int tol64Int, double tol64Sqr, out Point64 ip)
            {
                var bounds64_1 = MS.Bounds;
                var bounds64_2 = TS.Bounds;
                Clipper.InflateRect(ref bounds64_1, tol64Int, tol64Int);
                Clipper.InflateRect(ref bounds64_2, tol64Int, tol64Int);

                if (Intersects(bounds64_1, bounds64_2))
                {
                    double s1X = MS.EndPoint.X - MS.StartPoint.X; //vectorX
                    double s1Y = MS.EndPoint.Y - MS.StartPoint.Y; //vectorY
                    double s2X = TS.EndPoint.X - TS.StartPoint.X; //newVectorX
                    double s2Y = TS.EndPoint.Y - TS.StartPoint.Y; //newVectorY
                    double crossProduct = s2X * s1Y - s1X * s2Y;
                    // Parallel or collinear segments give no single crossing point, so no crossing
                    // is reported here.
                    if (crossProduct == 0) //parallel lines
                    {
                        ip = new Point64();
                        return false;
                    }
                    double s = ((MS.StartPoint.X - TS.StartPoint.X) * s2Y - (MS.StartPoint.Y - TS.StartPoint.Y) * s2X) / crossProduct;
                    if (s < 0 || s > 1)
                    {
                        ip = new Point64();
                        return false;
                    }
                    var ip1CrossProduct = CrossProduct(MS, TS.StartPoint); // these two lines are used wgich is better then multiplication to reduce error
                    var ip2CrossProduct = CrossProduct(MS, TS.EndPoint);
                    // The side test on TS stands in for computing TS's own parameter: with both
                    // ends strictly on one side, the lines meet outside TS.
                    if ((ip1CrossProduct > 0 && ip2CrossProduct > 0) || (ip1CrossProduct < 0 && ip2CrossProduct < 0))
                    {
                        ip = new Point64();
                        return false;
                    }
                    ip.X = (long)(MS.StartPoint.X + (s * s1X));
                    ip.Y = (long)(MS.StartPoint.Y + (s * s1Y));

                    // Crossings within the tolerance of a free end of an open path are dropped, so
                    // a path end resting on another segment is not a crossing; for MS this applies
                    // only within the last or first fifth of its length.
                    if (s >= 0.8 && s <= 1 && MS.IsEndPointPathEnd && Clipper.DistanceSqr(ip, MS.EndPoint) <= tol64Sqr)
                    {
                        return false;
                    }
                    if (s >= 0 && s <= 0.2 && MS.IsStartPointPathEnd && Clipper.DistanceSqr(ip, MS.StartPoint) <= tol64Sqr)
                    {
                        return false;
                    }
                    if ((Clipper.DistanceSqr(ip, TS.StartPoint) <= tol64Sqr && TS.IsStartPointPathEnd)
                        || (Clipper.DistanceSqr(ip, TS.EndPoint) <= tol64Sqr && TS.IsEndPointPathEnd))
                    {
                        return false;
                    }
                    return true;
                }
                // Grown boxes that do not meet mean no crossing.
                ip = new Point64();
                return false;
            }
        };
    }
}
