/*
 * Turns objects into bytes, Base64 strings or files with BinaryFormatter, and reads them back.
 * Every read goes through the shared formatter, whose binder allows only a set list of types and
 * throws SerializationException for any other. File writing uses a separate formatter without that
 * binder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Nest.Core.Util
{
    public static class Serializer
    {
        private static readonly IFormatter Formatter = new BinaryFormatter { Binder = new NestTypesBinder() };

        /// <summary>
        /// Binds only the types that results and buckets are made of: this library's types and
        /// their subclasses, primitives, enums, strings and the collections that hold them. Any
        /// other type in the data is refused, so the data can't make the reader create it.
        /// </summary>
        private sealed class NestTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Dictionaries serialize their comparer, and the default generic one is not public, so
            /// it is looked up by name. If that name does not resolve, the entry is null and
            /// matches nothing.
            /// </summary>
            private static readonly Type[] Collections =
            {
                typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
                Type.GetType("System.Collections.Generic.GenericEqualityComparer`1")
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // An unresolvable name gives null and is refused like a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type " + typeName + " is not read by the Serializer.");
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so int[][] recurses down to int.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                // Both the definition and every type argument must pass: List<string> is allowed,
                // while a List of a type from another assembly is refused.
                if (type.IsGenericType)
                    return (Collections.Contains(type.GetGenericTypeDefinition()) || IsOwn(type))
                           && type.GetGenericArguments().All(IsAllowed);
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
                       || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan)
                       || IsOwn(type);
            }

            private static bool IsOwn(Type type)
            {
                // Walks up the base types, so a subclass from another assembly passes when one of
                // its bases belongs to this library.
                for (; type != null; type = type.BaseType)
                    if (type.Assembly == typeof(Serializer).Assembly) return true;
                return false;
            }
        }

        /// <summary>
        /// Serializes an object to a byte array
        /// </summary>
        public static byte[] Serialize(object item)
        {
            var stream = new MemoryStream();
            Formatter.Serialize(stream, item);
            // Rewinds after writing so the reader copies the whole stream from the start.
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var data = reader.ReadBytes((int) stream.Length);

            stream.Close();
            reader.Close();

            return data;
        }

        public static object Deserialize(byte[] content)
        {
            var writeStream = new MemoryStream();
            var writer = new BinaryWriter(writeStream);
            writer.Write(content);
            // The bytes are copied into a fresh stream, which must be rewound before the formatter
            // reads it.
            writeStream.Position = 0;

            var data = Formatter.Deserialize(writeStream);

            writer.Close();
            writeStream.Close();

            return data;
        }

        public static string SerializeToString(object item)
        {
            byte[] data = Serialize(item);
            return System.Convert.ToBase64String(data);
        }

        public static object DeserializeFromString(string content)
        {
            // Malformed Base64 throws FormatException before any deserializing.
            return Deserialize(System.Convert.FromBase64String(content));
        }

        public static void SerializeToFile(string file, object item)
        {
            // FileMode.Create makes the file or overwrites an existing one.
            using (FileStream fileStream = new FileStream(file, FileMode.Create))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, item);
                fileStream.Flush();
            }
        }

        public static object DeserializeFromFile(string file)
        {
            // FileMode.Open throws when the file does not exist.
            using (FileStream fileStream = new FileStream(file, FileMode.Open))
            {
                var result = Formatter.Deserialize(fileStream);
                fileStream.Flush();
                return result;
            }
        }
    }
}
