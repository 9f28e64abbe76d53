// Replacement for libpointmatcher's C# binding (PM), which no registry serves: point-to-point ICP with
// nearest neighbours from a k-d tree, a trimmed outlier filter, the best rigid motion by SVD (MathNet.Numerics),
// and the counter and differential stop rules read from libpointmatcher's YAML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MathNet.Numerics.LinearAlgebra;

namespace PM {

    public class ICP {
        public Transformations transformations = new Transformations();

        private int maxIterationCount;
        private float minDiffRotErr, minDiffTransErr, ratio;

        public ICP() {
            setDefault();
        }

        public void setDefault() {
            // Only these four numbers are set in this stub, whereas libpointmatcher's setDefault
            // also installs its default chain of data-point filters, matcher, outlier filter,
            // error minimizer and transformation checkers.
            maxIterationCount = 40;
            minDiffRotErr = 0.001f;
            minDiffTransErr = 0.01f;
            ratio = 0.85f;
        }

        // Keys the file lacks keep their default; without a TrimmedDistOutlierFilter every match is kept
        public void loadFromYaml(string path) {
            string[] lines = File.ReadAllLines(path);
            // Every module and parameter other than the four keys below is ignored here, so
            // filter, matcher and error-minimizer sections have no effect; libpointmatcher builds
            // its whole processing chain from the YAML.
            setDefault();
            ratio = 1f;
            string module = string.Empty;
            foreach (string line in lines) {
                string[] pair = line.Split('#')[0].Trim().TrimStart('-').Split(':');
                if (pair.Length != 2) {
                    continue;
                }
                string key = pair[0].Trim(), value = pair[1].Trim().Trim('"', '\'');
                if (value == string.Empty) {
                    module = key;
                } else if (key == "maxIterationCount") {
                    maxIterationCount = int.Parse(value);
                } else if (key == "minDiffRotErr") {
                    minDiffRotErr = float.Parse(value, CultureInfo.InvariantCulture);
                } else if (key == "minDiffTransErr") {
                    minDiffTransErr = float.Parse(value, CultureInfo.InvariantCulture);
                } else if (key == "ratio" && module == "TrimmedDistOutlierFilter") {
                    ratio = float.Parse(value, CultureInfo.InvariantCulture);
                }
            }
        }

        public SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t process(DataPoints reading, DataPoints reference) {
            return compute(reading, reference, null);
        }

        public SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t process(DataPoints reading, DataPoints reference, SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t initial) {
            return compute(reading, reference, initial);
        }

