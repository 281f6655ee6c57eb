// Stand-in for UnityEditor.AssetDatabase: reads a prefab file of this stand-in's own format, one
// component a line, "TypeName field=value ...", into a GameObject named after the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // assetPath starts with "Assets/", the folder Application.dataPath names.
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            if (!assets.TryGetValue(assetPath, out Object asset))
            {
                string file = Application.dataPath + assetPath.Substring("Assets".Length);
                if (!File.Exists(file))
                {
                    return null;
                }
                GameObject go = new GameObject(Path.GetFileNameWithoutExtension(file), false);
                go.isAsset = true;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                    {
                        continue;
                    }
                    Type type = FindType(words[0]);
                    Component component = go.AddComponent(type);
                    foreach (string word in words.Skip(1))
                    {
                        string[] pair = word.Split(new[] { '=' }, 2);
                        Set(component, pair[0], pair[1]);
                    }
                }
                asset = go;
                assets[assetPath] = asset;
            }
            // Only the GameObject itself can come back, so asking for a component type gives null
            // in this stub, whereas Unity returns that component of the prefab.
            return asset as T;
        }

        private static Type FindType(string name)
        {
            Assembly.Load("Assembly-CSharp");
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidDataException("unknown component type " + name);
        }

        private static void Set(Component component, string member, string text)
        {
            Type type = component.GetType();
            FieldInfo field = type.GetField(member);
            PropertyInfo property = field == null ? type.GetProperty(member) : null;
            Type valueType = field != null ? field.FieldType : property.PropertyType;
            object value = valueType.IsEnum ? Enum.Parse(valueType, text) : Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
            if (field != null)
            {
                field.SetValue(component, value);
            }
            else
            {
                property.SetValue(component, value);
            }
        }
    }
}
