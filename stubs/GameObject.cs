// Stand-in for the Unity engine: objects, components and their hierarchy. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies the object's components and their fields; references to the original's own
        /// components, also inside arrays and structs, point at the copy's.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.SetActive(false);
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance)
            {
                [original] = copy,
                [original.transform] = copy.transform,
            };
            // Only this object's own components are copied and its children are not, unlike Unity,
            // where Instantiate clones the whole hierarchy.
            var pairs = original.components.Where(c => !(c is Transform))
                .Select(c => (original: c, copy: (Component)Activator.CreateInstance(c.GetType(), true)))
                .ToList();
            foreach (var pair in pairs)
            {
                map[pair.original] = pair.copy;
            }
            foreach (var pair in pairs)
            {
                for (var type = pair.original.GetType();
                     type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component);
                     type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(pair.copy, Remap(field.GetValue(pair.original), map));
                    }
                }
                copy.Add(pair.copy);
                if (pair.original is Behaviour behaviour)
                {
                    ((Behaviour)pair.copy).enabled = behaviour.enabled;
                }
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                for (var i = 0; i < arrayCopy.Length; i++)
                {
                    arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                }
                return arrayCopy;
            }
            var type = value.GetType();
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    field.SetValue(value, Remap(field.GetValue(value), map));
                }
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Awake and OnEnable run for the components that become active, here and below; OnDisable
        /// for those that stop.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            transform.Refresh();
        }

        /// <summary>
        /// Calls the method of that name on each script of the object, as the engine sends its
        /// messages (OnMouseEnter, OnCollisionEnter and the like).
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }
        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The world position stays, as in the engine; only whether the object is active may change.
        /// </summary>
        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            Refresh();
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // Angles simply add per axis here, whereas Unity composes rotations, so turns about
            // more than one axis give other angles.
            eulerAngles = new Vector3((eulerAngles.x + xAngle) % 360, (eulerAngles.y + yAngle) % 360, (eulerAngles.z + zAngle) % 360);
        }

        /// <summary>
        /// Points the forward axis (z) at the target: x is the pitch, y the heading, both in degrees.
        /// </summary>
        public void LookAt(Transform target)
        {
            var x = target.position.x - position.x;
            var y = target.position.y - position.y;
            var z = target.position.z - position.z;
            var pitch = -Math.Atan2(y, Math.Sqrt(x * x + z * z)) * 180 / Math.PI;
            var heading = Math.Atan2(x, z) * 180 / Math.PI;
            eulerAngles = new Vector3((float)(pitch + 360) % 360, (float)(heading + 360) % 360, 0);
        }

        internal void Refresh()
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Refresh();
            }
            foreach (var child in children.ToList())
            {
                child.Refresh();
            }
        }
    }
}
