// Does Unity's part for ExampleClouds and no more: builds the scene, sets Inspector values, presses the keys
// read from standard input one frame each, and shows the scene after each key.
using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

public static class Host {

    static void Main(string[] args) {
        Run(args, Console.In);
    }

    // Each line is field=value (a Vector3 as x,y,z), set as the Inspector would, or a KeyCode name, pressed for one Update()
    public static ExampleClouds Run(string[] settings, TextReader input) {
        ExampleClouds clouds = Build(settings);
        string line;
        while ((line = input.ReadLine()) != null) {
            line = line.Trim();
            if (line.Contains('=')) {
                Set(clouds, line);
            } else if (line != string.Empty) {
                Input.pressed = Enum.TryParse(line, out KeyCode key) ? key : KeyCode.None;
                if (Input.pressed == KeyCode.None) {
                    Console.WriteLine("Unknown key " + line);
                    continue;
                }
                Call(clouds, "Update");
                Input.pressed = KeyCode.None;
                ShowScene();
            }
        }
        return clouds;
    }

    // A new scene: the camera, the four clouds, the cloud prefab and the object that runs the experiment
    static ExampleClouds Build(string[] settings) {
        foreach (Transform old in UnityEngine.Object.FindObjectsOfType<Transform>(true)) {
            UnityEngine.Object.Destroy(old.gameObject);
        }
        new GameObject("Main Camera").transform.position = new Vector3(0f, 1f, -10f);
        foreach (string name in new[] { "Reference Cloud", "Reading In Cloud", "Reading Out Cloud", "Sensor Cloud", "Reg Cloud" }) {
            GameObject cloud = new GameObject(name);
            cloud.AddComponent<MeshFilter>();
            cloud.AddComponent<RegCloud>();
        }
        GameObject prefab = GameObject.Find("Reg Cloud");
        prefab.SetActive(false);

        GameObject main = new GameObject("Experiment");
        main.AddComponent<DepthSourceManager>();
        main.AddComponent<RegRegistrar>();
        ExampleClouds clouds = main.AddComponent<ExampleClouds>();
        // Unity's serialiser gives strings as empty, not null
        foreach (FieldInfo field in typeof(ExampleClouds).GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(clouds) == null)) {
            field.SetValue(clouds, string.Empty);
        }
        clouds.regCloudPrefab = prefab;
        foreach (string setting in settings) {
            Set(clouds, setting);
        }
        Call(clouds, "Start");
        return clouds;
    }

    static void Set(ExampleClouds clouds, string setting) {
        string[] pair = setting.Split('=', 2);
        FieldInfo field = typeof(ExampleClouds).GetField(pair[0].Trim());
        if (field == null) {
            Console.WriteLine("Unknown field " + pair[0]);
            return;
        }
        if (field.FieldType == typeof(Vector3)) {
            // x,y,z
            float[] xyz = pair[1].Trim(' ', '(', ')').Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            field.SetValue(clouds, new Vector3(xyz[0], xyz[1], xyz[2]));
        } else {
            field.SetValue(clouds, Convert.ChangeType(pair[1].Trim(), field.FieldType, CultureInfo.InvariantCulture));
        }
    }

    // As Unity's console: an exception is printed and the frames go on
    static void Call(ExampleClouds clouds, string method) {
        try {
            typeof(ExampleClouds).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(clouds, BindingFlags.DoNotWrapExceptions, null, null, null);
        } catch (Exception e) {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
        }
    }

    static void ShowScene() {
        Transform camera = GameObject.Find("Main Camera").transform;
        Console.WriteLine("[scene] Main Camera at " + camera.position + " turned " + camera.eulerAngles);
        foreach (RegCloud cloud in UnityEngine.Object.FindObjectsOfType<RegCloud>()) {
            Mesh mesh = cloud.GetComponent<MeshFilter>().mesh ?? new Mesh();
            Vector3 center = mesh.vertices.Aggregate(Vector3.zero, (sum, v) => sum + v) * (1f / Math.Max(1, mesh.vertices.Length));
            Console.WriteLine("[scene] " + cloud.name + ": " + mesh.vertices.Length + " points around " + center);
        }
    }
}
