using UnityEngine;

using System.Collections.Generic;

using PM;

// Points and clusters from the Kinect v2 depth frame
public static class RegKinect {

    // Depth camera: 512x424 pixels, focal length and centre in pixels
    const int width = 512;
    const float focal = 365f, centerX = 256f, centerY = 212f;

    private static DepthSourceManager depthManager;

    public static void Initialise(string objectName, bool verbose) {
        depthManager = GameObject.Find(objectName).GetComponent<DepthSourceManager>();
        if (verbose) {
            Debug.Log("Kinect depth source found on " + objectName + ".");
        }
    }

    // Every point of the frame in millimetres, or null without a frame
    public static DataPoints SensorToDataPoints() {
        Vector3 far = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        return Reproject(1f, far * -1, far);
    }

    public static DataPoints PartialSensorToDataPoints(Vector3 min, Vector3 max) {
        return Reproject(1f, min, max);
    }

    // In metres times factor
    public static DataPoints SensorToIpp(float factor, Vector3 min, Vector3 max) {
        return Reproject(factor / 1000f, min, max);
    }

    public static void BuildClusterList(float radius, float maxGap) {
        RegConverter.DataPointsToClusterList(SensorToDataPoints(), radius, maxGap, 1, 1f);
    }

    public static void BuildIppClusterList(float factor, Vector3 min, Vector3 max, float radius, float maxGap) {
        RegConverter.DataPointsToClusterList(SensorToIpp(factor, min, max), radius, maxGap, 1, 1f);
    }

    // Each pixel with a depth, from millimetres to units, kept inside [min, max]; the sensor looks along -z
    static DataPoints Reproject(float unitsPerMillimetre, Vector3 min, Vector3 max) {
        ushort[] depth = depthManager.GetData();
        if (depth == null) {
            return null;
        }
        List<float> values = new List<float>();
        for (int i = 0; i < depth.Length; i++) {
            float d = depth[i] * unitsPerMillimetre;
            Vector3 p = new Vector3((i % width - centerX) * d / focal, (centerY - i / width) * d / focal, -d);
            if (depth[i] > 0 && p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x <= max.x && p.y <= max.y && p.z <= max.z) {
                values.AddRange(new float[] { p.x, p.y, p.z, 1f });
            }
        }
        return new DataPoints(RegConverter.ArrayToMatrix(values.ToArray(), 4, values.Count / 4));
    }
}
