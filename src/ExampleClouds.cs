/*
 * Drives point-cloud registration experiments from the keyboard inside a Unity scene. A preset
 * (key X) fills the reading, reference and configuration file lists. Keys 9 and 0 step an index
 * triple through those lists and copy the chosen names into reading, reference and config, which
 * later actions join with folder to build load paths. Registration keys run ICP on the scene's
 * reading and reference clouds and keep the result in currentMatrix, which can be reused as the
 * next starting guess. Other keys save Kinect frames or clusters as .vtk files numbered by a
 * shared keystroke counter, or cycle the camera.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;
using System;

using PM;

/// <summary>
/// Start binds four clouds by name. Update handles at most one key per frame, the first match of
/// its else-if chain, and dispatches to the methods below, which share the condition, counter and
/// matrix fields.
/// </summary>
public class ExampleClouds : MonoBehaviour {
    
    // Experimental conditions
    public string experiment;
    
    /// <summary>
    /// File names of the current condition, copied from the three lists by SetCondition. Empty
    /// means none is chosen, and ResetCondition empties them again. An empty config makes the
    /// visualised ICP use its default chain instead of a YAML file.
    /// </summary>
    public string reading = string.Empty;
    public string reference = string.Empty;
    public string config = string.Empty;
    
    /// <summary>
    /// hint is converted into the starting matrix when H is pressed, and each preset overwrites it.
    /// </summary>
    [Header("Test positions")]
    public Vector3 hint = Vector3.zero;
    
    /// <summary>
    /// Every loaded file (clouds, YAML, references) is found at folder + "/" + name, but Kinect
    /// captures are saved under their bare names.
    /// </summary>
    [Header("Addresses")]
    public string folder = ".";

    /// <summary>
    /// Candidate files for the stepped conditions. LoadExperimentPreset clears and refills all
    /// three, and the increment methods walk them as nested counters with configList innermost.
    /// </summary>
    public List<string> readingList = new List<string>();
    public List<string> referenceList = new List<string>();
    public List<string> configList = new List<string>();

    
    // The prefab that will generate all point clouds
    public GameObject regCloudPrefab;
    
    // Source Manager for Kinect depth (data stream)
    private DepthSourceManager depthManager;

    // Bookkeeping
    private int keyCount;
    /// <summary>
    /// keyCount, just above, numbers every capture and caption and is shared by all capture keys.
    /// timeCount holds the whole second at which the timer was last reset.
    /// </summary>
    private int timeCount;
    /// <summary>
    /// -1 in all three indices means no condition has been chosen yet. The increment methods test
    /// configIndex for it, and SetCondition must not run while it holds.
    /// </summary>
    private int readingIndex = -1;
    private int referenceIndex = -1;
    private int configIndex = -1;

    // Clouds
    private RegCloud referenceCloud;
    /// <summary>
    /// readingInCloud is the moving input to ICP. readingOutCloud is loaded from the same file so
    /// the found transformation can be applied to it while readingInCloud stays as loaded.
    /// </summary>
    private RegCloud readingInCloud;
    private RegCloud readingOutCloud;
    /// <summary>
    /// sensorCloud shows live Kinect frames (V) and is reset to sensorCloudPointCount points before
    /// each frame is assigned.
    /// </summary>
    private RegCloud sensorCloud;
    public int sensorCloudPointCount = 1000;
    
    // Registration
    private SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t currentMatrix;
    /// <summary>
    /// currentMatrix holds the latest visualised ICP result. savedMatrix is the starting guess used
    /// by M and is set by S, T or R.
    /// </summary>
    private SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t savedMatrix;

    // Clustering
    [Header("Clusterings")]
    public float clusterRadius = 25f;
    /// <summary>
    /// clusterRadius and clusterMaxGap feed both the IPP Kinect clustering and the clustering of a
    /// loaded reading. clusterMinCount is passed to RegClusterList.Trim in RegisterAgainstCluster.
    /// </summary>
    public float clusterMaxGap = 5f;
    public int clusterMinCount = 200;

    // IPP clustering approach
    public float ippFactor = 400f;
    /// <summary>
    /// ippFactor and the ippMin/ippMax bounds are passed unchanged to the Kinect IPP projection and
    /// to IPP clustering. ippFactor also appears in IPP capture file names.
    /// </summary>
    public Vector3 ippMin = new Vector3(-1000f, 0f, -500f);
    public Vector3 ippMax = new Vector3(1000f, 1000f, -1f);

    // EXPERIMENTS

    void LoadExperimentPreset() {

        /////////////
        // RESET/  //
        /////////////
        experiment = experiment.ToUpper().Trim();
        // Replaces the whole setup with a named preset; the name was upper-cased and trimmed just
        // above, so " 3a" selects 3A. The lists, hint and current condition are cleared before any
        // branch runs, so an empty or unknown name leaves everything empty instead of keeping the
        // previous preset.
        folder = ".";
        readingList.Clear();
        referenceList.Clear();
        configList.Clear();
        hint = Vector3.zero;
        // ResetCondition also sets the indices to -1, so the first 9 or 0 press after a preset
        // starts at condition 0-0-0.
        ResetCondition ();

        ////////////////////////
        // SPECIFIC SETTINGS  //
        ////////////////////////

        if (experiment == "NONE" || experiment == string.Empty) {
            // NONE and an empty name both count as clearing, and nothing further is set.
            Debug.Log ("Experimental conditions cleared.");
            return;
                
        } else if (experiment == "1") {
            // 1.) Different case styles of images
            readingList.Add ("clean.vtk");
            readingList.Add ("dirty.vtk");
            referenceList.Add ("full_big.ply");
            referenceList.Add ("full_same.ply");
            referenceList.Add ("half_big.ply");
            referenceList.Add ("half_same.ply");
            configList.Add ("none.yaml");
            configList.Add ("normal.yaml");
            configList.Add ("voxel.yaml");
            configList.Add ("normal_voxel.yaml");
            hint = new Vector3 (-248.6f, -188.1f, 211.1f);

        } else if (experiment == "3A") {
            // 3.) Single sensor, same reference
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-chinchilla.vtk");
            referenceList.Add ("chinchilla.ply");
            configList.Add ("none.yaml");
            configList.Add ("normal.yaml");
            configList.Add ("voxel.yaml");
            configList.Add ("normal_voxel.yaml");
            hint = new Vector3 (-193, -201, 150.5f);

        } else if (experiment == "3B") {
            // 3.) Single sensor, same reference
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-flying.vtk");
            referenceList.Add ("flying.ply");
            configList.Add ("none.yaml");
            configList.Add ("normal.yaml");
            configList.Add ("voxel.yaml");
            configList.Add ("normal_voxel.yaml");
            hint = new Vector3 (-251, -200.5f, 165.5f);

        } else if (experiment == "3C") {
            // 3.) Single sensor, different reference
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-both.vtk");
            referenceList.Add ("chinchilla.ply");
            configList.Add ("none.yaml");
            configList.Add ("normal.yaml");
            configList.Add ("voxel.yaml");
            configList.Add ("normal_voxel.yaml");
            hint = new Vector3 (-222, -200.75f, 158.0f);

        } else if (experiment == "3D") {
            // 3.) Two sensors, same reference
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-both.vtk");
            referenceList.Add ("chinchilla.ply");
            configList.Add ("none.yaml");
            configList.Add ("normal.yaml");
            configList.Add ("voxel.yaml");
            configList.Add ("normal_voxel.yaml");
            hint = new Vector3 (-193, -201, 150.5f);

        } else if (experiment == "3E") {
            // 3.) Two sensors, different reference
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-both.vtk");
            referenceList.Add ("chinchilla.ply");
            configList.Add ("none.yaml");
            configList.Add ("normal.yaml");
            configList.Add ("voxel.yaml");
            configList.Add ("normal_voxel.yaml");
            hint = new Vector3 (-251, -200.5f, 165.5f);

        } else if (experiment == "3F") {
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-both.vtk");
            referenceList.Add ("chinchilla.ply");
            configList.Add ("lots-none.yaml");
            configList.Add ("lots-normal.yaml");
            configList.Add ("lots-voxel.yaml");
            configList.Add ("lots-normal_voxel.yaml");
            // 3F matches 3D in folder, reading, reference and hint and differs only in its
            // configuration names.
            hint = new Vector3 (-193, -201, 150.5f);

        } else if (experiment == "3G") {
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-both.vtk");
            referenceList.Add ("chinchilla.ply");
            configList.Add ("none.yaml");
            configList.Add ("init-knn01_s1-outlier_normal.yaml");
            configList.Add ("init-knn20_s1.yaml");
            configList.Add ("init-knn20_s1-outlier_normal.yaml");
            configList.Add ("init-knn40_s2.yaml");
            configList.Add ("init-knn40_s2-outlier_normal.yaml");
            configList.Add ("init-knn80_s2.yaml");
            configList.Add ("init-knn80_s2-outlier_normal.yaml");
            // 3G lists eight configurations, so a full 9 pass runs eight conditions against its
            // single reading and reference.
            hint = new Vector3 (-193, -201, 150.5f);

        } else if (experiment == "3H") {
            // Multiple references
            folder = "experiment_03-buddies_close";
            readingList.Add ("buddies1-both.vtk");
            referenceList.Add ("chinchilla.ply");
            referenceList.Add ("flying.ply");
            configList.Add ("voxel2.yaml");
            // When stepping with 0, reference stays on the first entry, while Q registers against
            // every entry of referenceList.
            hint =  Vector3.zero;

        } else if (experiment == "7A") {
            // Cluttered scene
            folder = "experiment_07-clutter";
            readingList.Add ("clutter.vtk");
            referenceList.Add ("chinchilla.ply");
            referenceList.Add ("flying.ply");
            configList.Add ("voxel2.yaml");
            hint = Vector3.zero;

        } else if (experiment == "9A") {
            // Multiple sensors, same references
            folder = "experiment_09-scene";
            readingList.Add ("sensor_001.vtk");
            readingList.Add ("sensor_002.vtk");
            readingList.Add ("sensor_003.vtk");
            readingList.Add ("sensor_004.vtk");
            referenceList.Add ("flying_base.ply");
            configList.Add ("model2surface.yaml");
            // With one reference and one config, 9 and 0 both step through the four readings only.
            hint = Vector3.zero;

        } else if (experiment == "9B") {
            // Multiple sensors, same references
            folder = "experiment_09-scene";
            readingList.Add ("sensor_005.vtk");
            readingList.Add ("sensor_006.vtk");
            readingList.Add ("sensor_007.vtk");
            readingList.Add ("sensor_008.vtk");
            referenceList.Add ("chinchilla_base.ply");
            configList.Add ("model2surface.yaml");
            hint = Vector3.zero;

        } else if (experiment == "9C") {
            // Multiple references
            folder = "experiment_09-scene";
            readingList.Add ("sensor_009.vtk");
            readingList.Add ("sensor_010.vtk");
            readingList.Add ("sensor_011.vtk");
            readingList.Add ("sensor_012.vtk");
            referenceList.Add ("flying_base.ply");
            referenceList.Add ("chinchilla_base.ply");
            configList.Add ("model2surface.yaml");
            hint = Vector3.zero;

        } else if (experiment == "9D") {
            // Multiple references
            folder = "experiment_09-scene";
            readingList.Add ("sensor_009.vtk");
            readingList.Add ("sensor_010.vtk");
            readingList.Add ("sensor_011.vtk");
            readingList.Add ("sensor_012.vtk");
            referenceList.Add ("flying_base.ply");
            referenceList.Add ("chinchilla_base.ply");
            // 9C, 9D and 9E share their readings and references and differ only in the
            // configuration file.
            configList.Add ("model2surface_lots.yaml");
            hint = Vector3.zero;

        } else if (experiment == "9E") {
            // Multiple references
            folder = "experiment_09-scene";
            readingList.Add ("sensor_009.vtk");
            readingList.Add ("sensor_010.vtk");
            readingList.Add ("sensor_011.vtk");
            readingList.Add ("sensor_012.vtk");
            referenceList.Add ("flying_base.ply");
            referenceList.Add ("chinchilla_base.ply");
            configList.Add ("model2surface_few.yaml");
            hint = Vector3.zero;

        } else {
            // The lists are already empty here, so a later 9 or 0 press reports completion at
            // once.
            Debug.Log ("Experiment " + experiment + " not recognised. Experimental conditions cleared.");
            return;
        }

        // The full lists are printed so the index triple shown by CurrentConditionToString can be
        // matched to file names.
        Debug.Log ("Experiment " + experiment + " loaded. To begin hit '9' (iteration with individual references) or " +
            "'0' (iteration with reference group).\n" + AllConditionsToString());
    }
    
    // Use this for initialization
    void Start () {

        // Start logs the lists and binds the four clouds by exact GameObject name. A missing name
        // makes GameObject.Find return null, and GetComponent then throws. RegCloud.prefab must be
        // set before any RegCloud.Instantiate call.
        Debug.Log(AllConditionsToString());
        
        // create point clouds
        referenceCloud = GameObject.Find("Reference Cloud").GetComponent<RegCloud>();
        readingInCloud = GameObject.Find("Reading In Cloud").GetComponent<RegCloud>();
        readingOutCloud = GameObject.Find("Reading Out Cloud").GetComponent<RegCloud>();
        sensorCloud = GameObject.Find("Sensor Cloud").GetComponent<RegCloud>();
        
        // assign the prefab
        RegCloud.prefab = regCloudPrefab;
        
        // load clouds
        ResetCondition ();
        // ResetCondition has just emptied reading and reference, so at startup each of the three
        // reloads logs "No file" instead of loading.
        ReloadAllCloudsFromFiles();
        
        // create and initialise sensor manager
        RegKinect.Initialise(name, false);
    }

    /// <summary>
    /// L reruns this, which also restores readingOutCloud to the untransformed reading.
    /// </summary>
    void ReloadAllCloudsFromFiles() {
        // The reference loads at density 1000 and both reading clouds at 500 from the same reading
        // file.
        ReloadCloud(referenceCloud, reference, 1000);
        ReloadCloud(readingInCloud, reading, 500);
        ReloadCloud(readingOutCloud, reading, 500);
    }

    void ReloadCloud(RegCloud cloud, string filename, int density) {

        // An empty name only logs; the cloud keeps what it showed and is not activated.
        if (filename != string.Empty) {
            // For example, folder "experiment_09-scene" and file "sensor_001.vtk" give
            // "experiment_09-scene/sensor_001.vtk".
            cloud.Load(folder + "/" + filename, density, 0.1f);
            cloud.gameObject.SetActive(true);
        } else {
            Debug.Log ("No file for " + cloud.name);
        }
    }
    
    // COUNTERS

    void ResetTimer() {
        // The start is truncated to whole seconds. A reset at 12.7 s stores 12, and a stamp read
        // at 14.2 s gives (int)2.2 = 2, so stamps can run up to a second ahead of the true elapsed
        // time.
        timeCount = (int)Time.realtimeSinceStartup;
    }
    
    int getTimeStamp() {
        return (int)(Time.realtimeSinceStartup - timeCount);
    }
    
    // UTILITIES

    SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t getSampleMatrix() {
        // Builds a fixed 4×4 homogeneous matrix with an identity rotation block and the constants
        // in its last column. T loads it as savedMatrix, and P passes it to
        // VisualiseTransformation.
        float[,] sampleTransformation = new float[4, 4] {
            { 1, 0, 0, -253 },
            { 0, 1, 0, -198 },
            { 0, 0, 1, 925 },
            { 0, 0, 0, 1 }
        };
        
        return RegConverter.Array2dToMatrix (sampleTransformation, 4, 4);
    }
    
    SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t getSampleCloudMatrix() {
        // Eight points of four values each. The first three values are the corners of a box
        // spanning 0 to 2 in x and y and 0 to 3 in z, and the fourth is 0.
        float[] sampleCloud = new float[] {
            0f, 0f, 0f, 0f,
            0f, 2f, 0f, 0f,
            2f, 2f, 0f, 0f,
            2f, 0f, 0f, 0f,
            0f, 0f, 3f, 0f,
            0f, 2f, 3f, 0f,
            2f, 2f, 3f, 0f,
            2f, 0f, 3f, 0f,
        };
        return RegConverter.ArrayToMatrix(sampleCloud, 8, 4);
    }
    
    // REGISTRATION AND UTILITIES
    
    void VisualiseTransformation(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t transformation) {
        // Return all the points in the simulated output Point Cloud, as a vector
        SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t points = readingOutCloud.points.features;
        
        // Convert from matrix to array
        float[] points_array = RegConverter.MatrixToArray (points);
        
        // Recenter points
        for (int i = 0; i < points_array.Length / 4; i++) {
            // Each point takes four consecutive floats, so point i starts at i*4, and integer
            // division skips any trailing partial group. For example, (245, 205, -915) becomes (0,
            // 0, 0), and (255, 205, -911) becomes (10, 0, 1), because z is offset and then divided
            // by four.
            int i4 = i * 4;
            points_array [i4] = points_array [i4] - 245;
            points_array [i4 + 1] = points_array [i4 + 1] - 205;
            points_array [i4 + 2] = (points_array [i4 + 2] + 915) / 4;
        }
        
        // Convert back to matrix and refresh the view
        readingOutCloud.points.features = RegConverter.ArrayToMatrix(points_array, 4, points_array.Length/4);
        readingOutCloud.ActivateAndRefresh();
    }

    /// <summary>
    /// Runs ICP with readingInCloud as the moving cloud and referenceCloud as the fixed one. The
    /// result is stored in currentMatrix for S and R, logged, and applied to readingOutCloud, which
    /// Update reloads from file before every call.
    /// </summary>
    void TestIcpWithVisualisation(SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t initial = null) {
        // create new ICP chain
        ICP icp = new ICP();
        
        // load config from YAML file, if supplied
        if (config != string.Empty) {
            // The YAML path is relative to folder, unlike the overload below, which uses its path
            // as given.
            icp.loadFromYaml(folder + "/" + config);
            
        // otherwise, use default config
        } else {
            icp.setDefault();
        }
        
        // compute resultant transformation of the Input Cloud to match the Reference Cloud
        if (initial == null) {
            currentMatrix = icp.process (readingInCloud.points, referenceCloud.points);
        } else {
            currentMatrix = icp.process (readingInCloud.points, referenceCloud.points, initial);
        }
        

        // Warning! Can take many seconds and cause debug log problems!
        RegHelper.DebugLogMatrix(currentMatrix, "Transformation");
        
        // Apply the transformation to (a copy of) the Input Cloud
        icp.transformations.apply(readingOutCloud.points, currentMatrix);
        readingOutCloud.ActivateAndRefresh();
    }
    
    /// <summary>
    /// Runs the same ICP on caller-supplied clouds and config path. It only updates and logs
    /// currentMatrix and changes no displayed cloud.
    /// </summary>
    void TestIcpWithVisualisation(string config, DataPoints reading, DataPoints reference, SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t initial = null) {
        // create new ICP chain
        ICP icp = new ICP();
        
        // load config from YAML file, if supplied
        if (config != string.Empty) {
            icp.loadFromYaml(config);
            
        // otherwise, use default config
        } else {
            icp.setDefault();
        }
        
        // compute resultant transformation of the Input Cloud to match the Reference Cloud
        if (initial == null) {
            currentMatrix = icp.process (reading, reference);
        } else {
            currentMatrix = icp.process (reading, reference, initial);
        }
         
        // Warning! Can take many seconds and cause debug log problems!
        RegHelper.DebugLogMatrix(currentMatrix, "Transformation");
    }

    /// <summary>
    /// Logs the result of RegHelper.GetIcpTransformation, called with the reference cloud first and
    /// the reading second, captioned with the incremented keystroke number.
    /// </summary>
    void TestIcpNoVisualisation() {
        keyCount++;
        
        ResetTimer();
        Debug.Log("Keystroke R captured. " + getTimeStamp());
        
        // Attempt ICP
        Debug.Log("Loading files... " + getTimeStamp());
        
        Debug.Log("Attempting registration... " + getTimeStamp());

        SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t trans = RegHelper.GetIcpTransformation (referenceCloud.points, readingInCloud.points);

        Debug.Log("Transformation... " + getTimeStamp());

        string caption = "Resultset " + keyCount;
        
        RegHelper.DebugLogMatrix (trans, caption);
    }

    /// <summary>
    /// Clusters the current Kinect frame with a fixed first argument of 100, where the IPP variant
    /// passes clusterRadius. It then saves each entry of the shared RegClusterList.list.
    /// </summary>
    void SaveClustersFromKinect() {
        keyCount++;
        ResetTimer();
        Debug.Log("Keystroke K " + keyCount + " captured. T=" + getTimeStamp());

        RegKinect.BuildClusterList(100f, clusterMaxGap);
        Debug.Log("Generated " + RegClusterList.list.Count + " clusters.");

        // Starting at -1 and incrementing first numbers the files from cluster_000.vtk. The names
        // depend only on the index, so a later run overwrites earlier files with the same index.
        int i = -1;
        foreach (RegCluster cluster in RegClusterList.list) {
            i++;
            DataPoints data = RegConverter.ClusterToDataPoints(cluster);
            data.save("cluster_" + i.ToString("000") + ".vtk");
            Debug.Log(i + ": " + cluster.center_of_mass);
        }
    }

    /// <summary>
    /// U key: builds clusters from the IPP projection using the ipp and cluster fields, then saves
    /// each entry of RegClusterList.list as ippcluster_NNN.vtk in the working directory.
    /// </summary>
    void SaveIppClustersFromKinect () {
        keyCount++;
        ResetTimer();
        Debug.Log("Keystroke K " + keyCount + " captured. T=" + getTimeStamp());
        
        // Run build cluster list method in Kinect class
        RegKinect.BuildIppClusterList(ippFactor, ippMin, ippMax, clusterRadius, clusterMaxGap);
        Debug.Log("Generated " + RegClusterList.list.Count + " IPP clusters.");
        
        // Save each cluster as a .vtk
        int i = -1;
        foreach (RegCluster cluster in RegClusterList.list) {
            i++;
            DataPoints data = RegConverter.ClusterToDataPoints(cluster);
            data.save("ippcluster_" + i.ToString("000") + ".vtk");
            Debug.Log(i + ": " + cluster.center_of_mass);
        }
    }
    
    //// NUREGISTRATION
    
    void RegisterAgainstRegistrar() {

        // Q key: needs a RegRegistrar on the same GameObject. The registrar is cleared and set up
        // before its YAML paths are set, and both stages use the current config. Every
        // referenceList entry is added under its file name with zero vectors, then the current
        // reading is registered. Choose reading and config with 9 or 0 first, or the paths end in
        // "/".
        RegRegistrar registrar = GetComponent<RegRegistrar>();
        registrar.Clear();
        registrar.Setup();
        registrar.coarseYaml = folder + "/" + config;
        registrar.fineYaml = folder + "/" + config;

        for (int i = 0 ; i < referenceList.Count; ++i) {
            registrar.AddReference (referenceList [i], folder + "/" + referenceList [i], Vector3.zero, Vector3.zero);
        }

        registrar.NuRegister (folder + "/" + reading);
    }

    /// <summary>
    /// Clusters one reading and pairs each reference model with one cluster through
    /// CoarseByCluster. Each pair is refined by ICP started at the cluster's centre of mass. The
    /// clouds, plus a cube per result, are then created under the main camera for inspection.
    /// </summary>
    void RegisterAgainstCluster () {
        string objectNameCamera = "Main Camera";

        // 1.) Collect references as points and pose
        // 2.) Import reading points, Save to cluster list
        // 3.) Check ref(i) against all clusters: find total MSE for each
        List<DataPoints> refData = new List<DataPoints>(referenceList.Count);
        List<SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t> results = new List<SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t>(referenceList.Count);

        for (int i = 0; i < referenceList.Count; ++i) {
            // Inserting at i into a list holding i items appends, so refData keeps the order of
            // referenceList.
            refData.Insert(i, DataPoints.load(folder + "/" + referenceList[i]));
        }

        DataPoints readPoints = DataPoints.load(folder + "/" + reading);

        RegConverter.DataPointsToClusterList(readPoints, clusterRadius, clusterMaxGap, -1, 1.0f);

        // Trim small clusters
        int beforeTrim = RegClusterList.list.Count;
        // CoarseByCluster throws unless the trimmed cluster count equals the number of references,
        // so clusterMinCount must leave exactly one cluster per model.
        RegClusterList.Trim(clusterMinCount);
        Debug.Log("Got " + beforeTrim + " clusters. Trimmed to " + RegClusterList.list.Count + ".");

        Dictionary<int, int> map = CoarseByCluster(refData); 

        // This second chain, loaded with the same config, does the fine step; CoarseByCluster
        // loads its own.
        ICP icp = new ICP();
        icp.loadFromYaml(folder + "/" + config);
        
        for (int i = 0; i < referenceList.Count; ++i) {
            if (map.ContainsKey(i)) {
                int j = map [i];
                DataPoints clus = RegConverter.ClusterToDataPoints(RegClusterList.list [j]);
            
                SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t startTranslation = RegConverter.PositionVectorToMatrix(RegClusterList.list [j].center_of_mass);
                // The reference model is the moving cloud and the cluster the fixed one, the
                // reverse of the visualised test, with the cluster's centre of mass as the
                // starting translation.
                SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t result = icp.process(refData[i], clus, startTranslation);
                results.Insert(i, result);
                
                RegHelper.DebugLogMatrix(result, "Found " + referenceList[i] + " at:");
            } else {
                Debug.Log("Could not find " + referenceList[i] + " in cluster map.");
            }
        }

        // The whole reading goes into a red cloud that is then hidden, so only references,
        // clusters and results show.
        RegCloud readOut = RegCloud.Instantiate("reading", objectNameCamera, Color.red);
        readOut.Load(readPoints);
        readOut.Show(false);

        Debug.Log("Cluster color not assigned.");
        for (int i = 0; i < refData.Count; ++i) {
            char[] splitter = {'.'};
            // The display name is the file name up to its first dot; "chinchilla_base.ply" gives
            // "chinchilla_base".
            string name = referenceList[i].Split(splitter)[0];
            string id = "ref" + i.ToString ("00");

            Color c = Color.clear;
            // Colours cycle every four references: 0 blue, 1 white, 2 black, 3 red. Reference 5
            // gets 5 % 4 = 1, white. Color.clear is never kept because i is never negative.
            int colInd = i % 4;
            if (colInd == 0) {
                c = Color.blue;
            } else if (colInd == 1) {
                c = Color.white;
            } else if (colInd == 2) {
                c = Color.black;
            } else if (colInd == 3) {
                c = Color.red;
            }

            RegCloud refCloud = RegCloud.Instantiate(id + "-reference-" + name, objectNameCamera, c);
            refCloud.Load (refData [i]);
            Debug.Log ("Reference " + i + " (" + name + ") assigned color " + c);

            if (map.ContainsKey(i)) {
                Debug.Log("Reference " + i + ": mapped to cluster " + map[i] + " (color: " + c + ")");

                    int j = map [i];
                    RegCluster cluster = RegClusterList.list [j];
                    // For reference 0 paired with cluster 1 of "flying.ply", this gives
                    // "ref00-clu01-cluster-flying (N verts)", "ref00-clu01-transform-flying" and
                    // "ref00-clu01-result-flying".
                    string clusterId = id + "-clu" + j.ToString("00");
                    string clusterName = clusterId + "-cluster-" + name + " (" + cluster.vertices.Count + " verts)";
                    string transformName = clusterId + "-transform-" + name;
                    string resultName = clusterId + "-result-" + name;
                    
                    Debug.Log("Color is now " + c);
                    RegCloud clusterCloud = RegCloud.Instantiate(clusterName, objectNameCamera, c);
                    clusterCloud.Load(cluster);
                    
                    RegCloud transformCloud = RegCloud.Instantiate(transformName, objectNameCamera, Color.black);
                    DataPoints testClus = RegConverter.ClusterToDataPoints(RegClusterList.list [j]);
                    // This applies the found transformation to a fresh copy of the cluster. The
                    // cluster loaded into clusterCloud keeps its original points.
                    icp.transformations.apply (testClus, results[i]);
                    transformCloud.Load(testClus);
                    
                    // Save the result as a cube
                    GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    go.name = resultName;
                    go.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                    
                    // The result matrix becomes a position and rotation and is adjusted by
                    // RegTransform.Adjust. The cube is then placed with x negated and the y Euler
                    // angle negated, like the x flip CoarseByCluster applies before comparing
                    // positions.
                    RegTransform regTrans = RegConverter.MatrixToRegTransform(results[i]);
                    regTrans.Adjust(0.1f, Vector3.zero, Vector3.zero, Vector3.zero, false, false);
                    Vector3 position = new Vector3(-regTrans.position.x, regTrans.position.y, regTrans.position.z);
                    go.transform.position = position;
                    
                    Vector3 rotation = regTrans.rotation.eulerAngles;
                    rotation = new Vector3 (rotation.x, -rotation.y, rotation.z);

                    go.transform.eulerAngles = rotation;
            } else {
                Debug.Log("Reference " + i + ": No mapping.");
            }
        }
    }

    /// <summary>
    /// Builds a square cost table over every reference and cluster pair and returns the pairing
    /// RegHelper.GetMinPermutationByMSE picks from it, keyed by reference index with cluster
    /// indices as values. RegClusterList.list must already be filled. Unequal counts throw, which
    /// is what lets both loops run to the cluster count.
    /// </summary>
    Dictionary<int, int> CoarseByCluster(List<DataPoints> refData) {
        // Ensure arrays of identical length
        int countClusterList = RegClusterList.list.Count;
        int countReferenceList = refData.Count;

        if (countClusterList != countReferenceList) {
            throw new UnityException("Cannot perform coarse-by-cluster. Cluster list (" + countClusterList + " items) and reference list (" + countReferenceList + " items) are different sizes.");
        }

        ////////////////
        // Make lists //
        ////////////////

        List<DataPoints> readClusList = new List<DataPoints>();
        List<Vector3> meanClusList = new List<Vector3>();
        List<SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t> meanClusMatList = new List<SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t>();

        // Each centre is kept both as a vector for the distance test and as a matrix for the ICP
        // starting guess.
        for (int i = 0; i < countClusterList; ++i) {
            RegCluster tempClus = RegClusterList.list [i];

            meanClusList.Add(tempClus.center_of_mass);
            meanClusMatList.Add(RegConverter.PositionVectorToMatrix(tempClus.center_of_mass));
            readClusList.Add(RegConverter.ClusterToDataPoints(tempClus));
        }

        ////////////////////
        // Choose closest //
        ////////////////////

        ICP icp = new ICP();
        icp.loadFromYaml(folder + "/" + config);

        float[,] dMap = new float[countClusterList, countClusterList];

        string debug = string.Empty;

        // Clusters are the columns; references are the rows
        for (int i = 0; i < countClusterList; ++i) {
            for (int j = 0; j < countClusterList; ++j) {
                // Every cell runs ICP from the cluster's centre, so n references cost n × n runs
                // (16 for four). The cost is how far the found position lands from that centre.
                SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t trans = icp.compute(refData[i], readClusList[j], meanClusMatList[j]);
                RegTransform regTrans = RegConverter.MatrixToRegTransform(trans);
                
                // adjust back to a RIGHT-handed system (vs. UnityEngine's left-handed coord system)
                regTrans.position.x *= -1;

                float distance = Vector3.Distance(meanClusList[j], regTrans.position);
                // Each debug line reads row-column : distance; a distance of 3.25 for reference 0
                // and cluster 1 prints "0-1 : 03.250".
                debug += i + "-" + j + " : " + distance.ToString("00.000") + " (" + meanClusList[j] + " - " + regTrans.position + ")\n";

                dMap[i,j] = distance;
            }
        }

        Debug.Log(debug);

        Debug.Log ("Coarse-by-cluster permutation-by-MSE...");
        return RegHelper.GetMinPermutationByMSE (countClusterList, dMap);
    }

    Dictionary<int, int> CoarseByClusterByDistance (List<Vector3> distance) {
        // OrderBy with ToList builds a new list sorted by ascending x, so the caller's list keeps
        // its order. The sorted copy is logged and handed to RegHelper.DictFromList.
        distance = distance.OrderBy (v => v.x).ToList ();

        string debug = string.Empty;
        foreach (Vector3 vector in distance) {
            // x prints with four decimals, so 1.5 shows as "1.5000"; y and z use default
            // formatting.
            debug = debug + vector.x.ToString ("0.0000") + " " + vector.y + " " + vector.z + "\n";
        }
        Debug.Log ("Distances:\n" + debug);

        return RegHelper.DictFromList (distance);
    }

    /// <summary>
    /// Runs one ICP per reference against the whole reading, each started from the negated centre
    /// of RegClusterList, which must be filled first. The translations are collected and matched by
    /// RegClusterList.MatchClosestByError. refData needs one entry per referenceList item, and at
    /// least one, since distances[0] is logged.
    /// </summary>
    Dictionary<int, int> CoarseByWhole (List<DataPoints> refData, DataPoints readPoints) {
        // Apply simple coarse alignment based on the center of the cluster list
        ICP icp = new ICP();
        icp.loadFromYaml(folder + "/" + config);

        Vector3 regMean = RegClusterList.GetCenter();
        SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t shift = RegConverter.PositionVectorToMatrix(regMean * -1);
        RegHelper.DebugLogMatrix(shift, "Coarse estimate (" + regMean.ToString() + "):");
        
        List<Vector3> distances = new List<Vector3>(referenceList.Count);
        for (int i = 0; i < referenceList.Count; ++i) {
            float[,] result = RegConverter.MatrixToArray2d (icp.process (refData [i], readPoints, shift), -1, 1.0f);
            
            // Rows 0 to 2 of the last column of the returned 4×4 hold the translation of the found
            // pose.
            distances.Insert (i, new Vector3 (result [0, 3], result [1, 3], result [2, 3]));
        }

        Debug.Log ("Coarse result: " + distances [0]);
        return RegClusterList.MatchClosestByError (distances);
    }
    
    // END: / NUREGISTRATION
    
    void SaveWholeFromKinect() {
        // K key: saves the whole frame as kinect_N.vtk, where N is keyCount after the increment.
        // Every capture key increments it, so pressing K, O, K gives kinect_1, an IPP file
        // numbered 2, then kinect_3.
        keyCount++;
        ResetTimer();
        Debug.Log("Keystroke K " + keyCount + " captured. T=" + getTimeStamp());
        
        DataPoints data = RegKinect.SensorToDataPoints();
        
        if (data != null) {
            Debug.Log("Kinect data stored. T=" + getTimeStamp());
            data.save("kinect_" + keyCount + ".vtk");
            Debug.Log("Kinect capture " + keyCount + " save. T=" + getTimeStamp());
        } else {
            Debug.Log ("No Kinect data.");
        }
    }
    
    DataPoints SaveIppFromKinect () {
        keyCount++;
        ResetTimer();
        Debug.Log ("Keystroke O " + keyCount + " captured. T=" + getTimeStamp ());
        
        // Return DataPoints from reproject()
        DataPoints data = RegKinect.SensorToIpp(ippFactor, ippMin, ippMax);
        // The factor is scaled by 100, padded to at least four digits and joined straight to the
        // counter. ippFactor 400 gives "40000", so the first capture is ipp_400001.vtk; ippFactor
        // 0.5 gives "0050".
        string resolution = (ippFactor*100).ToString("0000");

        if (data != null) {
            Debug.Log ("IPP data stored. T=" + getTimeStamp ());
            
            data.save("ipp_" + resolution + keyCount + ".vtk");

            Debug.Log ("IPP capture " + resolution + keyCount + " saved. T=" + getTimeStamp ());
        } else {
            Debug.Log("No Kinect/IPP data.");
        }
        // The data is returned even when null; Update ignores the return value.
        return data;
    }
    
    void ViewWholeFromKinect() {
        // The cloud is reset to sensorCloudPointCount before its points are replaced with the
        // current frame and redrawn.
        sensorCloud.Reset(sensorCloudPointCount);
        sensorCloud.points = RegKinect.SensorToDataPoints();
        sensorCloud.ActivateAndRefresh();
    }
    
    void SaveCubeFromKinect() {
        float mmPerPoint = 0.1f; // 0.1 mm
        float offsetScale = mmPerPoint * 2f;
        Vector3 centerFaceMM = new Vector3(24.75f, 20.400002f, -88.600006f);
        Vector3 offsetBoxMM = new Vector3(2.3f, 3.4f, 7.4f);
        // Millimetres become point units by dividing by 0.1, but the offsets are divided by twice
        // that, so the box's full extent equals offsetBoxMM in points. Centre (24.75, 20.4, -88.6)
        // gives about (247.5, 204, -886), and offsets give (11.5, 17, 37). So min is about (236,
        // 187, -923) and max about (259, 221, -849).
        Vector3 centerFacePoint = new Vector3(centerFaceMM.x / mmPerPoint, centerFaceMM.y / mmPerPoint, centerFaceMM.z / mmPerPoint);
        Vector3 offsetBoxPoint = new Vector3(offsetBoxMM.x / offsetScale, offsetBoxMM.y / offsetScale, offsetBoxMM.z / offsetScale);
        Vector3 min = centerFacePoint - offsetBoxPoint;
        Vector3 max = centerFacePoint + offsetBoxPoint;
        
        Debug.Log ("Center: " + centerFacePoint);
        Debug.Log ("Offset: " + offsetBoxPoint);
        Debug.Log ("Min: " + min);
        Debug.Log ("Max: " + max);
        
        keyCount++;
        ResetTimer();
        Debug.Log("Keystroke Q " + keyCount + " captured. " + getTimeStamp());
        
        // Only sensor points bounded by min and max are captured, saved as cube_N.vtk with the
        // shared counter.
        DataPoints data = RegKinect.PartialSensorToDataPoints(min, max);
        
        if (data != null) {
            Debug.Log("Cube data stored. T=" + getTimeStamp());
            data.save("cube_" + keyCount + ".vtk");
            Debug.Log("Cube capture " + keyCount + " save. T=" + getTimeStamp());
        } else {
            Debug.Log ("No Kinect data for cube.");
        }
    }
    
    // EXPERIMENTAL CONDITIONS
    
    void ResetCondition() {
        // Returns the indices to the -1 starting state and empties the chosen names. It also
        // resets folder to ".", so callers that continue an experiment must save and restore
        // folder, as the increment methods do.
        configIndex = -1;
        readingIndex = -1;
        referenceIndex = -1;
        config = string.Empty;
        reading = string.Empty;
        reference = string.Empty;
        folder = ".";
    }
    
    // One string listing all conditions
    string AllConditionsToString() {
        // Each entry prints with a two-digit index, such as "00: clean.vtk", matching the indices
        // in CurrentConditionToString.
        string output = "CONDITIONS (full list)";
        output += "\n\nReadings:";
        for (int i = 0; i < readingList.Count; i++) {
            output += "\n" + i.ToString ("00") + ": " + readingList [i];
        }
        output += "\n\nReferences:";
        for (int i = 0; i < referenceList.Count; i++) {
            output += "\n" + i.ToString ("00") + ": " + referenceList [i];
        }
        output += "\n\nConfigurations:";
        for (int i = 0; i < configList.Count; i++) {
            output += "\n" + i.ToString ("00") + ": " + configList [i];
        }
        
        return output;
    }
    
    // One string for the current condition
    string CurrentConditionToString() {
        string output = "Experimental condition";
        // Shows the current indices, then each list's last index. Experiment 1 at the second
        // reading, first reference and last config prints "Experimental condition 1-0-3 / 1-3-3";
        // an empty list shows -1.
        output += " " + readingIndex + "-" + referenceIndex + "-" + configIndex;
        output += " / " + (readingList.Count - 1) + "-" + (referenceList.Count - 1) + "-" + (configList.Count - 1);
        output += "\n" + reading + " - " + reference + " - " + config;
        return output;
    }
    
    // Set the current view from the current condition
    void SetCondition() {
        // Only valid while the indices are in range. Update calls it only after an increment
        // returns false, which leaves all three at 0 or above.
        config = configList [configIndex];
        reference = referenceList [referenceIndex];
        reading = readingList [readingIndex];
    }

    // Increment the ('nested') condition; will reset on final condition
    bool IncrementCondition() {
        // Steps like an odometer: config turns fastest, then reference, then reading. With two of
        // each, presses give 0-0-0, 0-0-1, 0-1-0, 0-1-1, 1-0-0 … 1-1-1, and the next wraps all
        // three, resets to -1 and returns true. An empty configList returns true unchanged. The
        // reading and reference lists must not be empty once configList has entries, since their
        // counts are modulo divisors.
        bool reset = false;
        if (configList.Count == 0) {    
            return true;
        }
        if (configIndex == -1) {    
            configIndex = 0;
            referenceIndex = 0;
            readingIndex = 0;
        } else {    
            configIndex = (configIndex + 1) % configList.Count;
            if (configIndex == 0) { 
                referenceIndex = (referenceIndex + 1) % referenceList.Count;
                if (referenceIndex == 0) {  
                    readingIndex = (readingIndex + 1) % readingList.Count;
                    // Folder is kept across the reset, so a new pass uses the same preset
                    // directory.
                    if (configIndex == 0 && referenceIndex == 0 && readingIndex == 0) {    
                        string temp = folder;
                        ResetCondition();
                        folder = temp;
                        reset = true;
                    }
                }
            }
        }
        return reset;
    }
    
    /// <summary>
    /// The same odometer without the reference counter: config turns fastest, reading advances on
    /// each wrap, and referenceIndex stays 0. With 4 readings and 1 config (preset 9A), presses
    /// give 0-0-0, 1-0-0, 2-0-0, 3-0-0, then a reset that returns true.
    /// </summary>
    bool IncrementConditionNoReference() {
        bool reset = false;
        if (configList.Count == 0) {
            return true;
        }
        if (configIndex == -1) {
            configIndex = 0;
            referenceIndex = 0;
            readingIndex = 0;
        } else {
            configIndex = (configIndex + 1) % configList.Count;
            if (configIndex == 0) {
                readingIndex = (readingIndex + 1) % readingList.Count;
                if (configIndex == 0 && referenceIndex == 0 && readingIndex == 0) {
                    string temp = folder;
                    ResetCondition();
                    folder = temp;
                    reset = true;
                }
            }
        }
        return reset;
    }
    
    // MAIN runs as the Update call
    //   HOTKEYS:
    //     L = Reload all clouds from files
    //     K / O / U / V = Save whole Kinect frame / save IPP frame / save IPP clusters / view Kinect frame
    //     I / H / R / M = Run registration (no hint / position hint / current matrix / saved matrix)
    //     Q = Register against the registrar
    //     S / T = Save current transformation / load sample transformation
    //     P = Visualise sample transformation
    //     9 / 0 = Step through experimental conditions
    //     X = Load experiment preset
    //     C = Cycle camera position
    void Update () {
        // Application-level actions
        if ( Input.GetKeyDown(KeyCode.L) ) {
            // Reload/reset all clouds from files
            ReloadAllCloudsFromFiles();
        
        // Sensor/Data actions
        } else if ( Input.GetKeyDown(KeyCode.K) ) {
            SaveWholeFromKinect();
        } else if ( Input.GetKeyDown(KeyCode.O) ) {
            SaveIppFromKinect();
        } else if ( Input.GetKeyDown(KeyCode.U) ) {
            SaveIppClustersFromKinect();
        } else if ( Input.GetKeyDown(KeyCode.V) ) {
            ViewWholeFromKinect();
        } else if ( Input.GetKeyDown(KeyCode.I) ) {
            // Reloading readingOutCloud first applies the new result to the reading as loaded, not
            // on top of an earlier result or a P shift.
            ReloadCloud(readingOutCloud, reading, 500);
            TestIcpWithVisualisation();
        } else if ( Input.GetKeyDown(KeyCode.H) ) {
            ReloadCloud(readingOutCloud, reading, 500);
            
            // RegConverter turns the hint vector into the matrix passed as ICP's starting guess.
            SWIGTYPE_p_Eigen__MatrixT_float_Eigen__Dynamic_Eigen__Dynamic_t transHint = RegConverter.PositionVectorToMatrix (hint);
            TestIcpWithVisualisation(transHint);
        } else if ( Input.GetKeyDown(KeyCode.R) ) {
            ReloadCloud(readingOutCloud, reading, 500);
            // Copying currentMatrix first makes R refine from the last result and leaves that
            // result in savedMatrix for M. Before any ICP run, both are null and ICP starts with
            // no guess.
            savedMatrix = currentMatrix;
            
            TestIcpWithVisualisation(savedMatrix);
        } else if ( Input.GetKeyDown(KeyCode.Q) ) {
            RegisterAgainstRegistrar();
        } else if ( Input.GetKeyDown(KeyCode.S) ) {
        // Transformation actions
            savedMatrix = currentMatrix;
            RegHelper.DebugLogMatrix(savedMatrix, "Saved current transformation");
        } else if ( Input.GetKeyDown(KeyCode.T) ) {
            savedMatrix = getSampleMatrix();
            RegHelper.DebugLogMatrix(savedMatrix, "Load hint transformation");
        } else if ( Input.GetKeyDown(KeyCode.M) ) {
            // savedMatrix is null until S, R or T is pressed, and a null starts ICP with no initial
            // guess.
            TestIcpWithVisualisation(savedMatrix);
        } else if ( Input.GetKeyDown(KeyCode.P) ) {
            VisualiseTransformation(getSampleMatrix());

        // Experimental actions
        
        // All configurations, next one individually then loop
        } else if ( Input.GetKeyDown(KeyCode.Alpha9) ) {
            // True means the pass just ended or there are no configs, so SetCondition is skipped.
            // The indices stay at -1 until the next press starts again at 0-0-0.
            bool reset = IncrementCondition();
            if (!reset) {
                SetCondition();
                Debug.Log(CurrentConditionToString());
            } else {
                Debug.Log("Experiment complete. (Hit '9' to start again at first condition.)");
            }
        
        // All readings, next one individually then loop
        } else if ( Input.GetKeyDown(KeyCode.Alpha0) ) {
            // Throughout this stepping, reference stays at referenceList[0].
            bool reset = IncrementConditionNoReference();
            if (!reset) {
                SetCondition();
                Debug.Log(CurrentConditionToString());
            } else {
                Debug.Log("Experiment complete. (Hit '0' to start again at first condition.)");
            }
        
        // Experimental preset from Enhanced Inspector prompts
        } else if ( Input.GetKeyDown(KeyCode.X) ) {
            // The preset name comes from the public experiment field, so set it before pressing X.
            LoadExperimentPreset();
        
        // Application-level actions
        } else if ( Input.GetKeyDown(KeyCode.C) ) {
            GameObject cam = GameObject.Find("Main Camera");
            // Three poses cycle by the camera's x position: x 10 moves to the 18.3 pose, x 18.3
            // moves to the 6 pose, and any other x, including 6 or the starting position, moves to
            // the 10 pose.
            if (cam.transform.position.x == 10) {
                cam.transform.position = new Vector3(18.3f, 31.3f, 44.2f);
                cam.transform.rotation = Quaternion.identity;
                cam.transform.Rotate(new Vector3(9f, 180f, 0f));
            } else if (cam.transform.position.x == 18.3f) {
                cam.transform.position = new Vector3(6f, 3f, 20f);
                cam.transform.rotation = Quaternion.identity;
                cam.transform.Rotate(new Vector3(0f, 180f, 0f));
            } else {
                cam.transform.position = new Vector3(10f, 1f, 5f);
                cam.transform.rotation = Quaternion.identity;
                cam.transform.Rotate(new Vector3(0f, 270f, 0f));
            }
        }
    }
}
