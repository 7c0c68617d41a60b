// Stand-in for the engine's object model: Object, GameObject and Component. Instantiate clones a
// GameObject with its components and children, pointing references inside the clone at the
// clone's own parts, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload here, unlike Unity, where a destroyed object compares equal to null;
    /// here only a null reference does.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = source.Clone(clones);
            clone.name = source.name + "(Clone)";
            foreach (Object part in clones.Values)
            {
                if (part is Component && !(part is Transform))
                {
                    ((Component)part).PointInto(clones);
                }
            }
            foreach (Object part in clones.Values)
            {
                if (part is MonoBehaviour)
                {
                    EngineLoop.Register((MonoBehaviour)part);
                }
            }
            return clones[original];
        }

        /// <summary>
        /// Only a GameObject is handled: a Component passed here stays, unlike Unity, which removes
        /// it. The tree is also detached and marked at once, where Unity destroys later in the
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.transform.SetParent(null);
                gameObject.DestroyTree();
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        /// <summary>
        /// A RectTransform among the types becomes the object's transform, as for the engine's UI
        /// objects; the other types are added as components.
        /// </summary>
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            Attach(Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type type in componentTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        private GameObject()
        {
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour)
            {
                EngineLoop.Register((MonoBehaviour)component);
            }
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        internal GameObject Clone(Dictionary<Object, Object> clones)
        {
            GameObject clone = new GameObject { name = name, active = active };
            clones[this] = clone;
            foreach (Component component in components)
            {
                Component copy = component.CloneFor(clone);
                clone.components.Add(copy);
                clones[component] = copy;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(clones).transform.SetParent(clone.transform);
            }
            return clone;
        }

        internal void DestroyTree()
        {
            foreach (Component component in components)
            {
                if (component is MonoBehaviour)
                {
                    ((MonoBehaviour)component).destroyed = true;
                }
            }
            foreach (Transform child in transform)
            {
                child.gameObject.DestroyTree();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Depth first over this object and its children, on active objects only.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = gameObject.activeInHierarchy ? GetComponent<T>() : default(T);
            foreach (Transform child in transform)
            {
                if (found == null)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }

        /// <summary>
        /// Fields that point at a part of the original now point at that part's clone.
        /// </summary>
        internal void PointInto(Dictionary<Object, Object> clones)
        {
            for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Object value = field.GetValue(this) as Object;
                    if (value != null && clones.ContainsKey(value))
                    {
                        field.SetValue(this, clones[value]);
                    }
                }
            }
        }
    }
}
