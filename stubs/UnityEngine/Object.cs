/*
 * Stand-in for the Unity engine's object model; it is not Unity, only what the project calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, copies);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component))
            {
                CopyFields(pair.Key, pair.Value, copies);
            }
            EngineLoop.Wake(copy);
            return (T)copies[original];
        }

        /// <summary>
        /// Removes the object and its children at once, and accepts only a GameObject. Unity
        /// destroys after the current Update loop, and given a component, removes just that
        /// component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var target = (GameObject)obj;
            target.transform.SetParent(null, false);
            foreach (Transform t in target.transform.GetComponentsInChildren<Transform>())
            {
                foreach (MonoBehaviour behaviour in t.gameObject.mComponents.OfType<MonoBehaviour>().Where(b => b.mAwoken))
                {
                    EngineLoop.Send(behaviour, "OnDestroy");
                }
                EngineLoop.Objects.Remove(t.gameObject);
            }
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name, source.mComponents.Select(c => c.GetType()).ToArray());
            copy.mActiveSelf = source.mActiveSelf;
            copy.transform.SetParent(parent, false);
            copies[source] = copy;
            for (int i = 0; i < source.mComponents.Count; i++)
            {
                copies[source.mComponents[i]] = copy.mComponents[i];
            }
            foreach (Transform child in source.transform.mChildren)
            {
                CopyTree(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        object value = field.GetValue(source);
                        field.SetValue(copy, value is Object o && copies.TryGetValue(o, out Object mapped) ? mapped : value);
                    }
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)AddComponent(transformType);
            foreach (Type type in components.Where(t => t != transformType))
            {
                AddComponent(type);
            }
            EngineLoop.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => mActiveSelf;

        public bool activeInHierarchy => mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            mActiveSelf = value;
            if (value)
            {
                EngineLoop.Wake(this);
            }
        }

        /// <summary>
        /// No Awake is called here. It waits for the next frame, SetActive(true) or Instantiate,
        /// whereas Unity calls Awake during AddComponent on an active object.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            mComponents.Add(component);
            return component;
        }

        public T GetComponent<T>() => mComponents.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool mAwoken;
        internal bool mStarted;
    }

    // position adds up the parents' local positions; rotation and scale move no child here.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = Vector3.one;

        internal List<Transform> mChildren = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => mChildren.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => mChildren[index];

        /// <summary>
        /// Finds only direct children with the exact name. Unity's Find also takes a path such as
        /// "a/b".
        /// </summary>
        public Transform Find(string name) => mChildren.FirstOrDefault(c => c.name == name);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.mChildren.Remove(this);
            parent = newParent;
            newParent?.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        /// <summary>
        /// Includes inactive children. Unity's overload without arguments skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            gameObject.mComponents.OfType<T>().Concat(mChildren.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
