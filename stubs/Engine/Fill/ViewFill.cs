// Stand-in for the editor's prefab wiring (no Unity API counterpart): in the editor every object
// field of a scene's or prefab's script points at an object the prefab holds. Here the start builds
// its views in code and calls ViewFill.Blanks on a built view: every serialized object field of the
// project's scripts that is still null gets a blank child object named after the field, carrying the
// field's component (fields hidden from the inspector stay null, as the editor leaves them). The view code sets only what matters (arrays, project components, values).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ViewFill
    {
        private static readonly Assembly _stubs = typeof(Object).Assembly;

        // Fills the null fields of type GameObject or a stand-in component (and of the listed project
        // component types, such as leaf controls) of every project script under root, inactive ones too.
        public static void Blanks(GameObject root, params Type[] alsoFill)
        {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (script.GetType().Assembly == _stubs) continue;
                for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f) || !Fillable(f.FieldType, alsoFill)) continue;
                        if ((Object)f.GetValue(script) != null) continue;
                        f.SetValue(script, Blank(script.transform, f.Name, f.FieldType));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            // The inspector cannot wire a hidden field, so the editor leaves it null.
            if (f.IsDefined(typeof(HideInInspector), true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static bool Fillable(Type type, Type[] alsoFill)
        {
            if (type == typeof(GameObject)) return true;
            if (!typeof(Component).IsAssignableFrom(type)) return false;
            if (type.Assembly == _stubs) return Concrete(type) != null;
            return Array.IndexOf(alsoFill, type) >= 0;
        }

        // The type itself, or for an abstract stand-in (e.g. TMP_Text) its only concrete subclass.
        private static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            List<Type> found = new List<Type>();
            foreach (Type t in type.Assembly.GetTypes())
            {
                if (!t.IsAbstract && type.IsAssignableFrom(t)) found.Add(t);
            }
            return found.Count == 1 ? found[0] : null;
        }

        private static Object Blank(Transform parent, string name, Type type)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            Component c = go.AddComponent(Concrete(type));
            // The editor's scroll view comes with its content object.
            if (c is ScrollRect scroll)
            {
                GameObject content = new GameObject("Content", typeof(RectTransform));
                content.transform.SetParent(go.transform, false);
                scroll.content = (RectTransform)content.transform;
            }
            return c;
        }
    }
}
