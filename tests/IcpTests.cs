using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// Preset "1", first condition: clean.vtk onto full_big.ply with none.yaml
public class IcpTests : SceneTest {

    static readonly List<Vector3> reference = Shape(400, new Vector3(40f, 24f, 12f));
    static readonly string[] firstCondition = { "experiment=1", "X", "Alpha9", "L" };

    static string RunFirstCondition(List<Vector3> reading, string config, params string[] keys) {
        Save("full_big.ply", reference);
        Save("clean.vtk", reading);
        // A null config leaves none.yaml absent from the fresh folder. An empty string gives a
        // file with no keys, so the ICP defaults apply.
        if (config != null) {
            File.WriteAllText("none.yaml", config);
        }
        return Run(firstCondition.Concat(keys).ToArray());
    }

    [Fact]
    public void LLoadsTheFilesOfTheCondition() {
        string output = RunFirstCondition(Shape(600, new Vector3(9f, 9f, 9f)), null);
        Assert.Contains("No file for Reference Cloud", output);
        Assert.Equal(reference.Count, Points("Reference Cloud").Count);
        Assert.Equal(600, Points("Reading In Cloud").Count);
        Assert.Contains("[scene] Reference Cloud: 400 points", output);
        Assert.Contains("[scene] Reading In Cloud: 300 points", output);
    }

    [Fact]
    public void IRegistersTheReadingOntoTheReferenceThenSSavesAndPRecentres() {
        // The reading is the reference turned by (5, 10, -4) degrees and shifted by (6, -3, 2).
        // Gap takes the worst point, so every mapped point must land within 0.05.
        List<Vector3> reading = Move(reference, new Vector3(5f, 10f, -4f), new Vector3(6f, -3f, 2f));
        string output = RunFirstCondition(reading, "", "I");
        float[,] found = Logged(output, "Transformation").Single();
        Assert.True(Gap(reference, reading.Select(p => Apply(found, p)).ToList()) < 0.05f);
        Assert.True(Gap(reference, Points("Reading Out Cloud")) < 0.05f);

        output = RunFirstCondition(reading, "", "I", "S", "P");
        Assert.Equal(found, Logged(output, "Saved current transformation").Single());
        // After P, the output cloud is expected at x - 245, y - 205 and (z + 915) / 4 of the
        // reference.
        List<Vector3> recentred = reference.Select(p => new Vector3(p.x - 245f, p.y - 205f, (p.z + 915f) / 4f)).ToList();
        Assert.True(Gap(recentred, Points("Reading Out Cloud")) < 0.05f);
    }

    [Fact]
    public void HRAndMStartFromTheHintTheLastResultAndTheSavedMatrix() {
        // One iteration only lands exactly when ICP starts where the reading is
        Vector3 hint = new Vector3(-248.6f, -188.1f, 211.1f);
        // The reading is the reference moved by -hint, so the answer is a pure shift by hint.
        // Starting there, each point matches itself at distance zero and the single step adds
        // nothing.
        string output = RunFirstCondition(Move(reference, Vector3.zero, hint * -1f), "maxIterationCount: 1", "H", "R", "S", "M");
        List<float[,]> found = Logged(output, "Transformation");
        Assert.Equal(3, found.Count);
        foreach (float[,] m in found) {
            Assert.True(Vector3.Distance(hint, new Vector3(m[0, 3], m[1, 3], m[2, 3])) < 0.01f);
        }
    }

    [Fact]
    public void AMissingConfigIsReportedAndTheProgramGoesOn() {
        string output = RunFirstCondition(reference, null, "I", "C");
        Assert.Contains("FileNotFoundException: Could not find file", output);
        Assert.Contains("[scene] Main Camera at (10.0, 1.0, 5.0)", output);
    }

    [Fact]
    public void ConfigSetsTheTrimmedRatioAndTheIterationCount() {
        // A tenth of the reading lies far off: trimming keeps it out
        List<Vector3> moved = Move(reference, new Vector3(0f, 6f, 3f), new Vector3(2f, 1f, -1f));
        // Every tenth point, 40 of the 400, is lifted 60 in y. Ratio 0.85 keeps the 340 closest
        // matches, and the gap is measured against the reading without the lifted points.
        List<Vector3> reading = moved.Select((p, i) => i % 10 == 0 ? p + new Vector3(0f, 60f, 0f) : p).ToList();
        string trimmed = "outlierFilters:\n  - TrimmedDistOutlierFilter:\n      ratio: 0.85\n";
        float[,] found = Logged(RunFirstCondition(reading, trimmed, "I"), "Transformation").Single();
        Assert.True(Gap(reference, moved.Select(p => Apply(found, p)).ToList()) < 0.05f);

        string once = "transformationCheckers:\n  - CounterTransformationChecker:\n      maxIterationCount: 1\n";
        // A single iteration from the identity must leave more than 0.5 of misfit, which shows
        // that maxIterationCount was read.
        found = Logged(RunFirstCondition(moved, once, "I"), "Transformation").Single();
        Assert.True(Gap(reference, moved.Select(p => Apply(found, p)).ToList()) > 0.5f);
    }
}
