using UnityEngine;

using PM;

// A point cloud in the scene: holds the matcher's points and draws them into its mesh
public class RegCloud : MonoBehaviour {

    // The prefab that clouds made at run time are cloned from
    public static GameObject prefab;

    public DataPoints points;

    // The most points drawn, file units to scene units, and the colour they are drawn in
    public int density = 1000;
    public float scale = 0.1f;
    public Color color = Color.white;

    public void Load(string path, int density, float scale) {
        this.density = density;
        this.scale = scale;
        points = DataPoints.load(path);
        Refresh();
    }

    public void Load(DataPoints data) {
        points = data;
        ActivateAndRefresh();
    }

    public void Load(RegCluster cluster) {
        Load(RegConverter.ClusterToDataPoints(cluster));
    }

    // Forget the points and draw at most count of the next ones
    public void Reset(int count) {
        density = count;
        points = null;
        Refresh();
    }

    public void ActivateAndRefresh() {
        gameObject.SetActive(true);
        Refresh();
    }

    public void Show(bool visible) {
        gameObject.SetActive(visible);
    }

    // A clone of the prefab under the named parent, drawn in that colour
    public static RegCloud Instantiate(string name, string parentName, Color color) {
        GameObject clone = Instantiate(prefab);
        clone.name = name;
        clone.transform.parent = GameObject.Find(parentName).transform;
        clone.SetActive(true);
        RegCloud cloud = clone.GetComponent<RegCloud>();
        cloud.color = color;
        return cloud;
    }

    // Draw every step-th point, mirrored into Unity's left-handed frame and scaled
    void Refresh() {
        Mesh mesh = new Mesh();
        if (points != null) {
            float[,] xyz = RegConverter.MatrixToArray2d(points.features, -1, scale);
            int count = xyz.GetLength(1);
            int step = (count - 1) / density + 1;
            mesh.vertices = new Vector3[(count + step - 1) / step];
            mesh.colors = new Color[mesh.vertices.Length];
            for (int i = 0; i < mesh.vertices.Length; i++) {
                mesh.vertices[i] = new Vector3(xyz[0, i * step], xyz[1, i * step], xyz[2, i * step]);
                mesh.colors[i] = color;
            }
        }
        GetComponent<MeshFilter>().mesh = mesh;
    }
}
