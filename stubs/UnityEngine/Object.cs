// Stand-in for the Unity engine's Object: the base of every engine object, with null-like
// comparison once destroyed, Instantiate (hierarchy copy with reference remapping), Destroy,
// DestroyImmediate and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// Equals here is plain reference identity, so a destroyed object is not equal to null. In
        /// Unity, Equals compares as the == operator does, so a destroyed object there equals null.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// This gives only the name, while Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyNow();
            }
            else if (obj is Component c)
            {
                c.DestroyNow();
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>Keeps the root of the object's hierarchy through scene loads.</summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, position, rotation, parent);
        }

        /// <summary>
        /// Copies the object's hierarchy: every child object and every component, with the
        /// serialized fields copied and references into the copied hierarchy pointing at the
        /// copies. The copy's components wake only once the whole copy is built.
        /// </summary>
        static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // This stub instantiates only game objects and components and throws for anything
            // else, while Unity can instantiate any Object, ScriptableObjects and assets included.
            if (source == null)
            {
                throw new ArgumentException("Only game objects and components can be instantiated.");
            }
            var map = new Dictionary<Object, Object>();
            // Built inactive so that nothing wakes before all fields are in place.
            GameObject copy = CopyObjects(source, map, null);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            foreach (var pair in map)
            {
                if (pair.Value is GameObject go)
                {
                    go.building = false;
                }
            }
            copy.Refresh();
            return original is GameObject ? copy as T : map[original] as T;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map, Transform parent)
        {
            var go = new GameObject(source.name);
            go.building = true;
            go.tag = source.tag;
            go.activeSelf = source.activeSelf;
            map[source] = go;
            if (source.transform is RectTransform && !(go.transform is RectTransform))
            {
                go.ReplaceTransform(new RectTransform());
            }
            map[source.transform] = go.transform;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AttachNew(c.GetType());
                }
            }
            if (source.transform is RectTransform)
            {
                CopyFields(source.transform, go.transform, map);
            }
            foreach (Transform child in source.transform)
            {
                CopyObjects(child.gameObject, map, go.transform);
            }
            return go;
        }

        // Fields of the bookkeeping base classes are never copied.
        static readonly Type[] bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>
        /// Copies the fields the engine would serialize: for the engine's own components every
        /// field, for script components the public or [SerializeField] fields of serializable
        /// types. Other fields keep the values their initializers gave the new component.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && Array.IndexOf(bookkeeping, t) < 0; t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((engineType && !f.IsInitOnly) || IsSerialized(f))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)))
            {
                return false;
            }
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !t.FullName.StartsWith("System.");
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy. Unity's serializer keeps no null for fields of
            // [Serializable] classes, arrays or Lists, and gives the copy a new empty value there
            // instead.
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (value is Array array)
            {
                Array a = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    a.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return a;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    l.Add(CopyValue(item, map));
                }
                return l;
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
            {
                return value;
            }
            if (IsSerializable(t))
            {
                // A [Serializable] class or struct: a new one with its serialized fields copied.
                object fresh = t.IsValueType ? Activator.CreateInstance(t)
                    : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(f) || (t.Assembly == typeof(Object).Assembly && !f.IsInitOnly))
                    {
                        f.SetValue(fresh, CopyValue(f.GetValue(value), map));
                    }
                }
                return fresh;
            }
            return value;
        }
    }
}
