// Stands in for the engine's serializer: which fields it keeps, the empty values it gives null ones, and Instantiate's deep copy.
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Recursion here stops once depth passes 7, which is shallower than Unity's serializer;
        /// Unity allows nesting up to 10 levels.
        /// </summary>
        const int MaxDepth = 7;
        static readonly System.Reflection.Assembly Stubs = typeof(Object).Assembly;

        internal static bool IsStub(Type t) => t.Assembly == Stubs;

        /// The fields declared by the game's own classes, from the class up to the engine's base classes.
        static IEnumerable<FieldInfo> UserFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && !IsStub(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags)) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsValueType && IsStub(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// Null serialized fields become empty: arrays and lists empty, strings "", events and serializable classes new.
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (var f in UserFields(target.GetType()))
            {
                if (!IsSerialized(f)) continue;
                var v = f.GetValue(target);
                var t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) v = New(t);
                    else if (t.IsClass && !typeof(Object).IsAssignableFrom(t)) v = New(t);
                    else continue;
                    f.SetValue(target, v);
                }
                if (v is UnityEventBase || typeof(Object).IsAssignableFrom(t) || t == typeof(string)) continue;
                if (t.IsClass && !t.IsArray && !IsList(t)) ApplyDefaults(v, depth + 1);
                else if (v is System.Collections.IList list)
                {
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    if (!et.IsClass || typeof(Object).IsAssignableFrom(et)) continue;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null) list[i] = et == typeof(string) ? "" : New(et);
                        if (et != typeof(string)) ApplyDefaults(list[i], depth + 1);
                    }
                }
            }
        }

        static readonly object Skip = new object();

        /// Copies the component's kept fields from the original: every field for the stand-in's own classes, the
        /// serialized ones for the game's; references into the copied hierarchy go to the copies.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                     && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool stub = IsStub(t);
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!stub && !IsSerialized(f)) continue;
                    var v = Copy(f.GetValue(src), map, stub, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, bool stub, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            if (depth > MaxDepth) return null;
            // A UnityEvent is copied as a new, empty event in this stub, so Instantiate drops its
            // listeners; Unity's Instantiate clones the serialized data and keeps the original's
            // persistent listeners.
            if (v is UnityEventBase) return New(t);
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), map, stub, depth + 1); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (IsList(t) || (stub && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var n = New(t);
                if (v is System.Collections.IDictionary d)
                    foreach (System.Collections.DictionaryEntry e in d) ((System.Collections.IDictionary)n)[Copy(e.Key, map, stub, depth + 1)] = Unskip(Copy(e.Value, map, stub, depth + 1));
                else
                    foreach (var e in (System.Collections.IList)v) ((System.Collections.IList)n).Add(Unskip(Copy(e, map, stub, depth + 1)));
                return n;
            }
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))
            {
                if (t.IsValueType && IsStub(t) && t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => f.FieldType.IsPrimitive)) return v;
                var n = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
                for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Flags))
                    {
                        if (f.IsStatic || f.IsLiteral) continue;
                        if (!stub && !IsStub(bt) && !IsSerialized(f)) continue;
                        var e = Copy(f.GetValue(v), map, stub, depth + 1);
                        if (e != Skip) f.SetValue(n, e);
                    }
                return n;
            }
            return stub ? v : null;
        }

        static object Unskip(object v) => v == Skip ? null : v;
    }
}
