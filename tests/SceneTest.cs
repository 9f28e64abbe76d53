/*
 * Shared harness for the scene tests. The constructor moves into a new temporary folder, Save
 * writes clouds there as ASCII files, and Run feeds key lines to Host.Run and captures the
 * console. Logged, Points, Apply and Gap read the results back, and Shape and Move build seeded
 * point sets that keep point order, so clouds can be compared index by index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the example's scene in a new working directory
public abstract class SceneTest {

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own empty folder as the
    /// process's current directory. This process-wide state is why parallel runs are disabled.
    /// </summary>
    protected SceneTest() {
        string folder = Path.Combine(Path.GetTempPath(), "clouds-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Directory.SetCurrentDirectory(folder);
    }

    // Feeds the lines to the example as standard input and returns what it printed
    protected static string Run(params string[] lines) {
        // Console.Out is restored in finally, so a run that throws does not leave later output
        // captured.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try {
            Host.Run(new string[0], new StringReader(string.Join("\n", lines)));
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static List<Vector3> Points(string name) {
        return Points(GameObject.Find(name).GetComponent<RegCloud>().points);
    }

    protected static List<Vector3> Points(PM.DataPoints data) {
        return Enumerable.Range(0, data.features.cols).Select(i => new Vector3(data.features[0, i], data.features[1, i], data.features[2, i])).ToList();
    }

    // Lopsided random points around the origin
    protected static List<Vector3> Shape(int count, Vector3 size) {
        // Seed 7 makes every call with equal count and size return the same points. z is the
        // square of a uniform value, so points crowd toward its low end, and half the size is then
        // subtracted: size (40, 24, 12) gives z in [-6, 6), mostly near -6.
        System.Random random = new System.Random(7);
        return Enumerable.Range(0, count).Select(i => new Vector3(
            (float)random.NextDouble() * size.x, (float)random.NextDouble() * size.y, (float)Math.Pow(random.NextDouble(), 2) * size.z) - size * 0.5f).ToList();
    }

    protected static List<Vector3> Move(List<Vector3> points, Vector3 euler, Vector3 offset) {
        return points.Select(p => Quaternion.Euler(euler) * p + offset).ToList();
    }

    // ASCII .ply or legacy .vtk
    protected static void Save(string path, List<Vector3> points) {
        string head = path.EndsWith(".ply")
            ? "ply\nformat ascii 1.0\nelement vertex {0}\nproperty float x\nproperty float y\nproperty float z\nend_header\n"
            : "# vtk DataFile Version 3.0\ntest\nASCII\nDATASET POLYDATA\nPOINTS {0} float\n";
        // Creates the folder for paths such as a preset's subfolder.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllText(path, string.Format(head, points.Count) +
            string.Join("\n", points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", p.x, p.y, p.z))) + "\n");
    }

    // Every 4x4 matrix logged under a line that starts with the caption
    protected static List<float[,]> Logged(string output, string caption) {
        string[] lines = output.Split('\n');
        List<float[,]> found = new List<float[,]>();
        for (int at = 0; at < lines.Length; at++) {
            // Any line beginning with the caption counts, and the four matrix rows must follow it
            // as space-separated numbers.
            if (lines[at].StartsWith(caption)) {
                float[,] m = new float[4, 4];
                for (int r = 0; r < 4; r++) {
                    string[] row = lines[at + 1 + r].Split(' ');
                    for (int c = 0; c < 4; c++) {
                        m[r, c] = float.Parse(row[c], CultureInfo.InvariantCulture);
                    }
                }
                found.Add(m);
            }
        }
        return found;
    }

    /// <summary>
    /// Uses only the top three rows, treating m as an affine transform.
    /// </summary>
    protected static Vector3 Apply(float[,] m, Vector3 p) {
        return new Vector3(m[0, 0] * p.x + m[0, 1] * p.y + m[0, 2] * p.z + m[0, 3],
            m[1, 0] * p.x + m[1, 1] * p.y + m[1, 2] * p.z + m[1, 3],
            m[2, 0] * p.x + m[2, 1] * p.y + m[2, 2] * p.z + m[2, 3]);
    }

    // The largest distance between matching points
    protected static float Gap(List<Vector3> a, List<Vector3> b) {
        Assert.Equal(a.Count, b.Count);
        // Pairs points by index, so both lists must keep the same order.
        return a.Zip(b, Vector3.Distance).Max();
    }
}
