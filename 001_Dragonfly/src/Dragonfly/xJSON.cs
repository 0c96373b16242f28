/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using UTF-8 bytes
 * between strings and streams.
 */
using System.IO;
using System.Json;
using System.Text;
using System.Runtime.Serialization.Json;

namespace Dragonfly
{
  public class xJSON
  {
    public xJSON() { }

    public static string Serialize(object obj)
    {
      MemoryStream stream = new MemoryStream();
      // Uses the runtime type of obj rather than a declared type, so a null obj throws before
      // anything is written.
      DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType()); 
      serializer.WriteObject(stream, obj);

      // ToArray returns all written bytes, whatever the current stream position is.
      byte[] json = stream.ToArray();
      stream.Close();

      return Encoding.UTF8.GetString(json, 0, json.Length);
    }

    public static T Deserialize<T>(string json)
    {
      T obj = default(T);
      MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
      DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

      obj = (T)serializer.ReadObject(stream);
      stream.Close();

      return obj;
    }
    /// <summary>
    /// Closes the caller's stream after reading, so the caller cannot reuse it.
    /// </summary>
    public static T Deserialize<T>(Stream stream)
    {
      T obj = default(T);
      DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

      obj = (T)serializer.ReadObject(stream);
      stream.Close();

      return obj;
    }
  }
}
