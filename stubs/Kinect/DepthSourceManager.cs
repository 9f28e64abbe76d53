// Stand-in for the Kinect v2 depth source (the DepthSourceManager of the Kinect Unity package): there is no
// device here, so each call reads the frame anew from depth.pgm, a 16-bit PGM (P2 or P5) in the working directory.
using UnityEngine;
using System;
using System.IO;
using System.Text;

public class DepthSourceManager : MonoBehaviour {

    // The 512x424 depth frame in millimetres, or null when there is none
    public ushort[] GetData() {
        if (!File.Exists("depth.pgm")) {
            return null;
        }
        byte[] bytes = File.ReadAllBytes("depth.pgm");
        // Header: magic, width, height and largest value, apart by white space; comments run from # to the line's end
        string[] header = new string[4];
        int at = 0;
        for (int k = 0; k < 4; k++) {
            while (char.IsWhiteSpace((char)bytes[at]) || bytes[at] == '#') {
                if (bytes[at] == '#') {
                    at = Array.IndexOf(bytes, (byte)'\n', at);
                }
                at++;
            }
            int start = at;
            while (!char.IsWhiteSpace((char)bytes[at])) {
                at++;
            }
            header[k] = Encoding.ASCII.GetString(bytes, start, at - start);
        }
        ushort[] depth = new ushort[int.Parse(header[1]) * int.Parse(header[2])];
        if (header[0] == "P5") {
            // One white space, then two bytes a value, most significant first
            for (int i = 0; i < depth.Length; i++) {
                depth[i] = (ushort)(bytes[at + 1 + 2 * i] << 8 | bytes[at + 2 + 2 * i]);
            }
        } else {
            string[] values = Encoding.ASCII.GetString(bytes, at, bytes.Length - at).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < depth.Length; i++) {
                depth[i] = ushort.Parse(values[i]);
            }
        }
        return depth;
    }
}
