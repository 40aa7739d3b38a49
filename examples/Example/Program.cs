using System;
using System.Linq;
using Clipper2Lib;

// One point array in the shapefile layout: an outline, a hole in it and an island in the hole.
// Each part starts at the index given in parts and is closed by repeating its first point; the
// hole turns the other way from the outline and the island.
var points = Clipper.MakePath(new long[]
{
    0, 0, 0, 100, 100, 100, 100, 0, 0, 0,
    20, 20, 80, 20, 80, 80, 20, 80, 20, 20,
    40, 40, 40, 60, 60, 60, 60, 40, 40, 40
}).ToArray();
var tree = points.CreatePolyTree64(points.Length, 3, new[] { 0, 5, 10 });

foreach (var point in new[] { new Point64(10, 10), new Point64(30, 30), new Point64(50, 50) })
{
    Console.WriteLine($"({point.X},{point.Y}) inside the tree: {point.IsInPolyTree64(tree)}");
}
Console.WriteLine($"island in a hole: {tree.ContainsHoleWithNestedPolygon()}");

var bowTie = new Paths64 { Clipper.MakePath(new long[] { 0, 0, 10, 10, 10, 0, 0, 10, 0, 0 }) };
bowTie.IsGeometricalyCorrect(1, out var crossings, out var tooFewVertices);
Console.WriteLine($"bow-tie crossings: {string.Join("; ", crossings.Select(point => $"({point.X},{point.Y})"))} (too few vertices: {tooFewVertices})");
