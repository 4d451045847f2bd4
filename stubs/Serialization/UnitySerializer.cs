// Replacement for UnitySerializer (Serialization.UnitySerializer): writes and reads the save files, handing on to
// Newtonsoft.Json.
//
// A file name is taken under Application.persistentDataPath. A file is JSON: { "Saved": "<UTC time>", "Data": {...} }.
// "Data" holds every instance field of the game's objects, private ones and auto-property backing fields included
// (under the property's name), but no events; a value whose type differs from the declared one (a Buff or
// Incentive subclass in a list) carries "$type" with its full type name. "Saved" orders the rotating files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Serialization
{
    public static class UnitySerializer
    {
        /// <summary>When set, each file read or written is written to the log.</summary>
        public static bool Verbose;

        private static DateTime lastSaved;

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new TypeNames(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        public static void SerializeToFile(object obj, string fileName)
        {
            DateTime saved = DateTime.UtcNow;
            if (saved <= lastSaved)
                saved = lastSaved.AddTicks(1);
            lastSaved = saved;

            string path = PathOf(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(new SaveFile { Saved = saved, Data = obj }, Settings));
            if (Verbose)
                Debug.Log("[UnitySerializer] wrote " + path);
        }

        /// <summary>The object the file holds; default (null) when the file does not exist. A broken file throws.</summary>
        public static T DeserializeFromFile<T>(string fileName)
        {
            string path = PathOf(fileName);
            if (!File.Exists(path))
            {
                if (Verbose)
                    Debug.Log("[UnitySerializer] no file " + path);
                return default(T);
            }
            return (T)Read(path).Data;
        }

        /// <summary>
        /// The object in the most recently saved of the files that read. Default (null) when none of them exists;
        /// throws when files exist but none reads.
        /// </summary>
        public static T DeserializeFromFiles<T>(List<string> fileNames)
        {
            SaveFile newest = null;
            Exception failure = null;
            foreach (string fileName in fileNames)
            {
                string path = PathOf(fileName);
                if (!File.Exists(path))
                    continue;
                try
                {
                    SaveFile file = Read(path);
                    if (newest == null || file.Saved > newest.Saved)
                        newest = file;
                }
                catch (Exception ex)
                {
                    failure = ex;
                    if (Verbose)
                        Debug.Log("[UnitySerializer] cannot read " + path + ": " + ex.Message);
                }
            }
            if (newest == null && failure != null)
                throw new IOException("None of the save files " + string.Join(", ", fileNames.ToArray()) + " reads.", failure);
            return newest == null ? default(T) : (T)newest.Data;
        }

        public static void CopySerializedFile(string source, string destination)
        {
            File.Copy(PathOf(source), PathOf(destination), true);
            if (Verbose)
                Debug.Log("[UnitySerializer] copied " + source + " to " + destination);
        }

        private static SaveFile Read(string path)
        {
            SaveFile file = JsonConvert.DeserializeObject<SaveFile>(File.ReadAllText(path), Settings);
            if (file == null)
                throw new IOException(path + " holds no save.");
            if (Verbose)
                Debug.Log("[UnitySerializer] read " + path + " (saved " + file.Saved.ToString("o") + ")");
            return file;
        }

        private static string PathOf(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        private class SaveFile
        {
            public DateTime Saved;
            public object Data;
        }

        /// <summary>Game types are written field by field; .NET types (collections, DateTime...) as Json.NET does.</summary>
        private class FieldsResolver : DefaultContractResolver
        {
            private static readonly Regex BackingField = new Regex("^<(.+)>k__BackingField$");

            private static bool IsFramework(Type type)
            {
                string ns = type.Namespace ?? "";
                return ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Newtonsoft.");
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (IsFramework(objectType))
                    return base.GetSerializableMembers(objectType);

                List<MemberInfo> members = new List<MemberInfo>();
                for (Type type = objectType; type != null && !IsFramework(type); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                            members.Add(field);
                    }
                }
                return members;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (IsFramework(type))
                    return base.CreateProperties(type, memberSerialization);

                // A base class's private field named like one of a subclass is told apart by its class.
                List<JsonProperty> properties = new List<JsonProperty>();
                foreach (MemberInfo member in GetSerializableMembers(type))
                {
                    JsonProperty property = CreateProperty(member, memberSerialization);
                    if (properties.Any(p => p.PropertyName == property.PropertyName))
                        property.PropertyName += "@" + member.DeclaringType.Name;
                    properties.Add(property);
                }
                return properties;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                FieldInfo field = member as FieldInfo;
                if (field != null && !IsFramework(field.DeclaringType))
                {
                    Match match = BackingField.Match(field.Name);
                    property.PropertyName = match.Success ? match.Groups[1].Value : field.Name;
                    property.Readable = true;
                    property.Writable = true;
                }
                return property;
            }
        }

        /// <summary>"$type" names a type by its full name alone, found among the loaded assemblies.</summary>
        private class TypeNames : ISerializationBinder
        {
            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }

            public Type BindToType(string assemblyName, string typeName)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(typeName);
                    if (type != null)
                        return type;
                }
                throw new JsonSerializationException("Unknown type in save file: " + typeName);
            }
        }
    }
}
