// Plays the engine's part for one bake: builds a scene from the Wavefront OBJ file given as the
// argument, sets the components' serialized fields as the inspector would, runs "Build All" and
// "Bake", prints the result, then repaints the gizmos once and prints what each component drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Base;
using Base.Nav;
using UnityEngine;

// Top-level returns become the exit code: 2 for a wrong argument count, 1 when the bake leaves no
// polygons, 0 on success.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <scene.obj>");
    return 2;
}

var model = new GameObject(Path.GetFileNameWithoutExtension(args[0]));
var mesh = ReadObj(args[0]);
model.AddComponent<MeshFilter>().sharedMesh = mesh;
model.AddComponent<MeshRenderer>();

var navObject = new GameObject("Navigation");
var config = navObject.AddComponent<BakeConfig>();
var baker = navObject.AddComponent<NavBaker>();
navObject.AddComponent<GeometryVisualiser>();
navObject.AddComponent<HeightFieldSolidVisualiser>();
navObject.AddComponent<HeightFieldOpenVisualiser>();
navObject.AddComponent<RegionsVisualiser>();
Set(navObject.AddComponent<ContourVisualiser>(), "count", 1000);
Set(navObject.AddComponent<PolyFieldVisualiser>(), "range", 100000);

// agentHeight is used twice: as the config's minTraversableHeight and as extra headroom added to
// the area's height.
const float agentHeight = 2f;
const float margin = 0.5f;
var vertices = new List<Vector3>();
mesh.GetVertices(vertices);
// The model's bounds come from its raw vertices; a file with no "v" lines leaves the list empty
// and Min throws.
var min = new Vector3(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z));
var max = new Vector3(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z));

var areaObject = new GameObject("Area");
areaObject.transform.SetParent(navObject.transform);
// The area is parented first and then placed by world position; vertices spanning (0,0,0) to
// (10,1,10) put its corner at (-0.5,-0.5,-0.5) and give a size of (11, 4, 11), which is 1 + 1 + 2
// up.
areaObject.transform.position = min - Vector3.one * margin;
var area = areaObject.AddComponent<BakeArea>();
// Room for the agent above the highest surface.
Set(area, "size", max - min + Vector3.one * (2 * margin) + Vector3.up * agentHeight);
Set(area, "cellSize", 0.25f);
Set(area, "cellHeight", 0.1f);

Set(config, "minTraversableHeight", agentHeight);
Set(config, "maxTraversableStep", 0.5f);
Set(config, "minNormalY", 0.5f);
Set(config, "openFieldFlags", SpanFlags.Walkable);
config.smoothingThreshold = 1;
Set(config, "maxVertPerPoly", 3);
Set(config, "deviationThreshold", 0.1f);

var geometry = new SceneGeometry { name = "SceneGeometry" };
geometry.Build();
Console.WriteLine($"Scene geometry: {geometry.VertCount} vertices, {geometry.TriangleCount} triangles");

// Geometry, data and config reach the baker only through its serialized fields, so these Set calls
// must come before Bake.
var data = new BakeData { name = "BakeData" };
Set(baker, "config", config);
Set(baker, "data", data);
Set(baker, "geometry", geometry);
baker.Bake();

// Bake only logs a failure and returns, so a null PolyField is how a failed or empty bake shows
// here.
if (data.PolyField == null)
{
    Console.WriteLine("Bake failed: no polygons");
    return 1;
}

Console.WriteLine($"Regions: {data.HeightFieldOpen.RegionCount}, contours: {data.Contours.Count}, polygons: {data.PolyField.PolyCount}");

var navVertices = new List<Vector3>();
var navIndices = new List<int>();
data.mesh.GetVertices(navVertices);
data.mesh.GetIndices(navIndices, 0);
// Indices are zero-based in the mesh; the "f" lines add 1 because OBJ counts from 1.
Console.WriteLine($"# nav mesh {data.mesh.name}: {navVertices.Count} vertices, {navIndices.Count / 3} triangles");
foreach (var v in navVertices)
    Console.WriteLine(FormattableString.Invariant($"v {v.x} {v.y} {v.z}"));
for (int i = 0; i < navIndices.Count; i += 3)
    Console.WriteLine($"f {navIndices[i] + 1} {navIndices[i + 1] + 1} {navIndices[i + 2] + 1}");

Console.WriteLine("Gizmos drawn in one repaint:");
// Depth first from the Navigation object, so the Area child's components come after its own;
// inactive objects are skipped.
foreach (var component in navObject.transform.GetComponentsInChildren<MonoBehaviour>())
{
    // Only a non-public instance OnDrawGizmos is found; components with none, or with a public
    // one, are passed over.
    var onDrawGizmos = component.GetType().GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic);
    if (onDrawGizmos == null) continue;

    // Cleared before each call so each printed line holds that component's draw calls alone.
    Gizmos.ResetCounts();
    onDrawGizmos.Invoke(component, null);
    var drawn = string.Join(", ", Gizmos.Counts.OrderBy(c => c.Key).Select(c => $"{c.Key} {c.Value}"));
    Console.WriteLine($"  {component.GetType().Name}: {(drawn.Length > 0 ? drawn : "nothing")}");
}

return 0;

// Sets a serialized field, private or public, as the inspector would.
static void Set(object target, string field, object value) =>
    target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
        .SetValue(target, value);

// Reads the "v" and "f" lines of a Wavefront OBJ file; a face of more than three corners becomes a fan
// of triangles from its first corner.
static Mesh ReadObj(string path)
{
    var vertices = new List<Vector3>();
    var indices = new List<int>();
    foreach (var line in File.ReadLines(path))
    {
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) continue;

        if (parts[0] == "v")
        {
            float Coordinate(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
            vertices.Add(new Vector3(Coordinate(1), Coordinate(2), Coordinate(3)));
        }
        else if (parts[0] == "f")
        {
            // Each corner keeps only its vertex index before the first '/', shifted to zero-based:
            // "7/2/5" gives 6.
            var corners = parts.Skip(1).Select(p => int.Parse(p.Split('/')[0], CultureInfo.InvariantCulture) - 1).ToArray();
            // Fan: a quad 1 2 3 4 becomes corners 0 1 2 3 and triangles (0,1,2), (0,2,3); a face
            // under three corners adds nothing.
            for (int i = 1; i + 1 < corners.Length; i++)
                indices.AddRange(new[] { corners[0], corners[i], corners[i + 1] });
        }
    }

    var mesh = new Mesh { name = Path.GetFileNameWithoutExtension(path) };
    mesh.SetVertices(vertices.ToArray());
    mesh.SetIndices(indices, MeshTopology.Triangles, 0);
    return mesh;
}
