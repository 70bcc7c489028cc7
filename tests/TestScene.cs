using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using UnityEngine;

// The engine's scene, the gizmo counts and the console are shared by every test.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Base.Nav.Tests
{
    /// <summary>
    /// A scene made as the example makes it: meshes, and an object with the config, the baker and
    /// the six visualisers, whose child holds the bake area. Dispose deactivates all it made, so
    /// later scenes do not find it.
    /// </summary>
    sealed class TestScene : IDisposable
    {
        readonly List<GameObject> made = new List<GameObject>();

        public readonly GameObject Root;
        public readonly BakeConfig Config;
        public readonly NavBaker Baker;
        public readonly BakeArea Area;
        public readonly SceneGeometry Geometry = new SceneGeometry();
        public readonly BakeData Data = new BakeData();

        public TestScene(Vector3 areaOrigin, Vector3 areaSize, float cellSize = 0.25f)
        {
            Root = Make("Navigation");
            Config = Root.AddComponent<BakeConfig>();
            Baker = Root.AddComponent<NavBaker>();
            Root.AddComponent<GeometryVisualiser>();
            Root.AddComponent<HeightFieldSolidVisualiser>();
            Root.AddComponent<HeightFieldOpenVisualiser>();
            Root.AddComponent<RegionsVisualiser>();
            Set(Root.AddComponent<ContourVisualiser>(), "count", 1000);
            Set(Root.AddComponent<PolyFieldVisualiser>(), "range", 100000);

            var areaObject = Make("Area");
            areaObject.transform.SetParent(Root.transform);
            areaObject.transform.position = areaOrigin;
            Area = areaObject.AddComponent<BakeArea>();
            Set(Area, "size", areaSize);
            Set(Area, "cellSize", cellSize);
            Set(Area, "cellHeight", 0.1f);

            Set(Config, "minTraversableHeight", 2f);
            Set(Config, "maxTraversableStep", 0.5f);
            Set(Config, "minNormalY", 0.5f);
            Set(Config, "openFieldFlags", SpanFlags.Walkable);
            Set(Config, "maxVertPerPoly", 3);
            Set(Config, "deviationThreshold", 0.1f);

            Set(Baker, "config", Config);
            Set(Baker, "data", Data);
            Set(Baker, "geometry", Geometry);
        }

        public GameObject Make(string name)
        {
            var gameObject = new GameObject(name);
            made.Add(gameObject);
            return gameObject;
        }

        public MeshRenderer AddMesh(Vector3 position, Vector3[] vertices, params int[] triangles)
        {
            var gameObject = Make("Mesh");
            gameObject.transform.position = position;
            var mesh = new Mesh();
            mesh.SetVertices(vertices);
            mesh.SetIndices(triangles.ToList(), MeshTopology.Triangles, 0);
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            return gameObject.AddComponent<MeshRenderer>();
        }

        /// <summary>
        /// A square floor at y = 0 from the origin, facing up.
        /// </summary>
        public void AddFloor(float size) => AddMesh(default,
            new[] { new Vector3(0, 0, 0), new Vector3(size, 0, 0), new Vector3(size, 0, size), new Vector3(0, 0, size) },
            0, 3, 2, 0, 2, 1);

        /// <summary>
        /// A closed box, its faces wound outward as in example/scene.obj.
        /// </summary>
        public void AddBox(Vector3 min, Vector3 max)
        {
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                int bottom = i % 4;
                corners[i] = new Vector3(bottom == 1 || bottom == 2 ? max.x : min.x, i < 4 ? min.y : max.y,
                    bottom >= 2 ? max.z : min.z);
            }

            int[][] faces = { new[] { 4, 7, 6, 5 }, new[] { 0, 1, 2, 3 }, new[] { 0, 3, 7, 4 },
                new[] { 1, 5, 6, 2 }, new[] { 0, 4, 5, 1 }, new[] { 3, 2, 6, 7 } };
            AddMesh(default, corners, faces.SelectMany(f => new[] { f[0], f[1], f[2], f[0], f[2], f[3] }).ToArray());
        }

        /// <summary>
        /// "Build All", then "Bake"; returns what the bake logged.
        /// </summary>
        public string Bake()
        {
            Geometry.Build();
            return Capture(Baker.Bake);
        }

        public static string Capture(Action action)
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }

            return log.ToString();
        }

        /// <summary>
        /// Area of the nav mesh's triangles, seen from above, whose centre passes the test.
        /// </summary>
        public float NavArea(Func<Vector3, bool> where)
        {
            var vertices = new List<Vector3>();
            var indices = new List<int>();
            Data.mesh.GetVertices(vertices);
            Data.mesh.GetIndices(indices, 0);

            float area = 0f;
            for (int i = 0; i < indices.Count; i += 3)
            {
                Vector3 a = vertices[indices[i]], b = vertices[indices[i + 1]], c = vertices[indices[i + 2]];
                if (where((a + b + c) / 3f)) area += Math.Abs(Vector3.Cross(b - a, c - a).y) / 2f;
            }

            return area;
        }

        public static bool Inside(Vector3 p, float minX, float minZ, float maxX, float maxZ) =>
            p.x > minX && p.x < maxX && p.z > minZ && p.z < maxZ;

        /// <summary>
        /// Sets a serialized field as the inspector would.
        /// </summary>
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SetValue(target, value);

        public static object Get(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(target);

        /// <summary>
        /// Calls a message such as Update or OnDrawGizmos by name, as the engine does; returns the
        /// gizmo draw calls it made.
        /// </summary>
        public static int Send(object target, string message)
        {
            Gizmos.ResetCounts();
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            return Gizmos.Counts.Values.Sum();
        }

        public void Dispose()
        {
            foreach (var gameObject in made) gameObject.SetActive(false);
        }
    }
}
