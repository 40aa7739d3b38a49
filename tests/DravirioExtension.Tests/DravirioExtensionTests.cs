/*
 * Exercises the extension methods on Clipper2 types with xUnit facts, each building small integer
 * paths with P and checking results against hand-worked coordinates. Most tree tests start from
 * IslandInHolePoints in shapefile layout, turned into a PolyTree64 by IslandInHole, so the
 * outline, hole and island expectations all run through the same builder. Geometry checks pass a
 * tolerance as the last argument and compare exact Point64 lists or Paths64, so the order of
 * returned items matters. Each IslandInHole call builds a fresh tree, which matters because
 * Inflate, Simplify and RemovePolygonsByMinWidth change the tree they are given.
 */
using System.Collections.Generic;
using Clipper2Lib;
using Xunit;

namespace DravirioExtension.Tests
{
    public class DravirioExtensionTests
    {
        /// <summary>
        /// Reads the values as x,y pairs in order, so P(0, 0, 10, 0) is a two-point path.
        /// </summary>
        private static Path64 P(params long[] xy) => Clipper.MakePath(xy);

        // Shapefile layout: an outline, a hole and an island in the hole, each ring closed by
        // repeating its first point, holes turning the other way.
        private static readonly Point64[] IslandInHolePoints =
        {
            new Point64(0, 0), new Point64(0, 100), new Point64(100, 100), new Point64(100, 0), new Point64(0, 0),
            new Point64(20, 20), new Point64(80, 20), new Point64(80, 80), new Point64(20, 80), new Point64(20, 20),
            new Point64(40, 40), new Point64(40, 60), new Point64(60, 60), new Point64(60, 40), new Point64(40, 40)
        };

        /// <summary>
        /// Each ring has four corners plus its repeated first point, hence 5 * numParts points;
        /// with numParts 2 the island is dropped, leaving outline and hole, though the start array
        /// still lists three offsets.
        /// </summary>
        private static PolyTree64 IslandInHole(int numParts = 3)
        {
            return IslandInHolePoints.CreatePolyTree64(5 * numParts, numParts, new[] { 0, 5, 10 });
        }

        [Fact]
        public void GetPaths64SplitsPartsAndStoresClosingPointOnce()
        {
            // The first part (indexes 0 to 3) ends on its repeated start (0,0), while the second
            // (indexes 4 to 8) does not close, so only the first should lose a point.
            var points = P(0, 0, 10, 0, 10, 10, 0, 0, 20, 0, 30, 0, 30, 10, 20, 10, 25, 15).ToArray();

            var paths = points.GetPaths64(9, 2, new[] { 0, 4 });

            Assert.Equal(2, paths.Count);
            Assert.Equal(P(0, 0, 10, 0, 10, 10), paths[0]);
            Assert.Equal(P(20, 0, 30, 0, 30, 10, 20, 10, 25, 15), paths[1]);
        }

        [Fact]
        public void CreatePolyTree64NestsOutlineHoleAndIsland()
        {
            var tree = IslandInHole();

            Assert.Single(tree);
            Assert.False(tree[0].IsHole);
            Assert.True(tree[0][0].IsHole);
            // Five input points give four stored points, because the repeated closing point is
            // kept once.
            Assert.Equal(4, tree[0][0].Polygon.Count);
            Assert.False(tree[0][0][0].IsHole);
            Assert.Equal(0, tree[0][0][0].Count);
        }

        [Fact]
        public void CreatePolyTree64WithNoPartsGivesEmptyTree()
        {
            // No points and no parts yield a tree with no children.
            Assert.Equal(0, new Point64[0].CreatePolyTree64(0, 0, new int[0]).Count);
        }

        [Fact]
        public void ToSinglePaths64ListGroupsOutlineWithHoleAndStartsGroupForIsland()
        {
            var tree = IslandInHole();

            // The outline shares a group with its hole, while the island inside that hole starts a
            // second group.
            var groups = tree[0].ToSinglePaths64List();

            Assert.Equal(2, groups.Count);
            Assert.Equal(new Paths64 { tree[0].Polygon, tree[0][0].Polygon }, groups[0]);
            Assert.Equal(new Paths64 { tree[0][0][0].Polygon }, groups[1]);

            // Two islands in the hole, each with a hole of its own: each island keeps its own hole.
            var points = P(0, 0, 0, 100, 100, 100, 100, 0, 0, 0, 10, 10, 90, 10, 90, 90, 10, 90, 10, 10,
                15, 15, 15, 85, 45, 85, 45, 15, 15, 15, 20, 20, 40, 20, 40, 80, 20, 80, 20, 20,
                55, 15, 55, 85, 85, 85, 85, 15, 55, 15, 60, 20, 80, 20, 80, 80, 60, 80, 60, 20).ToArray();
            // Six rings of five points: the outline, a hole from 10 to 90, two islands and a hole
            // inside each island.
            tree = points.CreatePolyTree64(30, 6, new[] { 0, 5, 10, 15, 20, 25 });
            // The large hole, whose two children are the islands.
            var islands = tree[0][0];

            groups = tree[0].ToSinglePaths64List();

            Assert.Equal(new List<Paths64>
            {
                new Paths64 { tree[0].Polygon, islands.Polygon },
                new Paths64 { islands[0].Polygon, islands[0][0].Polygon },
                new Paths64 { islands[1].Polygon, islands[1][0].Polygon }
            }, groups);
            // Starting from the root gives the same groups as starting from its single outline.
            Assert.Equal(groups, tree.ToSinglePaths64List());
        }

