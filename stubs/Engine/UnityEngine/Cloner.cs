// Part of the UnityEngine stand-in's Object.Instantiate (no Unity counterpart): copies an object, its
// components and children. Fields copied: for the project's scripts, public or [SerializeField] ones
// (not [NonSerialized], static, const or readonly); for this assembly's stand-in types, every instance
// field not [NonSerialized]. References to objects inside the copied hierarchy point to the copies;
// arrays, lists and serializable class instances are deep-copied by the same rule; delegates are not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

internal static class Cloner
{
    private static readonly Assembly _stubs = typeof(Object).Assembly;
    private static readonly object Skip = new object();
    private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

    internal static Object Clone(Object original, Transform parent, bool worldStays)
    {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject src = original as GameObject ?? (original as Component)?._gameObject;
        if ((object)src == null)
        {
            // An asset such as a Sprite or Material.
            Object copy = (Object)NewInstance(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, map);
            copy._name = original._name + "(Clone)";
            return copy;
        }
        GameObject root;
        EngineHost.Suspend();
        try
        {
            root = CopyStructure(src, map);
            root._name = src._name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            }
            Transform rt = root._transform;
            Vector3 worldPos = src._transform.position;
            Quaternion worldRot = src._transform.rotation;
            if (parent)
            {
                rt._parent = parent;
                parent._children.Add(rt);
            }
            if (worldStays || !parent)
            {
                rt.rotation = worldRot;
                rt.position = worldPos;
            }
        }
        finally
        {
            EngineHost.Resume();
        }
        EngineHost.Refresh(root);
        return original is Component ? (Object)map[original] : root;
    }

    private static GameObject CopyStructure(GameObject src, Dictionary<object, object> map)
    {
        GameObject go = new GameObject(true) { _name = src._name, _activeSelf = src._activeSelf, _tag = src._tag };
        map[src] = go;
        foreach (Component c in src._components)
        {
            if (c._destroyed) continue;
            Component copy = (Component)NewInstance(c.GetType());
            if (copy is Transform t) go.SetTransform(t);
            else
            {
                copy._gameObject = go;
                go._components.Add(copy);
            }
            if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
            map[c] = copy;
        }
        foreach (Transform child in src._transform._children)
        {
            if (child._destroyed) continue;
            GameObject cg = CopyStructure(child._gameObject, map);
            cg._transform._parent = go._transform;
            go._transform._children.Add(cg._transform);
        }
        return go;
    }

    private static object NewInstance(Type type)
    {
        ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (ctor != null) return ctor.Invoke(null);
        object o = RuntimeHelpers.GetUninitializedObject(type);
        (o as Object)?.AssignId();
        return o;
    }

    private static FieldInfo[] FieldsOf(Type type)
    {
        if (_fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
        List<FieldInfo> list = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsNotSerialized) continue;
                if (t.Assembly == _stubs || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))) list.Add(f);
            }
        }
        return _fields[type] = list.ToArray();
    }

    private static void CopyFields(object src, object dst, Dictionary<object, object> map)
    {
        foreach (FieldInfo f in FieldsOf(src.GetType()))
        {
            object v = CopyValue(f.GetValue(src), f.DeclaringType.Assembly == _stubs, map);
            if (v != Skip) f.SetValue(dst, v);
        }
    }

    private static object CopyValue(object value, bool stubsRule, Dictionary<object, object> map)
    {
        // A null field stays null in the copy, even when its type is a serializable class; Unity
        // fills such a field with a new instance.
        if (value == null) return null;
        Type vt = value.GetType();
        // A decimal value is copied here, though Unity does not serialize that type.
        if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal || value is Object && !map.ContainsKey(value)) return value;
        if (value is Delegate) return Skip;
        // Every field of any struct is kept, private or public, with or without [Serializable];
        // Unity copies only the struct fields it would serialize.
        if (vt.IsValueType)
        {
            // A boxed struct is already a copy; deep-copy what it refers to.
            foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType.IsPrimitive) continue;
                object fv = CopyValue(f.GetValue(value), stubsRule, map);
                f.SetValue(value, fv == Skip ? null : fv);
            }
            return value;
        }
        if (map.TryGetValue(value, out object mapped)) return mapped;
        if (value is Array arr && arr.Rank == 1)
        {
            Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
            map[value] = copy;
            for (int i = 0; i < arr.Length; i++) copy.SetValue(Unskip(CopyValue(arr.GetValue(i), stubsRule, map)), i);
            return copy;
        }
        if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList copy = (IList)Activator.CreateInstance(vt);
            map[value] = copy;
            foreach (object item in (IList)value) copy.Add(Unskip(CopyValue(item, stubsRule, map)));
            return copy;
        }
        if (value is IDictionary dict && stubsRule)
        {
            IDictionary copy = (IDictionary)Activator.CreateInstance(vt);
            map[value] = copy;
            foreach (DictionaryEntry e in dict) copy[e.Key] = Unskip(CopyValue(e.Value, true, map));
            return copy;
        }
        if (vt.IsSerializable && vt.Namespace?.StartsWith("System") != true)
        {
            object copy = NewInstance(vt);
            // The map gives each source instance a single copy, so two fields sharing one instance
            // still share one copy; Unity serializes such classes by value, giving each field its
            // own copy.
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }
        // Something Unity would not serialize: a stand-in keeps the reference, a script does not.
        return stubsRule ? value : Skip;
    }

    private static object Unskip(object v) => v == Skip ? null : v;
}
