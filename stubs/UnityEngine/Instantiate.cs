/*
 * Stand-in for UnityEngine.Object.Instantiate. A GameObject is cloned with its children and
 * components; each component's fields are copied (public and private, base types included), and a
 * reference to the original object, one of its children or one of their components is pointed at
 * the clone's counterpart; arrays, lists, UnityEvents (a new event with the same listeners) and
 * [Serializable] classes are copied as Unity's serializer does, other references are kept. The
 * clone is named "<name>(Clone)", is made in the active scene, where the original stands in the
 * world unless a parent or a place is given, and
 * wakes (Awake, OnEnable) if it is active. Instantiating a component clones its GameObject and
 * returns the matching component; any other object is copied member by member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Instantiate(Object original) { return Clone(original, null, null); }

        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, new KeyValuePair<Vector3, Quaternion>(position, rotation)); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, new KeyValuePair<Vector3, Quaternion>(position, rotation)); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object original, Transform parent, KeyValuePair<Vector3, Quaternion>? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)source == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++s_NextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var objects = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, objects, pairs);
            foreach (var p in pairs) CopyComponent(p.Key, p.Value, objects);
            clone.name = source.name + "(Clone)";
            if ((object)parent != null) clone.transform.SetParent(parent, false);
            if (pose.HasValue) clone.transform.SetPositionAndRotation(pose.Value.Key, pose.Value.Value);
            else if ((object)parent == null) clone.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
            if (clone.activeInHierarchy) Engine.ActiveChanged(clone, true);
            return (Object)objects[original];
        }

        /// <summary>Makes the objects and components of the tree, none of them awake yet.</summary>
        static GameObject CloneTree(GameObject source, Dictionary<object, object> objects, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            objects[source] = go;
            foreach (var c in source.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy = c is RectTransform ? go.AddComponentInternal(typeof(RectTransform)) : c is Transform ? go.transform : go.AddComponentInternal(c.GetType());
                objects[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in source.transform.m_Children)
            {
                var childClone = CloneTree(child.gameObject, objects, pairs);
                childClone.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childClone.transform);
            }
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> objects)
        {
            CopyFields(from, to, from.GetType(), typeof(Component), objects);
            var b = from as Behaviour;
            if ((object)b != null) ((Behaviour)to).m_Enabled = b.m_Enabled;
            var t = from as Transform;
            if ((object)t != null)
            {
                var tt = (Transform)to;
                tt.m_LocalPosition = t.m_LocalPosition;
                tt.m_LocalRotation = t.m_LocalRotation;
                tt.m_LocalScale = t.m_LocalScale;
            }
        }

        /// <summary>Copies the instance fields declared from type down to (not including) stop.</summary>
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> objects)
        {
            for (var t = type; t != null && t != stop && t != typeof(Behaviour) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(FieldFlags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), objects));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> objects)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            object mapped;
            if (objects.TryGetValue(value, out mapped)) return mapped;
            if (value is Object || value is Delegate) return value;
            var type = value.GetType();
            if (value is Events.UnityEventBase unityEvent)
            {
                var eventCopy = (Events.UnityEventBase)Activator.CreateInstance(type, true);
                eventCopy.m_Calls.AddRange(unityEvent.m_Calls);
                return eventCopy;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), objects), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, objects));
                return list;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace != null && type.Namespace.StartsWith("System")) return value;
            var instance = RuntimeHelpers.GetUninitializedObject(type);
            objects[value] = instance;
            CopyFields(value, instance, type, typeof(object), objects);
            return instance;
        }
    }
}
