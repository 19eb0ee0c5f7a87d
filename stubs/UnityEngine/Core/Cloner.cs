// Stand-in for Unity's Instantiate: deep copy of a GameObject tree with its components' fields, references inside the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly HashSet<string> sEngineFields = new HashSet<string>
        {
            "mName", "mDestroyed", "mGameObject", "mAwoken", "mStarted", "mOnEnableCalled", "mParent", "mChildren"
        };

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcComp != null)
            {
                srcGo = srcComp.mGameObject;
            }
            if (srcGo == null)
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, map);
                // The copy keeps the original's name here, while Unity's Instantiate adds
                // "(Clone)" to it, as it does for game objects.
                asset.name = original.name;
                return asset;
            }
            GameObject root = CreateTree(srcGo, map);
            root.mName = srcGo.mName + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (parent != null)
            {
                root.transform.mParent = parent;
                parent.mChildren.Add(root.transform);
            }
            ViewLoader.Rebind(root);
            if (root.activeInHierarchy)
            {
                Engine.ActiveChanged(root, true);
            }
            return srcComp != null ? (Object)map[srcComp] : root;
        }

        private static GameObject CreateTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.mName);
            go.mActiveSelf = src.mActiveSelf;
            go.mTag = src.mTag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.mGameObject = go;
                go.mComponents.Add(copy);
                map[c] = copy;
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    Engine.AddSilently(mb);
                }
            }
            foreach (Transform child in src.transform.mChildren)
            {
                GameObject childCopy = CreateTree(child.mGameObject, map);
                childCopy.transform.mParent = go.transform;
                go.transform.mChildren.Add(childCopy.transform);
            }
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                // Every instance field outside the engine's own is copied, private and
                // unserialized ones too. Unity's Instantiate copies only serialized fields and
                // leaves the others at the values the new object's own construction gives them.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type d = f.DeclaringType;
                    bool core = d == typeof(Object) || d == typeof(Component) || d == typeof(MonoBehaviour) || d == typeof(Transform);
                    if (core && sEngineFields.Contains(f.Name))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map));
                }
            }
        }

        // Copies one field value: engine references are remapped into the clone, lists and arrays and the game's
        // [Serializable] classes are copied, events and delegates keep the clone's own fresh value.
        private static object CopyValue(object value, object fresh, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Delegate || value is UnityEventBase)
            {
                // Unity copies the persistent listeners of a serialized UnityEvent into the clone,
                // while here the clone keeps the event its own constructor made.
                return fresh;
            }
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), null, map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, null, map));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return fresh ?? value;
        }
    }
}
