using UnityEngine;

using System;
using System.Collections.Generic;

using PM;

// Conversions between the matcher's matrices and arrays, clusters and transforms. Where a sign for x and a
// scale are given, x is multiplied by the sign (the mirror between the matcher's right-handed frame and
// Unity's left-handed one) and x, y and z by the scale.
public static class RegConverter {

    public static SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t Array2dToMatrix(float[,] array, int rows, int cols) {
        SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t matrix = new SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t(rows, cols);
        for (int r = 0; r < rows; r++) {
            for (int c = 0; c < cols; c++) {
                matrix[r, c] = array[r, c];
            }
        }
        return matrix;
    }

    // The array runs column after column
    public static SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t ArrayToMatrix(float[] array, int rows, int cols) {
        SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t matrix = new SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t(rows, cols);
        for (int i = 0; i < array.Length; i++) {
            matrix[i % rows, i / rows] = array[i];
        }
        return matrix;
    }

    // Column after column, so a cloud gives four floats a point
    public static float[] MatrixToArray(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t matrix) {
        float[] array = new float[matrix.rows * matrix.cols];
        for (int i = 0; i < array.Length; i++) {
            array[i] = matrix[i % matrix.rows, i / matrix.rows];
        }
        return array;
    }

    public static float[,] MatrixToArray2d(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t matrix, int xSign, float scale) {
        float[,] array = new float[matrix.rows, matrix.cols];
        for (int r = 0; r < matrix.rows; r++) {
            float factor = (r == 0 ? xSign : 1) * (r < 3 ? scale : 1f);
            for (int c = 0; c < matrix.cols; c++) {
                array[r, c] = matrix[r, c] * factor;
            }
        }
        return array;
    }

    // A pure translation
    public static SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t PositionVectorToMatrix(Vector3 v) {
        return Array2dToMatrix(new float[4, 4] {
            { 1, 0, 0, v.x },
            { 0, 1, 0, v.y },
            { 0, 0, 1, v.z },
            { 0, 0, 0, 1 }
        }, 4, 4);
    }

    // The translation and the rotation (as a quaternion) of a 4x4 transformation, in the matcher's frame
    public static RegTransform MatrixToRegTransform(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t m) {
        RegTransform regTrans = new RegTransform();
        regTrans.position = new Vector3(m[0, 3], m[1, 3], m[2, 3]);
        float trace = m[0, 0] + m[1, 1] + m[2, 2];
        float s;
        if (trace > 0) {
            s = (float)Math.Sqrt(trace + 1f) * 2f;
            regTrans.rotation = new Quaternion((m[2, 1] - m[1, 2]) / s, (m[0, 2] - m[2, 0]) / s, (m[1, 0] - m[0, 1]) / s, s / 4f);
        } else if (m[0, 0] > m[1, 1] && m[0, 0] > m[2, 2]) {
            s = (float)Math.Sqrt(1f + m[0, 0] - m[1, 1] - m[2, 2]) * 2f;
            regTrans.rotation = new Quaternion(s / 4f, (m[0, 1] + m[1, 0]) / s, (m[0, 2] + m[2, 0]) / s, (m[2, 1] - m[1, 2]) / s);
        } else if (m[1, 1] > m[2, 2]) {
            s = (float)Math.Sqrt(1f + m[1, 1] - m[0, 0] - m[2, 2]) * 2f;
            regTrans.rotation = new Quaternion((m[0, 1] + m[1, 0]) / s, s / 4f, (m[1, 2] + m[2, 1]) / s, (m[0, 2] - m[2, 0]) / s);
        } else {
            s = (float)Math.Sqrt(1f + m[2, 2] - m[0, 0] - m[1, 1]) * 2f;
            regTrans.rotation = new Quaternion((m[0, 2] + m[2, 0]) / s, (m[1, 2] + m[2, 1]) / s, s / 4f, (m[1, 0] - m[0, 1]) / s);
        }
        return regTrans;
    }

    public static DataPoints ClusterToDataPoints(RegCluster cluster) {
        float[] array = new float[cluster.vertices.Count * 4];
        for (int i = 0; i < cluster.vertices.Count; i++) {
            array[i * 4] = cluster.vertices[i].x;
            array[i * 4 + 1] = cluster.vertices[i].y;
            array[i * 4 + 2] = cluster.vertices[i].z;
            array[i * 4 + 3] = 1f;
        }
        return new DataPoints(ArrayToMatrix(array, 4, cluster.vertices.Count));
    }

    // Fills RegClusterList.list. A cluster grows from its first point by joining points closer than maxGap to
    // one of its points, and no further than radius from that first point.
    public static void DataPointsToClusterList(DataPoints points, float radius, float maxGap, int xSign, float scale) {
        float[,] xyz = MatrixToArray2d(points.features, xSign, scale);
        Vector3[] v = new Vector3[xyz.GetLength(1)];
        // Points are binned in cubes of side maxGap, so a point's neighbours lie in the 27 cubes around it
        Dictionary<(int, int, int), List<int>> bins = new Dictionary<(int, int, int), List<int>>();
        Func<Vector3, (int, int, int)> bin = p => ((int)Math.Floor(p.x / maxGap), (int)Math.Floor(p.y / maxGap), (int)Math.Floor(p.z / maxGap));
        for (int i = 0; i < v.Length; i++) {
            v[i] = new Vector3(xyz[0, i], xyz[1, i], xyz[2, i]);
            List<int> members;
            if (!bins.TryGetValue(bin(v[i]), out members)) {
                bins[bin(v[i])] = members = new List<int>();
            }
            members.Add(i);
        }

        bool[] taken = new bool[v.Length];
        RegClusterList.list = new List<RegCluster>();
        for (int seed = 0; seed < v.Length; seed++) {
            if (taken[seed]) {
                continue;
            }
            RegCluster cluster = new RegCluster();
            Vector3 sum = Vector3.zero;
            Queue<int> queue = new Queue<int>();
            queue.Enqueue(seed);
            taken[seed] = true;
            while (queue.Count > 0) {
                int i = queue.Dequeue();
                cluster.vertices.Add(v[i]);
                sum += v[i];
                (int x, int y, int z) = bin(v[i]);
                for (int n = 0; n < 27; n++) {
                    List<int> near;
                    if (!bins.TryGetValue((x + n % 3 - 1, y + n / 3 % 3 - 1, z + n / 9 - 1), out near)) {
                        continue;
                    }
                    foreach (int j in near) {
                        if (!taken[j] && Vector3.Distance(v[i], v[j]) < maxGap && Vector3.Distance(v[seed], v[j]) <= radius) {
                            taken[j] = true;
                            queue.Enqueue(j);
                        }
                    }
                }
            }
            cluster.center_of_mass = sum * (1f / cluster.vertices.Count);
            RegClusterList.list.Add(cluster);
        }
    }
}
