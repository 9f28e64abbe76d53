using UnityEngine;

using System.Collections.Generic;

using PM;

// Finds each reference in a reading: clusters the reading, pairs references with clusters by coarse ICP,
// refines each pair by fine ICP and shows each reference where it was found
public class RegRegistrar : MonoBehaviour {

    public string coarseYaml = string.Empty;
    public string fineYaml = string.Empty;

    [Header("Clusterings")]
    public float clusterRadius = 25f;
    public float clusterMaxGap = 5f;
    public int clusterMinCount = 200;

    private List<string> names = new List<string>();
    private List<DataPoints> references = new List<DataPoints>();
    private List<RegCloud> shown = new List<RegCloud>();

    // Forget the references and remove what the last run showed
    public void Clear() {
        names.Clear();
        references.Clear();
        foreach (RegCloud cloud in shown) {
            Destroy(cloud.gameObject);
        }
        shown.Clear();
    }

    // No clusters from an earlier run
    public void Setup() {
        RegClusterList.list = new List<RegCluster>();
    }

    // Loads the reference and moves it to its starting pose (rotation in degrees)
    public void AddReference(string name, string path, Vector3 position, Vector3 rotation) {
        DataPoints points = DataPoints.load(path);
        float[,] xyz = RegConverter.MatrixToArray2d(points.features, 1, 1f);
        Quaternion turn = Quaternion.Euler(rotation);
        for (int i = 0; i < xyz.GetLength(1); i++) {
            Vector3 p = turn * new Vector3(xyz[0, i], xyz[1, i], xyz[2, i]) + position;
            xyz[0, i] = p.x;
            xyz[1, i] = p.y;
            xyz[2, i] = p.z;
        }
        points.features = RegConverter.Array2dToMatrix(xyz, 4, xyz.GetLength(1));
        names.Add(name);
        references.Add(points);
    }

    public void NuRegister(string readingPath) {
        RegConverter.DataPointsToClusterList(DataPoints.load(readingPath), clusterRadius, clusterMaxGap, 1, 1f);
        RegClusterList.Trim(clusterMinCount);
        int count = references.Count;
        if (RegClusterList.list.Count != count) {
            Debug.Log("Cannot register: " + RegClusterList.list.Count + " clusters for " + count + " references.");
            return;
        }

        // Rows are references and columns are clusters. Each trial starts on the cluster's centre, and the
        // pairs are chosen by how far the moved reference lies from the cluster's points.
        ICP coarse = new ICP();
        coarse.loadFromYaml(coarseYaml);
        List<DataPoints> clusters = new List<DataPoints>();
        foreach (RegCluster cluster in RegClusterList.list) {
            clusters.Add(RegConverter.ClusterToDataPoints(cluster));
        }
        var guesses = new SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t[count, count];
        float[,] errors = new float[count, count];
        for (int i = 0; i < count; ++i) {
            for (int j = 0; j < count; ++j) {
                guesses[i, j] = coarse.process(references[i], clusters[j], RegConverter.PositionVectorToMatrix(RegClusterList.list[j].center_of_mass));
                errors[i, j] = MeanDistance(coarse, references[i], guesses[i, j], RegClusterList.list[j]);
            }
        }
        Dictionary<int, int> map = RegHelper.GetMinPermutationByMSE(count, errors);

        ICP fine = new ICP();
        fine.loadFromYaml(fineYaml);
        Color[] colors = { Color.blue, Color.white, Color.black, Color.red };
        for (int i = 0; i < count; ++i) {
            int j = map[i];
            SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t found = fine.process(references[i], clusters[j], guesses[i, j]);
            RegHelper.DebugLogMatrix(found, "Found " + names[i] + " in cluster " + j + " at:");

            fine.transformations.apply(references[i], found);
            RegCloud cloud = RegCloud.Instantiate(names[i], "Main Camera", colors[i % colors.Length]);
            cloud.Load(references[i]);
            shown.Add(cloud);
        }
    }

    // Mean distance from each point of the moved reference to the nearest point of the cluster
    float MeanDistance(ICP icp, DataPoints reference, SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t move, RegCluster cluster) {
        DataPoints moved = new DataPoints(RegConverter.ArrayToMatrix(RegConverter.MatrixToArray(reference.features), 4, reference.features.cols));
        icp.transformations.apply(moved, move);
        float[,] xyz = RegConverter.MatrixToArray2d(moved.features, 1, 1f);
        float sum = 0f;
        for (int i = 0; i < xyz.GetLength(1); i++) {
            Vector3 p = new Vector3(xyz[0, i], xyz[1, i], xyz[2, i]);
            float nearest = float.MaxValue;
            foreach (Vector3 v in cluster.vertices) {
                nearest = System.Math.Min(nearest, Vector3.Distance(p, v));
            }
            sum += nearest;
        }
        return sum / xyz.GetLength(1);
    }
}
