/*
 * Drives the example through scripted input lines and checks the experiment presets from its
 * printed text and scene state. An experiment= line followed by X loads or clears a preset, Alpha9
 * and Alpha0 step through its conditions, and C cycles the camera.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class ExperimentTests : SceneTest {

    [Fact]
    public void XLoadsThePresetAndClearsForUnknownOrNone() {
        // The lower-case name is expected to load as 3A, so preset names must match without regard
        // to case.
        string output = Run("experiment=3a", "X");
        Assert.Contains("Experiment 3A loaded.", output);
        Assert.Contains("Readings:\n00: buddies1-chinchilla.vtk\n\nReferences:\n00: chinchilla.ply\n\nConfigurations:\n00: none.yaml\n01: normal.yaml", output);

        output = Run("experiment=3A", "X", "experiment=2Z", "X");
        Assert.Contains("Experiment 2Z not recognised. Experimental conditions cleared.", output);
        // 3A is loaded first, so an empty list proves that the unknown name cleared it.
        Assert.Empty(GameObject.Find("Experiment").GetComponent<ExampleClouds>().readingList);

        output = Run("experiment=3A", "X", "experiment=none", "X");
        Assert.Contains("Experimental conditions cleared.", output);
        Assert.Empty(GameObject.Find("Experiment").GetComponent<ExampleClouds>().configList);
    }

    [Fact]
    public void NineStepsThroughEveryConditionThenCompletes() {
        // Indexes top out at 1-3-3, giving 2 × 4 × 4 = 32 conditions. The two extra presses leave
        // room for the completion line and a restart at 0-0-0.
        string output = Run(new[] { "experiment=1", "X" }.Concat(Enumerable.Repeat("Alpha9", 34)).ToArray());
        Assert.Contains("Experimental condition 0-0-0 / 1-3-3\nclean.vtk - full_big.ply - none.yaml", output);
        Assert.Contains("Experimental condition 0-1-0 / 1-3-3\nclean.vtk - full_same.ply - none.yaml", output);
        int last = output.IndexOf("Experimental condition 1-3-3 / 1-3-3\ndirty.vtk - half_same.ply - normal_voxel.yaml");
        int complete = output.IndexOf("Experiment complete. (Hit '9' to start again at first condition.)");
        Assert.True(last > 0 && complete > last);
        Assert.Contains("Experimental condition 0-0-0", output.Substring(complete));
    }

    [Fact]
    public void ZeroStepsThroughReadingsAndConfigsWithTheFirstReference() {
        // With the reference held at 0 there are 2 × 4 = 8 conditions, ending at 1-0-3, and the
        // ninth press leaves room for the completion line.
        string output = Run(new[] { "experiment=1", "X" }.Concat(Enumerable.Repeat("Alpha0", 9)).ToArray());
        int last = output.IndexOf("Experimental condition 1-0-3 / 1-3-3\ndirty.vtk - full_big.ply - normal_voxel.yaml");
        int complete = output.IndexOf("Experiment complete. (Hit '0' to start again at first condition.)");
        Assert.True(last > 0 && complete > last);
        Assert.DoesNotContain("Experimental condition 0-1-", output);
    }

    [Fact]
    public void CCyclesTheCamera() {
        string output = Run("C", "C", "C", "C");
        // Three camera positions in turn, with the fourth press returning to the first.
        Assert.Equal(new[] {
            "[scene] Main Camera at (10.0, 1.0, 5.0) turned (0.0, 270.0, 0.0)",
            "[scene] Main Camera at (18.3, 31.3, 44.2) turned (9.0, 180.0, 0.0)",
            "[scene] Main Camera at (6.0, 3.0, 20.0) turned (0.0, 180.0, 0.0)",
            "[scene] Main Camera at (10.0, 1.0, 5.0) turned (0.0, 270.0, 0.0)" },
            output.Split('\n').Where(line => line.StartsWith("[scene] Main Camera")));
    }
}
