// Stand-in for the Unity engine (not rebuilt here): the scene objects and components that the program calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Object {
        public virtual string name { get; set; }

        // Clones a prefab object with its components, as Unity does
        public static T Instantiate<T>(T original) where T : Object {
            // Only a GameObject original works here: any other Object leaves source null and
            // throws, whereas Unity also clones a Component (with its GameObject) or a plain
            // asset.
            GameObject source = original as GameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.components.Clear();
            foreach (Component component in source.components) {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform = copy.GetComponent<Transform>();
            copy.SetActive(source.activeSelf);
            return copy as T;
        }

        public static void Destroy(Object obj) {
            // Removal is immediate and a Component argument fails the cast, while Unity defers
            // destruction to the end of the frame and can destroy a single component.
            GameObject.scene.Remove((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Component {
            return GameObject.scene.Where(g => includeInactive || g.activeSelf).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.OfType<T>().FirstOrDefault();
        }

        // The first active object of that name, or null
        public static GameObject Find(string name) {
            return scene.Find(g => g.activeSelf && g.name == name);
        }

        public static GameObject CreatePrimitive(PrimitiveType type) {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>();
            return primitive;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy() {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Transform parent { get; set; }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // Turns about the object's own axes
        public void Rotate(Vector3 eulers) {
            rotation = rotation * Quaternion.Euler(eulers);
        }
    }

    public class MeshFilter : Component {
        public Mesh mesh;
    }

    public class Mesh : Object {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public enum PrimitiveType { Cube }
}
