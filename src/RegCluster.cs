using UnityEngine;

using System.Collections.Generic;

// Points that lie together, and their mean
public class RegCluster {
    public List<Vector3> vertices = new List<Vector3>();
    public Vector3 center_of_mass;
}