        [Fact]
        public void ContainsHoleWithNestedPolygonFindsIslandInHole()
        {
            Assert.True(IslandInHole().ContainsHoleWithNestedPolygon());
            Assert.True(IslandInHole()[0].ContainsHoleWithNestedPolygon());
            // With two parts the hole holds no island, so the check is false.
            Assert.False(IslandInHole(2).ContainsHoleWithNestedPolygon());
        }

        [Fact]
        public void IsInPolyTree64CountsHolesAndIslands()
        {
            var tree = IslandInHole();

            // (10,10) lies between outline and hole, (30,30) inside the hole but outside the
            // island, (50,50) inside the island.
            Assert.True(new Point64(10, 10).IsInPolyTree64(tree));
            Assert.False(new Point64(30, 30).IsInPolyTree64(tree));
            Assert.True(new Point64(50, 50).IsInPolyTree64(tree));
            Assert.True(new[] { new Point64(10, 10), new Point64(50, 50) }.IsInPolyTree64(tree));
            // The path starts inside at (10,10) but its vertex (30,30) is in the hole, so the
            // result is false.
            Assert.False(new Paths64 { P(10, 10, 30, 30) }.IsInPolyTree64(tree));
        }

        [Fact]
        public void IsInPolyTree64CountsHoleAndIslandEdgesAsInside()
        {
            // (20,50) lies on the hole's left edge at x = 20 and (40,50) on the island's left edge
            // at x = 40; both count as inside.
            Assert.True(new[] { new Point64(20, 50), new Point64(40, 50) }.IsInPolyTree64(IslandInHole()));
        }

        [Fact]
        public void IsInPolygonAcceptsVerticesOnEdgeAndRejectsOneOutside()
        {
            var outer = P(0, 0, 10, 0, 10, 10, 0, 10);

            // Vertices on the square's edges still count as in; the vertex (11,5) below lies past
            // the right edge at x = 10.
            Assert.True(P(0, 0, 5, 0, 5, 5).IsInPolygon(outer));
            Assert.False(P(5, 5, 11, 5, 5, 8).IsInPolygon(outer));
        }

        [Fact]
        public void IsInBoundaryAcceptsPointWithinToleranceOutsideEdge()
        {
            var square = P(0, 0, 10, 0, 10, 10, 0, 10);

            // With tolerance 2, (11,5) is 1 past the right edge and is accepted, while (13,5) is 3
            // past and is rejected.
            Assert.True(new Point64(5, 5).IsInBoundary(square, 2));
            Assert.True(new Point64(11, 5).IsInBoundary(square, 2));
            Assert.False(new Point64(13, 5).IsInBoundary(square, 2));
        }

        [Fact]
        public void InflateGrowsOutlinesAndNarrowsHoles()
        {
            var tree = IslandInHole(2);

            // A delta of 5 with mitred corners moves the outline from 0..100 to -5..105 and
            // shrinks the hole from 20..80 to 25..75.
            tree.Inflate(5, JoinType.Miter, EndType.Polygon);

            Assert.Equal(new Rect64(-5, -5, 105, 105), Clipper.GetBounds(tree[0].Polygon));
            Assert.Equal(new Rect64(25, 25, 75, 75), Clipper.GetBounds(tree[0][0].Polygon));
        }

        [Fact]
        public void SimplifyDropsVertexWithinEpsilon()
        {
            // The vertex (50,1) sits 1 unit off the bottom edge that runs from (100,0) back to
            // (0,0).
            var points = P(0, 0, 0, 100, 100, 100, 100, 0, 50, 1, 0, 0).ToArray();
            var tree = points.CreatePolyTree64(6, 1, new[] { 0 });
            Assert.Contains(new Point64(50, 1), tree[0].Polygon);

            // Epsilon 2 exceeds that 1-unit offset, so the vertex goes, leaving the four corners.
            tree.Simplify(2);

            Assert.Equal(4, tree[0].Polygon.Count);
            Assert.DoesNotContain(new Point64(50, 1), tree[0].Polygon);
        }

