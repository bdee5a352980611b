using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Nest.Core.Util
{
    public static class Serializer
    {
        private static readonly IFormatter Formatter = new BinaryFormatter();

        /// <summary>
        /// Serializes an object to a byte array
        /// </summary>
        public static byte[] Serialize(object item)
        {
            var stream = new MemoryStream();
            Formatter.Serialize(stream, item);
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
            writeStream.Position = 0;

            var data = Formatter.Deserialize(writeStream);

            writer.Close();
            writeStream.Close();

            return data;
        }

        public static string SerializeToString(object item)
        {
            byte[] data = Serialize(item);
            string base64 = System.Convert.ToBase64String(data);
            return base64;
        }

        public static object DeserializeFromString(string content)
        {
            return Deserialize(System.Convert.FromBase64String(content));
        }

        public static void SerializeToFile(string file, object item)
        {
            FileStream fileStream = new FileStream(file, FileMode.OpenOrCreate);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(fileStream, item);
            fileStream.Flush();
            fileStream.Dispose();
            fileStream.Close();
        }

        public static object DeserializeFromFile(string file)
        {
            FileStream fileStream = new FileStream(file, FileMode.OpenOrCreate);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            var result = binaryFormatter.Deserialize(fileStream);
            fileStream.Flush();
            fileStream.Dispose();
            fileStream.Close();
            return result;
        }
    }
}
