// Stand-in for the Unity engine, which can't be had here: the few members that the effect pack and
// the example host use, and nothing is drawn. Rotations are kept as Euler angles, which is exact for
// turns about one axis, the only ones the pack makes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                    return found;
            }
            return null;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class Camera : Component { }

    public class Transform : Component
    {
        public Vector3 position;

        public Vector3 eulerAngles { get; private set; }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            eulerAngles = new Vector3(Wrap(eulerAngles.x + xAngle), Wrap(eulerAngles.y + yAngle), Wrap(eulerAngles.z + zAngle));
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            // Unity gives a quaternion's angles in the range 0 to 360. This stub keeps the angles
            // passed to Quaternion.Euler as they are, so a roll of -90 reads -90 here, not 270.
            eulerAngles = rotation.eulerAngles;
        }

        static float Wrap(float angle) => ((angle % 360f) + 360f) % 360f;
    }

    public class Rigidbody2D : Component
    {
        public readonly List<Vector2> forcesReceived = new List<Vector2>();

        public void AddForce(Vector2 force)
        {
            forcesReceived.Add(force);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public static class Time
    {
        public static float timeScale = 1f;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => saved.TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// Values stay in memory only, whereas Unity's PlayerPrefs also keep them between runs.
        /// </summary>
        public static void SetString(string key, string value)
        {
            saved[key] = value;
        }
    }
}