        [Fact]
        public void RemovePolygonsByMinWidthClearsOnlyNarrowOutline()
        {
            // Two 100-long strips, the first 8 high and the second 12 high (y 20 to 32); only the
            // first is narrower than 10.
            var points = P(0, 0, 0, 8, 100, 8, 100, 0, 0, 0, 0, 20, 0, 32, 100, 32, 100, 20, 0, 20).ToArray();
            var tree = points.CreatePolyTree64(10, 2, new[] { 0, 5 });

            tree.RemovePolygonsByMinWidth(10);

            // Both nodes remain, with the narrow one's polygon emptied; Single is used because the
            // assertions do not fix which node is which.
            var polygons = new List<Path64> { tree[0].Polygon, tree[1].Polygon };
            Assert.Equal(2, tree.Count);
            Assert.Single(polygons, polygon => polygon.Count == 0);
            Assert.Single(polygons, polygon => Clipper.GetBounds(polygon).Equals(new Rect64(0, 20, 100, 32)));
        }

        [Fact]
        public void IsGeometricalyCorrectFindsBowTieCrossing()
        {
            // The edges (0,0)-(10,10) and (10,0)-(0,10) cross at (5,5).
            new Paths64 { P(0, 0, 10, 10, 10, 0, 0, 10, 0, 0) }.IsGeometricalyCorrect(1, out var points, out var tooFewVertices);

            Assert.False(tooFewVertices);
            Assert.Equal(new List<Point64> { new Point64(5, 5) }, points);
        }

        [Fact]
        public void IsGeometricalyCorrectReportsTouchesOnceAndStopsOnTooFewVertices()
        {
            // The triangle's vertex (10,5) touches the square's right edge at x = 10; two triangle
            // edges meet there, yet one point is expected.
            var touching = new Paths64 { P(0, 0, 10, 0, 10, 10, 0, 10, 0, 0), P(10, 5, 20, 0, 20, 10, 10, 5) };
            touching.IsGeometricalyCorrect(1, out var touches, out var tooFewVertices);
            Assert.Equal(new List<Point64> { new Point64(10, 5) }, touches);
            Assert.False(tooFewVertices);

            // The second path has only two distinct points, so tooFewVertices is set and no
            // crossing is reported, not even the bow tie's.
            new Paths64 { P(0, 0, 10, 10, 10, 0, 0, 10, 0, 0), P(0, 0, 5, 5, 0, 0) }.IsGeometricalyCorrect(1, out var points, out tooFewVertices);
            Assert.True(tooFewVertices);
            Assert.Empty(points);
        }

        [Fact]
        public void IsOnMeasuresToleranceAndFlagsOpenPathEnds()
        {
            var path = P(0, 0, 10, 0, 10, 10);

            // (5,2) is exactly 2 from the bottom edge, within tolerance; (5,3) is 3 away, yet the
            // extra path at y = 3 holds it.
            Assert.True(new Point64(5, 2).IsOn(path, 2));
            Assert.False(new Point64(5, 3).IsOn(path, 2));
            Assert.True(new Point64(5, 3).IsOn(new Paths64 { path, P(0, 3, 10, 3) }, 2));
            // (0,1) is within 2 of the open start (0,0), so it counts as on an endpoint, unlike
            // the mid-segment (5,1).
            Assert.True(new Point64(0, 1).IsOn(path, 2, out var isOnEndpoints));
            Assert.True(isOnEndpoints);
            Assert.True(new Point64(5, 1).IsOn(path, 2, out isOnEndpoints));
            Assert.False(isOnEndpoints);
            // Once the path returns to (0,0) it is closed, so its start is not an open end.
            Assert.True(new Point64(0, 1).IsOn(P(0, 0, 10, 0, 10, 10, 0, 0), 2, out isOnEndpoints));
            Assert.False(isOnEndpoints);
        }

        [Fact]
        public void GetOverlapSplitsSharedRunAtVertex()
        {
            // The shared run 5..15 on the x axis is split at the first path's vertex (10,0), and
            // the second piece runs from 15 back to 10.
            var overlaps = P(0, 0, 10, 0, 20, 0).GetOverlap(P(5, 0, 15, 0), 1);

            Assert.Equal(new Paths64 { P(5, 0, 10, 0), P(15, 0, 10, 0) }, overlaps);
        }

        [Fact]
        public void GetSelfOverlapFindsPathDoublingBack()
        {
            // The path reaches x = 10 and turns back to 5, so 10..5 is traversed twice; the
            // right-angle path never overlaps itself.
            Assert.Equal(new Paths64 { P(10, 0, 5, 0) }, P(0, 0, 10, 0, 5, 0).GetSelfOverlap(1));
            Assert.Empty(P(0, 0, 10, 0, 10, 10).GetSelfOverlap(1));
        }

