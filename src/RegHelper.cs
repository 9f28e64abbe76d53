using UnityEngine;

using System.Collections.Generic;
using System.Globalization;

using PM;

// Registration helpers
public static class RegHelper {

    // The caption, then one line a row
    public static void DebugLogMatrix(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t matrix, string caption) {
        string text = caption;
        for (int r = 0; r < matrix.rows; r++) {
            text += "\n";
            for (int c = 0; c < matrix.cols; c++) {
                text += matrix[r, c].ToString("0.000", CultureInfo.InvariantCulture) + (c < matrix.cols - 1 ? " " : string.Empty);
            }
        }
        Debug.Log(text);
    }

    // Registers the reading onto the reference with the default ICP
    public static SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t GetIcpTransformation(DataPoints reference, DataPoints reading) {
        ICP icp = new ICP();
        icp.setDefault();
        return icp.process(reading, reference);
    }

    // Row index to column index, one to one, with the least sum of squared entries over all permutations
    public static Dictionary<int, int> GetMinPermutationByMSE(int n, float[,] dMap) {
        int[] permutation = new int[n];
        for (int i = 0; i < n; i++) {
            permutation[i] = i;
        }
        int[] best = (int[])permutation.Clone();
        float bestError = float.MaxValue;
        Permute(permutation, 0, dMap, ref best, ref bestError);

        Dictionary<int, int> map = new Dictionary<int, int>();
        for (int i = 0; i < n; i++) {
            map.Add(i, best[i]);
        }
        return map;
    }

    static void Permute(int[] permutation, int k, float[,] dMap, ref int[] best, ref float bestError) {
        if (k == permutation.Length) {
            float error = 0f;
            for (int i = 0; i < permutation.Length; i++) {
                error += dMap[i, permutation[i]] * dMap[i, permutation[i]];
            }
            if (error < bestError) {
                bestError = error;
                best = (int[])permutation.Clone();
            }
            return;
        }
        for (int i = k; i < permutation.Length; i++) {
            (permutation[k], permutation[i]) = (permutation[i], permutation[k]);
            Permute(permutation, k + 1, dMap, ref best, ref bestError);
            (permutation[k], permutation[i]) = (permutation[i], permutation[k]);
        }
    }

    // Entries are (distance, reference, cluster), closest first: each reference takes the first cluster that
    // no other reference has taken
    public static Dictionary<int, int> DictFromList(List<Vector3> list) {
        Dictionary<int, int> map = new Dictionary<int, int>();
        foreach (Vector3 entry in list) {
            if (!map.ContainsKey((int)entry.y) && !map.ContainsValue((int)entry.z)) {
                map.Add((int)entry.y, (int)entry.z);
            }
        }
        return map;
    }
}
