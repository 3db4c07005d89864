using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Util
{
    /// <summary>
    /// JSON text to and from objects, through the framework's DataContractJsonSerializer.
    /// </summary>
    public static class JSONConvert
    {
        /// <summary>
        /// Writes an object's public members as JSON; "/" comes out as "\/".
        /// </summary>
        public static string GetJson(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(obj.GetType()).WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Reads JSON text into a T; null when the text is not such JSON.
        /// </summary>
        public static T JsonDeserialize<T>(string json) where T : class
        {
            try
            {
                return (T)Read(json, new DataContractJsonSerializer(typeof(T)));
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("JSON数据转换失败：" + json + " | " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads a JSON object into a JSONObject; throws when the text is not a JSON object.
        /// </summary>
        public static JSONObject DeserializeObject(string json)
        {
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;
            return (JSONObject)Read(json, new DataContractJsonSerializer(typeof(JSONObject), settings));
        }

        private static object Read(string json, DataContractJsonSerializer serializer)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return serializer.ReadObject(stream);
            }
        }
    }

    /// <summary>
    /// The members of a JSON object by name; a name that it does not hold gives null.
    /// </summary>
    public class JSONObject : Dictionary<string, object>
    {
        public new object this[string name]
        {
            get
            {
                object value;
                TryGetValue(name, out value);
                return value;
            }
        }
    }
}
