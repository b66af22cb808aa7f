// Stand-in for UnityEngine: the few engine types the mod touches, with no rendering or physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static float Distance(Vector3 a, Vector3 b) =>
            (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public class GameObject
    {
        readonly List<Component> components = new List<Component>();
        public string name;
        public Transform transform { get; }
        public GameObject(string name) { this.name = name; transform = AddComponent(new Transform()); }
        /// <summary>
        /// Unity's AddComponent takes only a type and creates the component itself. This stub
        /// attaches an instance that the caller has already built.
        /// </summary>
        public T AddComponent<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Transform GetChild(int index) => children[index];
    }
}
