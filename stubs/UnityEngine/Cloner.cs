// Stands in for Unity's Object.Instantiate: deep clone of a GameObject hierarchy with all
// components and their serialized state; references inside the clone are remapped.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation, bool worldStays)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool template = parent != null && parent.gameObject.m_Scene == null;
            GameObject clone;
            PlayerLoop.Suspend++;
            if (template)
            {
                SceneRuntime.TemplateDepth++;
            }
            try
            {
                clone = CloneTree(src, map);
                clone.m_Name = src.m_Name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyComponent(c, (Component)pair.Value, map);
                    }
                }
                Transform t = clone.m_Transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                if (hasPose)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent != null ? worldStays : src.m_Transform.m_Parent != null)
                {
                    t.position = src.m_Transform.position;
                    t.rotation = src.m_Transform.rotation;
                }
            }
            finally
            {
                PlayerLoop.Suspend--;
                if (template)
                {
                    SceneRuntime.TemplateDepth--;
                }
            }
            PlayerLoop.Activate(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.m_Name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            if (src.m_Transform is RectTransform)
            {
                go.ConvertToRectTransform();
            }
            go.m_Transform.CopyPose(src.m_Transform);
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component nc = (Component)Serializer.CreateInstance(c.GetType());
                go.AttachComponent(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.m_Transform.SetParent(go.m_Transform, false);
            }
            return go;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb)
            {
                ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            }
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            CopyFields(src, dst, map, 0);
            Serializer.AfterDeserialize(dst);
        }

        private static Object CloneAsset(Object original)
        {
            Object clone = (Object)Serializer.CreateInstance(original.GetType());
            CopyFields(original, clone, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
            clone.m_Name = original.name + "(Clone)";
            if (clone is ScriptableObject so)
            {
                Serializer.AfterDeserialize(so);
                PlayerLoop.AwakeAsset(so);
            }
            return clone;
        }

        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>Game classes: serialized fields only (as Unity). Stand-in classes: their whole state, minus delegates.</summary>
        private static List<FieldInfo> CopiedFields(Type t)
        {
            if (!s_Fields.TryGetValue(t, out List<FieldInfo> list))
            {
                list = Serializer.Fields(t, f => !f.IsLiteral
                    && (f.DeclaringType.Assembly == Serializer.StubAssembly ? !f.IsNotSerialized : Serializer.IsSerializedField(f))
                    && Copyable(f.FieldType));
                s_Fields[t] = list;
            }
            return list;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
            }
        }

        private static bool Copyable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object))
            {
                return false;
            }
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return Copyable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                Type def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>))
                {
                    return Copyable(t.GetGenericArguments()[0]);
                }
                // Dictionary fields count as copyable here, and CloneValue clones their values
                // while sharing their keys; Unity's serializer does not serialize Dictionary
                // fields.
                if (def == typeof(Dictionary<,>))
                {
                    return Copyable(t.GetGenericArguments()[1]);
                }
            }
            return Serializer.IsSerializableClass(t);
        }

        private static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > MaxDepth)
            {
                return v;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == Serializer.StubAssembly || t.Namespace != null && t.Namespace.StartsWith("System"))
                {
                    return v;
                }
                object copy = Activator.CreateInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                }
                return na;
            }
            if (Serializer.IsList(t))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    nl.Add(CloneValue(item, map, depth + 1));
                }
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    nd[e.Key] = CloneValue(e.Value, map, depth + 1);
                }
                return nd;
            }
            if (Serializer.IsSerializableClass(t))
            {
                (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                object inst = Serializer.CreateInstance(t);
                CopyFields(v, inst, map, depth + 1);
                Serializer.AfterDeserialize(inst);
                return inst;
            }
            return v;
        }
    }
}
