// Stand-in for Unity's JsonUtility (UnityEngine): writes public and [SerializeField] fields; a
// UnityEngine Object is written as {"instanceID": n} and read back as the live object with that id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
             .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));

        public static string ToJson(object obj) => Write(obj).ToJsonString();

        public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T));

        static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
                case string or bool or int or float or double: return JsonValue.Create(value);
                // A list passed in directly becomes a JSON array here, unlike Unity's ToJson,
                // which gives "{}" for a bare list.
                case IList list: return new JsonArray(list.Cast<object>().Select(Write).ToArray());
            }
            var node = new JsonObject();
            foreach (var f in Fields(value.GetType())) node[f.Name] = Write(f.GetValue(value));
            return node;
        }

        static object Read(JsonNode node, Type type)
        {
            if (node == null) return null;
            if (typeof(Object).IsAssignableFrom(type))
                return Object.live.TryGetValue((int)node["instanceID"], out var o) && !o.destroyed ? o : null;
            if (type.IsPrimitive || type == typeof(string)) return node.Deserialize(type);
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in node.AsArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            var obj = Activator.CreateInstance(type, true);
            foreach (var f in Fields(type))
                if (node[f.Name] is JsonNode field) f.SetValue(obj, Read(field, f.FieldType));
            return obj;
        }
    }
}
