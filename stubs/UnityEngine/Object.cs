// Stand-in for the Unity engine (the host program, not to be had here): the scene objects and their
// components, with only the members that the scripts call. Coroutines run to their end at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            GameObject lOriginal = pOriginal as GameObject;
            GameObject lClone = new GameObject(lOriginal.name + "(Clone)", lOriginal.transform.GetType(), true);

            // Only new components of the same types are added, with none of their field values;
            // Unity's Instantiate copies the original's serialized fields.
            foreach (Component lComponent in lOriginal.mComponents)
            {
                if (!(lComponent is Transform))
                    lClone.AddComponent(lComponent.GetType());
            }
            return lClone as T;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject lObject in GameObject.mLiveObjects)
            {
                // Inactive objects are searched too; Unity's FindObjectOfType skips them by
                // default.
                T lComponent = lObject.GetComponent<T>();
                if (lComponent != null)
                    return lComponent;
            }
            return null;
        }

        /// <summary>
        /// Only a GameObject is accepted here; Unity also takes a component and keeps its object.
        /// </summary>
        public static void DontDestroyOnLoad(Object pTarget)
        {
            ((GameObject)pTarget).mKeptOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        // Every object of the scene, in creation order
        internal static List<GameObject> mLiveObjects = new List<GameObject>();

        internal List<Component> mComponents = new List<Component>();
        internal bool mKeptOnLoad = false;

        public GameObject(string pName) : this(pName, typeof(Transform), true)
        {
        }

        internal GameObject(string pName, Type pTransformType, bool pInScene)
        {
            name = pName;
            AddComponent(pTransformType);
            if (pInScene)
                mLiveObjects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)mComponents[0]; }
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool pValue)
        {
            activeSelf = pValue;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type pType)
        {
            Component lComponent = (Component)Activator.CreateInstance(pType, true);
            lComponent.gameObject = this;
            mComponents.Add(lComponent);

            // Start is called here, right after Awake; Unity calls it later, just before the
            // object's first Update.
            Call(lComponent, "Awake");
            if (Call(lComponent, "Start") is IEnumerator lRoutine)
                ((MonoBehaviour)lComponent).StartCoroutine(lRoutine);
            return lComponent;
        }

        private static object Call(Component pComponent, string pMethodName)
        {
            MethodInfo lMethod = pComponent.GetType().GetMethod(pMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return lMethod?.Invoke(pComponent, null);
        }

        public T GetComponent<T>()
        {
            foreach (Component lComponent in mComponents)
            {
                if (lComponent is T lFound)
                    return lFound;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // Parent rotation and scale are not applied, unlike Unity.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // The world position stays, as Unity's SetParent does by default
        public void SetParent(Transform pParent)
        {
            Vector3 lPosition = position;
            parent = pParent;
            position = lPosition;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            while (pRoutine.MoveNext())
            {
                if (pRoutine.Current is IEnumerator lNested)
                    StartCoroutine(lNested);
            }
            return new Coroutine();
        }
    }

    public class Canvas : Component
    {
    }

    public class Coroutine
    {
    }
}
