// Replacement for libpointmatcher's C# binding (PM), which no registry serves: a float matrix and a point
// cloud read from ASCII .vtk or .ply and saved as ASCII .vtk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PM {

    // A dense float matrix
    public class SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t {
        internal readonly float[,] values;

        public SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t(int rows, int cols) {
            values = new float[rows, cols];
        }

        public int rows { get { return values.GetLength(0); } }
        public int cols { get { return values.GetLength(1); } }

        public float this[int row, int col] {
            get { return values[row, col]; }
            set { values[row, col] = value; }
        }
    }

    public class DataPoints {
        // 4 x N: x, y, z and 1 in each column
        public SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t features;

        public DataPoints(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t features) {
            this.features = features;
        }

        public static DataPoints load(string path) {
            // Any path not ending in .ply is parsed as legacy VTK in this stub, whereas
            // libpointmatcher's loader picks csv, vtk, ply or pcd by the extension and throws on
            // an unknown one; this stub keeps only x, y and z and reads no descriptors.
            List<float[]> points = path.EndsWith(".ply", StringComparison.OrdinalIgnoreCase) ? ReadPly(path) : ReadVtk(path);
            var features = new SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t(4, points.Count);
            for (int i = 0; i < points.Count; i++) {
                for (int r = 0; r < 3; r++) {
                    features[r, i] = points[i][r];
                }
                features[3, i] = 1f;
            }
            return new DataPoints(features);
        }

        // Legacy VTK: the numbers after "POINTS n type"
        static List<float[]> ReadVtk(string path) {
            string[] words = File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int at = Array.IndexOf(words, "POINTS");
            List<float[]> points = new List<float[]>();
            for (int i = 0; i < int.Parse(words[at + 1]); i++) {
                int k = at + 3 + 3 * i;
                points.Add(new[] { Number(words[k]), Number(words[k + 1]), Number(words[k + 2]) });
            }
            return points;
        }

        // ASCII PLY: the x, y and z properties of the vertex element; other elements and properties are skipped
        static List<float[]> ReadPly(string path) {
            string[] lines = File.ReadAllLines(path);
            List<string> properties = new List<string>();
            int skipped = 0, count = -1, line = 0;
            bool inVertex = false;
            for (; lines[line].Trim() != "end_header"; line++) {
                string[] w = lines[line].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length > 2 && w[0] == "element") {
                    inVertex = w[1] == "vertex";
                    if (inVertex) {
                        count = int.Parse(w[2]);
                    } else if (count < 0) {
                        skipped += int.Parse(w[2]);
                    }
                } else if (w.Length > 2 && w[0] == "property" && inVertex) {
                    properties.Add(w[w.Length - 1]);
                }
            }
            List<float[]> points = new List<float[]>();
            for (int i = 0; i < count; i++) {
                string[] w = lines[line + 1 + skipped + i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                points.Add(new[] { Number(w[properties.IndexOf("x")]), Number(w[properties.IndexOf("y")]), Number(w[properties.IndexOf("z")]) });
            }
            return points;
        }

        static float Number(string word) {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes ASCII VTK with positions only, whatever the extension, whereas libpointmatcher's
        /// save picks the format by the extension and also writes descriptors.
        /// </summary>
        public void save(string path) {
            int n = features.cols;
            StringBuilder text = new StringBuilder("# vtk DataFile Version 3.0\npoints\nASCII\nDATASET POLYDATA\nPOINTS " + n + " float\n");
            for (int i = 0; i < n; i++) {
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", features[0, i], features[1, i], features[2, i]));
            }
            text.AppendLine("VERTICES " + n + " " + 2 * n);
            for (int i = 0; i < n; i++) {
                text.AppendLine("1 " + i);
            }
            File.WriteAllText(path, text.ToString());
        }
    }
}