        [Fact]
        public void GetMustOverlapReturnsUncoveredStretch()
        {
            // A cover from 0 to 4 leaves 4..10 uncovered.
            var uncovered = P(0, 0, 10, 0).GetMustOverlap(new Paths64 { P(0, 0, 4, 0) }, 1);

            Assert.Equal(new Paths64 { P(4, 0, 10, 0) }, uncovered);
        }

        [Fact]
        public void GetMustOverlapSplitsAroundMiddleCoverAndKeepsFarPathWhole()
        {
            var path = P(0, 0, 10, 0, 10, 10);

            // A middle cover splits the first segment into 0..3 and 6..10 while the untouched
            // second segment stays whole; covers in either direction leave nothing, and a far
            // cover returns the whole path.
            Assert.Equal(new Paths64 { P(0, 0, 3, 0), P(6, 0, 10, 0), P(10, 0, 10, 10) }, path.GetMustOverlap(new Paths64 { P(3, 0, 6, 0) }, 1));
            Assert.Empty(path.GetMustOverlap(new Paths64 { P(0, 0, 10, 0), P(10, 10, 10, 0) }, 1));
            Assert.Equal(new Paths64 { path }, path.GetMustOverlap(new Paths64 { P(50, 50, 60, 60) }, 1));
        }

        [Fact]
        public void GetIntersectionsFindsCrossing()
        {
            // The two diagonals cross at (5,5).
            Assert.Equal(new List<Point64> { new Point64(5, 5) }, P(0, 0, 10, 10).GetIntersections(P(0, 10, 10, 0), 1));
        }

        [Fact]
        public void GetIntersectionsIgnoresCrossingAtOpenPathEndOnly()
        {
            // The vertical line meets the open end (10,0) and is ignored, but the same point is a
            // middle vertex of the closed triangle and is reported.
            Assert.Empty(P(0, 0, 10, 0).GetIntersections(P(10, -5, 10, 5), 1));
            Assert.Equal(new List<Point64> { new Point64(10, 0) }, P(0, 0, 10, 0, 0, 10, 0, 0).GetIntersections(P(10, -5, 10, 5), 1));
        }

        [Fact]
        public void GetSelfIntersectionsFindsBowTieCrossingButNotClosingJoin()
        {
            // Only the bow tie's crossing is reported, not (0,0), where the last segment meets the
            // first.
            Assert.Equal(new List<Point64> { new Point64(5, 5) }, P(0, 0, 10, 10, 10, 0, 0, 10, 0, 0).GetSelfIntersections(1));
        }

        [Fact]
        public void GetFreeEndsReturnsEndTouchingNothing()
        {
            var path = P(0, 0, 10, 0);

            // The end (10,0) lies on the vertical path, but nothing touches the start (0,0) even
            // though the path itself is in the list.
            Assert.Equal(new List<Point64> { new Point64(0, 0) }, path.GetFreeEnds(0, new Paths64 { path, P(10, -5, 10, 5) }, 1));

            // The start lies on a middle segment of the path itself, not on its last one.
            var loop = P(5, 0, 5, 10, 0, 10, 0, 0, 10, 0, 10, -10);
            // The start (5,0) lies on the loop's own segment from (0,0) to (10,0), so it is held;
            // only (10,-10) is free.
            Assert.Equal(new List<Point64> { new Point64(10, -10) }, loop.GetFreeEnds(0, new Paths64 { loop }, 1));
        }

        [Fact]
        public void GetFreeEndsHoldsEndOnOwnLastSegmentWithinTolerance()
        {
            var hook = P(0, 0, 0, 10, 10, 10, 10, -2, -5, -2);

            // The start (0,0) is 2 from the hook's last segment at y = -2, within tolerance 2, so
            // only the end (-5,-2) is free.
            Assert.Equal(new List<Point64> { new Point64(-5, -2) }, hook.GetFreeEnds(0, new Paths64 { hook }, 2));
        }

        [Fact]
        public void GetMustSplitSameLayerPolygonsReturnsSegmentSharedByTwoLayers()
        {
            // The path is the shared edge of the square above and the square below it.
            var path = P(0, 0, 10, 0);
            var above = new Paths64 { P(0, 0, 10, 0, 10, 10, 0, 10, 0, 0) };
            var below = new Paths64 { P(0, 0, 0, -10, 10, -10, 10, 0, 0, 0) };

            // Different names for the two layers give the shared edge back; the same name for both
            // gives nothing.
            Assert.Equal(new Paths64 { path }, path.GetMustSplitSameLayerPolygons(new List<Paths64> { above, below }, new List<string> { "a", "b" }, 1));
            Assert.Empty(path.GetMustSplitSameLayerPolygons(new List<Paths64> { above, below }, new List<string> { "a", "a" }, 1));
        }
    }
}
