// Stands in for Unity's serializer: fills objects from the JSON asset format by C# field name,
// builds prefab templates, gives null serialized fields their placeholder values and makes blank
// art placeholders.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;
        private const int MaxPlaceholderDepth = 4;
        private const int MaxValueDepth = 8;
        private const BindingFlags InstanceDeclared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

        // ------------------------------------------------------------------ type rules

        internal static bool IsEngineBase(Type k)
        {
            return k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour)
                || k == typeof(ScriptableObject) || k == typeof(Transform) || k == typeof(RectTransform) || k == typeof(GameObject)
                || k == typeof(object) || k == typeof(ValueType);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>Instance fields of a type that pass keep, base classes included (engine base classes excluded).</summary>
        internal static List<FieldInfo> Fields(Type t, Func<FieldInfo, bool> keep)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type k = t; k != null && !IsEngineBase(k); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(InstanceDeclared))
                {
                    if (keep(f))
                    {
                        list.Add(f);
                    }
                }
            }
            return list;
        }

        /// <summary>Serialized fields of a type, base classes included (engine base classes excluded).</summary>
        internal static List<FieldInfo> SerializedFields(Type t)
        {
            if (!s_Fields.TryGetValue(t, out List<FieldInfo> list))
            {
                list = Fields(t, IsSerializedField);
                s_Fields[t] = list;
            }
            return list;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0
                && (t.Namespace == null || !t.Namespace.StartsWith("System"))
                || t.FullName == "UnityEngine.AnimationCurve";
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Art and other engine assets: any string or a null field gives a blank instance.</summary>
        internal static bool IsArt(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
                && t.Assembly == StubAssembly && !t.IsAbstract;
        }

        internal static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        internal static Object MakeArt(Type t, string name)
        {
            Object o = (Object)CreateInstance(t);
            o.m_Name = name;
            return o;
        }

        /// <summary>A type named in data ("$type", "$prefab", "$components"): full name or simple name, from the
        /// stand-ins or an assembly built on them, deriving from baseType.</summary>
        internal static Type ResolveType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = name + "|" + baseType.FullName;
            if (s_TypesByName.TryGetValue(key, out Type found))
            {
                return found;
            }
            found = Search(name, baseType);
            if (found == null)
            {
                try
                {
                    Assembly.Load("Game");
                }
                catch (Exception)
                {
                }
                found = Search(name, baseType);
            }
            if (found != null)
            {
                s_TypesByName[key] = found;
            }
            return found;
        }

        private static Type Search(string name, Type baseType)
        {
            Type byName = null;
            string stubName = StubAssembly.GetName().Name;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != StubAssembly && !Array.Exists(a.GetReferencedAssemblies(), r => r.Name == stubName))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || !baseType.IsAssignableFrom(t))
                    {
                        continue;
                    }
                    if (t.FullName == name)
                    {
                        return t;
                    }
                    if (byName == null && t.Name == name)
                    {
                        byName = t;
                    }
                }
            }
            return byName;
        }

        internal static void AfterDeserialize(object o)
        {
            if (o is ISerializationCallbackReceiver r)
            {
                try
                {
                    r.OnAfterDeserialize();
                }
                catch (Exception e)
                {
                    PlayerLoop.ReportException(e, o as Object);
                }
            }
        }

        // ------------------------------------------------------------------ JSON

        /// <summary>Creates the (unfilled) asset a JSON file describes.</summary>
        internal static Object CreateAsset(JObject json, Type requested, string name)
        {
            if (json["$prefab"] != null)
            {
                SceneRuntime.TemplateDepth++;
                try
                {
                    return new GameObject(name);
                }
                finally
                {
                    SceneRuntime.TemplateDepth--;
                }
            }
            Type t = ResolveType((string)json["$type"], typeof(Object)) ?? requested;
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) || t == typeof(Object))
            {
                Debug.LogError("Resources: cannot tell which asset type '" + name + "' is (add \"$type\")");
                return null;
            }
            Object o = (Object)CreateInstance(t);
            o.m_Name = name;
            return o;
        }

        /// <summary>Fills an asset made by CreateAsset (prefab template or ScriptableObject).</summary>
        internal static void FillAsset(Object asset, JObject json)
        {
            if (asset is GameObject go)
            {
                BuildPrefab(go, json);
                return;
            }
            Fill(asset, json);
            FillPlaceholders(asset);
            AfterDeserialize(asset);
            if (asset is ScriptableObject so)
            {
                PlayerLoop.AwakeAsset(so);
            }
        }

        private static GameObject s_BuildingPrefab;

        private static void BuildPrefab(GameObject go, JObject json)
        {
            SceneRuntime.TemplateDepth++;
            try
            {
                Type main = ResolveType((string)json["$prefab"], typeof(Component));
                if (main == null)
                {
                    Debug.LogError("Resources: unknown $prefab type '" + json["$prefab"] + "' in " + go.name);
                    return;
                }
                Component comp = go.GetComponent(main) ?? go.AddComponent(main);
                if (json["$components"] is JArray extra)
                {
                    foreach (JToken n in extra)
                    {
                        Type ct = ResolveType((string)n, typeof(Component));
                        if (ct == null)
                        {
                            Debug.LogError("Resources: unknown component type '" + n + "' in " + go.name);
                        }
                        else if (go.GetComponent(ct) == null)
                        {
                            go.AddComponent(ct);
                        }
                    }
                }
                // "$children": child objects of the prefab, each described like a prefab.
                if (json["$children"] is JArray children)
                {
                    foreach (JToken n in children)
                    {
                        if (n is JObject cj && cj["$prefab"] != null)
                        {
                            GameObject child = (GameObject)CreateAsset(cj, typeof(GameObject), (string)cj["name"] ?? (string)cj["$prefab"]);
                            child.m_Transform.SetParent(go.m_Transform, false);
                            BuildPrefab(child, cj);
                        }
                    }
                }
                if (comp != null)
                {
                    GameObject outer = s_BuildingPrefab;
                    s_BuildingPrefab = go;
                    try
                    {
                        Fill(comp, json);
                    }
                    finally
                    {
                        s_BuildingPrefab = outer;
                    }
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    FillPlaceholders(c);
                    AfterDeserialize(c);
                }
            }
            finally
            {
                SceneRuntime.TemplateDepth--;
            }
        }

        internal static void Fill(object target, JObject json)
        {
            Type t = target.GetType();
            foreach (JProperty p in json.Properties())
            {
                if (p.Name.StartsWith("$"))
                {
                    continue;
                }
                FieldInfo f = FindField(t, p.Name);
                try
                {
                    if (f != null)
                    {
                        f.SetValue(target, Read(p.Value, f.FieldType));
                        continue;
                    }
                    PropertyInfo prop = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (prop != null && prop.CanWrite && (t.Assembly == StubAssembly || prop.Name == "name"))
                    {
                        prop.SetValue(target, Read(p.Value, prop.PropertyType));
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Resources: cannot set " + t.Name + "." + p.Name + ": " + e.Message);
                    continue;
                }
                // Unity's serializer skips data that has no matching field without any message.
                // This stub logs a warning for each such key, and also for any value that fails to
                // convert.
                Debug.LogWarning("Resources: " + t.Name + " has no serialized field '" + p.Name + "'");
            }
        }

        private static FieldInfo FindField(Type t, string name)
        {
            List<FieldInfo> fields = SerializedFields(t);
            foreach (FieldInfo f in fields)
            {
                if (f.Name == name)
                {
                    return f;
                }
            }
            foreach (FieldInfo f in fields)
            {
                foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                {
                    if (a.oldName == name)
                    {
                        return f;
                    }
                }
            }
            // Unity matches serialized names exactly or through FormerlySerializedAs. This last
            // pass also accepts a key that differs only in case, so "Speed" fills a field named
            // speed when no exact or former name matched.
            foreach (FieldInfo f in fields)
            {
                if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }

        internal static object Read(JToken tok, Type type)
        {
            if (tok == null || tok.Type == JTokenType.Null || tok.Type == JTokenType.Undefined)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return tok.Type == JTokenType.String ? (string)tok : tok.ToString(Formatting.None);
            }
            if (type.IsEnum)
            {
                return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, (long)tok);
            }
            if (type.IsPrimitive || type == typeof(decimal) || type == typeof(object))
            {
                return tok.ToObject(type);
            }
            if (type.IsArray)
            {
                Type elem = type.GetElementType();
                JArray arr = (JArray)tok;
                Array a = Array.CreateInstance(elem, arr.Count);
                for (int i = 0; i < arr.Count; i++)
                {
                    a.SetValue(Read(arr[i], elem), i);
                }
                return a;
            }
            if (IsList(type))
            {
                Type elem = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in (JArray)tok)
                {
                    list.Add(Read(item, elem));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ReadReference(tok, type);
            }
            if (tok is JObject jo)
            {
                Type actual = ResolveType((string)jo["$type"], type) ?? type;
                if (actual.IsAbstract || actual.IsInterface)
                {
                    Debug.LogWarning("Resources: abstract type " + actual.Name + " needs \"$type\"");
                    return null;
                }
                object inst = CreateInstance(actual);
                Fill(inst, jo);
                if (!actual.IsValueType)
                {
                    AfterDeserialize(inst);
                }
                return inst;
            }
            return tok.ToObject(type);
        }

        private static object ReadReference(JToken tok, Type type)
        {
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (tok.Type == JTokenType.String)
            {
                string path = (string)tok;
                if (path.Length == 0)
                {
                    return null;
                }
                Object asset = Resources.LoadAsset(path, prefab ? typeof(GameObject) : type);
                if (prefab)
                {
                    if (asset is GameObject go)
                    {
                        return type == typeof(GameObject) ? go : (object)go.GetComponent(type) ?? Missing(type, path);
                    }
                    return Missing(type, path);
                }
                if (asset != null && type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                // A path with no matching asset of this type still yields a blank art object named
                // after its last segment, so "ui/icons/star" gives one named "star". Unity
                // resolves a missing reference to null.
                return IsArt(type) ? MakeArt(type, path.Substring(path.LastIndexOf('/') + 1)) : Missing(type, path);
            }
            if (tok is JObject jo)
            {
                string name = (string)jo["name"] ?? type.Name;
                Object asset = CreateAsset(jo, type, name);
                // A "$prefab" object inside a prefab file is a child object of the prefab being built.
                if (asset is GameObject child && s_BuildingPrefab != null)
                {
                    child.m_Transform.SetParent(s_BuildingPrefab.m_Transform, false);
                }
                if (asset != null)
                {
                    FillAsset(asset, jo);
                }
                if (prefab && asset is GameObject go)
                {
                    return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
                }
                return asset;
            }
            return Missing(type, tok.ToString());
        }

        private static object Missing(Type type, string path)
        {
            Debug.LogWarning("Resources: no " + type.Name + " at '" + path + "'");
            return null;
        }

        // ------------------------------------------------------------------ placeholders

        /// <summary>Gives the null serialized fields of a component or asset their placeholder values.</summary>
        internal static void FillPlaceholders(Object target)
        {
            GameObject owner = (target as Component)?.m_GameObject;
            FillNulls(target, owner, 0, 0, new List<Type> { target.GetType() });
        }

        private static void FillNulls(object obj, GameObject owner, int depth, int valueDepth, List<Type> chain)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == StubAssembly)
                {
                    continue;
                }
                object v = f.GetValue(obj);
                Type ft = f.FieldType;
                if (v == null)
                {
                    object created = RequiredOnOwner(obj, ft, owner) ?? MakeDefault(ft, f.Name, owner, depth, valueDepth, chain);
                    if (created != null)
                    {
                        f.SetValue(obj, created);
                    }
                }
                else if (valueDepth < MaxValueDepth && !(v is Object))
                {
                    if (IsSerializableClass(v.GetType()) && v.GetType().Assembly != StubAssembly)
                    {
                        FillNulls(v, owner, depth, valueDepth + 1, chain);
                    }
                    else if (v is IList list && !(v is string))
                    {
                        foreach (object item in list)
                        {
                            if (item != null && !(item is Object) && IsSerializableClass(item.GetType()) && item.GetType().Assembly != StubAssembly)
                            {
                                FillNulls(item, owner, depth, valueDepth + 1, chain);
                            }
                        }
                    }
                }
            }
        }

        private static object MakeDefault(Type ft, string fieldName, GameObject owner, int depth, int valueDepth, List<Type> chain)
        {
            if (ft == typeof(string))
            {
                return "";
            }
            if (ft.IsArray)
            {
                return Array.CreateInstance(ft.GetElementType(), 0);
            }
            if (IsList(ft))
            {
                return Activator.CreateInstance(ft);
            }
            // Unity leaves an unassigned GameObject or Component field null. Here the field gets a
            // newly made object carrying that component. The exceptions are when the placeholder
            // depth has reached 4, when the type is still abstract after the sole-concrete lookup,
            // or when the type is already on the chain being built, which stops loops such as a
            // component whose field refers to its own type.
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                ft = SoleConcreteStubType(ft);
                if (depth >= MaxPlaceholderDepth || ft.IsAbstract || chain.Contains(ft))
                {
                    return null;
                }
                return MakePlaceholderObject(ft, fieldName, owner, depth, chain);
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                // An unassigned art asset field is null in Unity. Here it becomes a blank instance
                // named after the field.
                if (IsArt(ft))
                {
                    return MakeArt(ft, fieldName);
                }
                // Unity leaves an unassigned ScriptableObject field null. Here a fresh one is made
                // and its own null fields are filled one placeholder level deeper. It then gets
                // its deserialize callback and Awake, as a loaded asset would.
                if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract && depth < MaxPlaceholderDepth && !chain.Contains(ft))
                {
                    ScriptableObject so = (ScriptableObject)CreateInstance(ft);
                    so.m_Name = fieldName;
                    List<Type> sub = new List<Type>(chain) { ft };
                    FillNulls(so, null, depth + 1, 0, sub);
                    AfterDeserialize(so);
                    PlayerLoop.AwakeAsset(so);
                    return so;
                }
                return null;
            }
            if (IsSerializableClass(ft) && valueDepth < MaxValueDepth)
            {
                object inst = CreateInstance(ft);
                if (ft.Assembly != StubAssembly)
                {
                    FillNulls(inst, owner, depth, valueDepth + 1, chain);
                }
                AfterDeserialize(inst);
                return inst;
            }
            return null;
        }

        /// <summary>
        /// A field of a type the component requires ([RequireComponent]) refers, as the scene wires
        /// it, to that component on the component's own object (UIButton's Button, AUIBehaviour's
        /// CanvasGroup).
        /// </summary>
        private static object RequiredOnOwner(object obj, Type ft, GameObject owner)
        {
            if (owner == null || !(obj is Component) || !typeof(Component).IsAssignableFrom(ft))
            {
                return null;
            }
            foreach (RequireComponent req in obj.GetType().GetCustomAttributes<RequireComponent>(true))
            {
                if (req.m_Type0 != null && ft.IsAssignableFrom(req.m_Type0))
                {
                    Component c = owner.GetComponent(ft);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An abstract stand-in component type with one concrete stand-in class (TMP_Text's
        /// TextMeshProUGUI) is given as that class, as a scene would hold it.
        /// </summary>
        private static Type SoleConcreteStubType(Type ft)
        {
            if (!ft.IsAbstract || ft.Assembly != StubAssembly)
            {
                return ft;
            }
            Type found = null;
            foreach (Type t in StubAssembly.GetTypes())
            {
                if (!t.IsAbstract && ft.IsAssignableFrom(t))
                {
                    if (found != null)
                    {
                        return ft;
                    }
                    found = t;
                }
            }
            return found ?? ft;
        }

        private static object MakePlaceholderObject(Type ft, string fieldName, GameObject owner, int depth, List<Type> chain)
        {
            bool template = owner == null || owner.m_Scene == null;
            if (template)
            {
                SceneRuntime.TemplateDepth++;
            }
            try
            {
                GameObject go = new GameObject(fieldName);
                if (owner != null)
                {
                    // A child of a UI object is a UI object (it has a RectTransform).
                    if (owner.m_Transform is RectTransform)
                    {
                        go.ConvertToRectTransform();
                    }
                    go.m_Transform.SetParent(owner.m_Transform, false);
                }
                object result = go;
                if (ft == typeof(Transform))
                {
                    result = go.m_Transform;
                }
                else if (ft != typeof(GameObject))
                {
                    result = go.AddComponent(ft);
                }
                List<Type> sub = new List<Type>(chain) { ft };
                foreach (Component c in go.m_Components.ToArray())
                {
                    FillNulls(c, go, depth + 1, 0, sub);
                    if (template)
                    {
                        AfterDeserialize(c);
                    }
                }
                return result;
            }
            finally
            {
                if (template)
                {
                    SceneRuntime.TemplateDepth--;
                }
            }
        }
    }
}
