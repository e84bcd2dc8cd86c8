// Stands in for the Unity engine: a plain replacement, written from what the scripts call, that
// lets them run. Objects, game objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything in a scene; a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Copies the original with new components of the same types and their public fields; private
        // state starts fresh and Start runs on a later frame.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            foreach (Component component in original.components)
            {
                Component made = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(made, field.GetValue(component));
                }
            }
            copy.transform.position = position;
            return copy;
        }

        // Takes effect at the end of the frame in which t seconds have passed.
        public static void Destroy(GameObject obj, float t = 0f)
        {
            Scene.doomed.Add((obj, Time.time + t));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Scene.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// An object of the running scene, or an asset (a prefab) kept out of it.
    /// </summary>
    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name, bool asset = false)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (!asset)
            {
                Scene.objects.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Scene.objects.Find(o => o.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return Scene.objects.Find(o => o.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Scene.objects.FindAll(o => o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name => gameObject.name;

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Not copied by Instantiate, whose only rotation in the scripts is Quaternion.identity.
        public Vector3 eulerAngles { get; private set; }

        public void Rotate(Vector3 axis, float angle)
        {
            eulerAngles += axis * angle;
        }
    }

    /// <summary>
    /// A script: the scene calls its Start, Update and trigger messages by name.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Scene.StartRoutine(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StartCoroutine(Repeat(GetType().GetMethod(methodName, Scene.Members), time, repeatRate));
        }

        IEnumerator Repeat(MethodInfo method, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                method.Invoke(this, null);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }
}
