/*
 * Checks the Q key on preset 3H, which splits the reading into clusters and fits each reference
 * file to one of them. Also checks the helper that pairs clusters with references by least sum of
 * squared errors.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// Preset "3H": chinchilla.ply and flying.ply found in buddies1-both.vtk
public class RegistrarTests : SceneTest {

    const string folder = "experiment_03-buddies_close/";
    static readonly string[] keys = { "experiment=3H", "X", "Alpha0", "Q" };

    // A flat slab and a bar
    static readonly List<Vector3> slab = Shape(300, new Vector3(15f, 15f, 3f)), bar = Shape(320, new Vector3(20f, 4f, 4f));
    static readonly Vector3 slabAt = new Vector3(100f, 0f, -20f), barAt = new Vector3(-60f, 40f, 10f);

    static void WriteReferences() {
        Save(folder + "chinchilla.ply", slab);
        Save(folder + "flying.ply", bar);
        // Trimmed ratio 0.95 and up to 100 iterations for each registration.
        File.WriteAllText(folder + "voxel2.yaml", "outlierFilters:\n  - TrimmedDistOutlierFilter:\n      ratio: 0.95\ntransformationCheckers:\n  - CounterTransformationChecker:\n      maxIterationCount: 100\n");
    }

    [Fact]
    public void QFindsEachReferenceOnItsShape() {
        // The bar, turned 20° about y and placed at barAt, comes before the slab, turned 15° about
        // z and placed at slabAt. The assertions expect the bar as cluster 0 and the slab as
        // cluster 1.
        Save(folder + "buddies1-both.vtk", Move(bar, new Vector3(0f, 20f, 0f), barAt).Concat(Move(slab, new Vector3(0f, 0f, 15f), slabAt)).ToList());
        WriteReferences();
        string output = Run(keys);

        float[,] chinchilla = Logged(output, "Found chinchilla.ply in cluster 1 at:").Single();
        Assert.True(Gap(Move(slab, new Vector3(0f, 0f, 15f), slabAt), slab.Select(p => Apply(chinchilla, p)).ToList()) < 0.1f);
        float[,] flying = Logged(output, "Found flying.ply in cluster 0 at:").Single();
        Assert.True(Gap(Move(bar, new Vector3(0f, 20f, 0f), barAt), bar.Select(p => Apply(flying, p)).ToList()) < 0.1f);
        Assert.Contains("[scene] chinchilla.ply: 300 points", output);
        Assert.Contains("[scene] flying.ply: 320 points", output);
    }

    [Fact]
    public void QSaysSoWhenClustersAndReferencesDiffer() {
        // Only the slab is present, so one cluster faces two references.
        Save(folder + "buddies1-both.vtk", Move(slab, Vector3.zero, slabAt));
        WriteReferences();
        Assert.Contains("Cannot register: 1 clusters for 2 references.", Run(keys));
    }

    [Fact]
    public void PermutationByMSEMinimisesTheSumOfSquares() {
        // The smallest plain sum, and the closest first pair, would both keep 0-0
        Assert.Equal(new Dictionary<int, int> { { 0, 1 }, { 1, 0 } }, RegHelper.GetMinPermutationByMSE(2, new float[,] { { 0, 3 }, { 3, 5 } }));
        // Here 0-0, 1-2 and 2-1 pick the three 1s, for a cost of 3.
        Assert.Equal(new Dictionary<int, int> { { 0, 0 }, { 1, 2 }, { 2, 1 } },
            RegHelper.GetMinPermutationByMSE(3, new float[,] { { 1, 9, 9 }, { 9, 9, 1 }, { 9, 1, 9 } }));
    }
}
