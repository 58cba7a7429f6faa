/*
 * Makes a deep copy of an object graph by binary-serializing it into memory and deserializing it
 * back. Every type in the graph must be serializable.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace AutomationMachine.Data
{
    public static class ObjectCloner
    {
        public static object Clone(object obj)
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewinds the stream to its start so that Deserialize reads the bytes that were
                // just written.
                ms.Position = 0;
                return formatter.Deserialize(ms);
            }
        }
    }
}
