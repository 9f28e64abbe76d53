/*
 * Writes a synthetic 512x424 depth frame as depth.pgm and checks what the K, O, U and V keys save
 * or show from it.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using Xunit;

public class KinectTests : SceneTest {

    // Two 15x15 patches 1 m away above the centre and a 10x10 patch 2 m away below it
    static void WriteFrame() {
        ushort[] depth = new ushort[512 * 424];
        foreach ((int u, int v, int size, ushort mm) in new[] { (150, 150, 15, (ushort)1000), (350, 150, 15, (ushort)1000), (250, 300, 10, (ushort)2000) }) {
            for (int i = 0; i < size * size; i++) {
                depth[(v + i / size) * 512 + u + i % size] = mm;
            }
        }
        // Plain PGM (P2) with a maximum of 65535, values in millimetres written row by row. Every
        // pixel outside the three patches is 0.
        File.WriteAllText("depth.pgm", "P2\n# test frame\n512 424\n65535\n" + string.Join(" ", depth));
    }

    [Fact]
    public void KSavesTheWholeFrameOrSaysThereIsNone() {
        Assert.Contains("No Kinect data.", Run("K"));
        WriteFrame();
        Run("K");
        var points = Points(PM.DataPoints.load("kinect_1.vtk"));
        // 225 + 225 + 100 non-zero pixels.
        Assert.Equal(550, points.Count);
        // Pixel (150, 150) at 1000 mm
        Assert.True(Vector3.Distance(new Vector3(-106f * 1000f / 365f, 62f * 1000f / 365f, -1000f), points[0]) < 0.01f);
    }

    [Fact]
    public void OSavesTheIppPointsInsideTheBox() {
        WriteFrame();
        Run("O");
        var points = Points(PM.DataPoints.load("ipp_400001.vtk"));
        // Only the two 1 m patches, 2 × 225 points, are expected inside the box, each placed at z
        // = -400.
        Assert.Equal(450, points.Count);
        Assert.All(points, p => Assert.Equal(-400f, p.z, 3));
    }

    [Fact]
    public void USavesOneFilePerObjectAndLogsTheCentres() {
        WriteFrame();
        string output = Run("U");
        Assert.Contains("Generated 2 IPP clusters.", output);
        Assert.Equal(225, Points(PM.DataPoints.load("ippcluster_000.vtk")).Count);
        Assert.Equal(225, Points(PM.DataPoints.load("ippcluster_001.vtk")).Count);
        Assert.False(File.Exists("ippcluster_002.vtk"));
        // Patch centres at pixels (157, 157) and (357, 157), 400 units away
        Assert.Contains("0: (-108.5, 60.3, -400.0)", output);
        Assert.Contains("1: (110.7, 60.3, -400.0)", output);
    }

    [Fact]
    public void VShowsTheFrameInTheSensorCloud() {
        WriteFrame();
        Assert.Contains("[scene] Sensor Cloud: 550 points", Run("V"));
    }
}