        // The 4x4 transformation that moves the reading onto the reference, refined from initial (or identity)
        public SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t compute(DataPoints reading, DataPoints reference, SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t initial) {
            // Matching here is always point-to-point on the first three feature rows with no
            // data-point filtering, while libpointmatcher uses whatever filters and error
            // minimizer its configuration names.
            float[,] read = reading.features.values;
            float[,] refs = reference.features.values;
            KdTree tree = new KdTree(refs);
            int n = read.GetLength(1);
            Matrix<double> t = Matrix<double>.Build.DenseIdentity(4);
            if (initial != null) {
                t = Matrix<double>.Build.Dense(4, 4, (r, c) => initial[r, c]);
            }
            double[][] moved = new double[n][];
            for (int i = 0; i < n; i++) {
                moved[i] = new double[3];
            }
            int[] match = new int[n];
            double[] distance = new double[n];
            int[] order = new int[n];
            for (int iteration = 0; iteration < maxIterationCount; iteration++) {
                for (int i = 0; i < n; i++) {
                    for (int r = 0; r < 3; r++) {
                        moved[i][r] = t[r, 0] * read[0, i] + t[r, 1] * read[1, i] + t[r, 2] * read[2, i] + t[r, 3];
                    }
                    match[i] = tree.Nearest(moved[i], out distance[i]);
                    order[i] = i;
                }
                // Trimmed outliers: keep the closest matches
                Array.Sort((double[])distance.Clone(), order);
                int kept = Math.Max(1, (int)(ratio * n));

                double[] from = new double[3], to = new double[3];
                for (int k = 0; k < kept; k++) {
                    for (int r = 0; r < 3; r++) {
                        from[r] += moved[order[k]][r] / kept;
                        to[r] += refs[r, match[order[k]]] / kept;
                    }
                }
                Matrix<double> h = Matrix<double>.Build.Dense(3, 3);
                for (int k = 0; k < kept; k++) {
                    for (int a = 0; a < 3; a++) {
                        for (int b = 0; b < 3; b++) {
                            h[a, b] += (moved[order[k]][a] - from[a]) * (refs[b, match[order[k]]] - to[b]);
                        }
                    }
                }
                var svd = h.Svd();
                Matrix<double> v = svd.VT.Transpose();
                Matrix<double> rotation = v * svd.U.Transpose();
                // A reflection is no rotation: flip the least axis
                if (rotation.Determinant() < 0) {
                    v.SetColumn(2, -v.Column(2));
                    rotation = v * svd.U.Transpose();
                }
                Vector<double> translation = Vector<double>.Build.DenseOfArray(to) - rotation * Vector<double>.Build.DenseOfArray(from);

                Matrix<double> step = Matrix<double>.Build.DenseIdentity(4);
                step.SetSubMatrix(0, 0, rotation);
                step.SetSubMatrix(0, 3, translation.ToColumnMatrix());
                t = step * t;

                double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (rotation.Trace() - 1.0) / 2.0)));
                // This stop test looks only at the latest step, while libpointmatcher's
                // differential checker compares averages over several recent iterations (its
                // smoothLength).
                if (angle < minDiffRotErr && translation.L2Norm() < minDiffTransErr) {
                    break;
                }
            }
            var result = new SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t(4, 4);
            for (int r = 0; r < 4; r++) {
                for (int c = 0; c < 4; c++) {
                    result[r, c] = (float)t[r, c];
                }
            }
            return result;
        }
    }

    public class Transformations {
        // Moves the cloud in place
        public void apply(DataPoints cloud, SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t t) {
            float[,] p = cloud.features.values;
            for (int i = 0; i < p.GetLength(1); i++) {
                float x = p[0, i], y = p[1, i], z = p[2, i];
                for (int r = 0; r < 3; r++) {
                    p[r, i] = t[r, 0] * x + t[r, 1] * y + t[r, 2] * z + t[r, 3];
                }
            }
        }
    }

    // Nearest neighbours among the columns of a 4 x N cloud
    class KdTree {
        private readonly float[,] points;
        private readonly int[] index;

        public KdTree(float[,] points) {
            this.points = points;
            index = new int[points.GetLength(1)];
            for (int i = 0; i < index.Length; i++) {
                index[i] = i;
            }
            Build(0, index.Length, 0);
        }

        // Each range is split at its median on x, y or z in turn
        void Build(int low, int high, int axis) {
            if (high - low < 2) {
                return;
            }
            Array.Sort(index, low, high - low, Comparer<int>.Create((a, b) => points[axis, a].CompareTo(points[axis, b])));
            int middle = (low + high) / 2;
            Build(low, middle, (axis + 1) % 3);
            Build(middle + 1, high, (axis + 1) % 3);
        }

        public int Nearest(double[] q, out double squared) {
            int best = -1;
            squared = double.MaxValue;
            Search(q, 0, index.Length, 0, ref best, ref squared);
            return best;
        }

        void Search(double[] q, int low, int high, int axis, ref int best, ref double squared) {
            if (low >= high) {
                return;
            }
            int middle = (low + high) / 2, i = index[middle];
            double dx = q[0] - points[0, i], dy = q[1] - points[1, i], dz = q[2] - points[2, i];
            double d = dx * dx + dy * dy + dz * dz;
            if (d < squared) {
                squared = d;
                best = i;
            }
            double side = q[axis] - points[axis, i];
            int next = (axis + 1) % 3;
            if (side < 0) {
                Search(q, low, middle, next, ref best, ref squared);
                if (side * side < squared) {
                    Search(q, middle + 1, high, next, ref best, ref squared);
                }
            } else {
                Search(q, middle + 1, high, next, ref best, ref squared);
                if (side * side < squared) {
                    Search(q, low, middle, next, ref best, ref squared);
                }
            }
        }
    }
}
