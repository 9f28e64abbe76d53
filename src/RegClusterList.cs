using UnityEngine;

using System.Collections.Generic;

// The clusters of the last clustering
public static class RegClusterList {

    public static List<RegCluster> list = new List<RegCluster>();

    // Drop the clusters with fewer than minCount points
    public static void Trim(int minCount) {
        list.RemoveAll(cluster => cluster.vertices.Count < minCount);
    }

    // The mean of the clusters' centres
    public static Vector3 GetCenter() {
        Vector3 sum = Vector3.zero;
        foreach (RegCluster cluster in list) {
            sum += cluster.center_of_mass;
        }
        return sum * (1f / list.Count);
    }

    // Position index to cluster index, one to one, with the least squared distance between each position and
    // its cluster's centre
    public static Dictionary<int, int> MatchClosestByError(List<Vector3> positions) {
        float[,] dMap = new float[positions.Count, list.Count];
        for (int i = 0; i < positions.Count; i++) {
            for (int j = 0; j < list.Count; j++) {
                dMap[i, j] = Vector3.Distance(positions[i], list[j].center_of_mass);
            }
        }
        return RegHelper.GetMinPermutationByMSE(positions.Count, dMap);
    }
}
