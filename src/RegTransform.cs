using UnityEngine;

// A position and a rotation
public class RegTransform {
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;

    // Scale the position about origin and move it by offset, turn the rotation by euler (degrees), then mirror
    // the position's x and the rotation about y if asked
    public void Adjust(float scale, Vector3 origin, Vector3 offset, Vector3 euler, bool mirrorX, bool mirrorY) {
        position = (position - origin) * scale + offset;
        rotation = rotation * Quaternion.Euler(euler);
        if (mirrorX) {
            position.x = -position.x;
        }
        if (mirrorY) {
            Vector3 angles = rotation.eulerAngles;
            rotation = Quaternion.Euler(new Vector3(angles.x, -angles.y, angles.z));
        }
    }
}
