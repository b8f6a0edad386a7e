/*
 * Adapts a Newtonsoft JsonSerializer to RestSharp's serializer and deserializer interfaces. It
 * writes objects to a JSON string and reads typed results from the response content.
 */
using System.IO;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace JALMERA.ServerApi.Client.Serialization
{
    public class NewtonsoftJsonSerializer : ISerializer, IDeserializer
    {
        private readonly JsonSerializer _serializer;

        public NewtonsoftJsonSerializer(JsonSerializer serializer)
        {
            _serializer = serializer;
        }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    _serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }

        public T Deserialize<T>(IRestResponse response)
        {
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        /// <summary>
        /// This is a property, not a cached field: each read builds a new serializer that leaves
        /// null properties out when writing and skips null values when reading.
        /// </summary>
        public static NewtonsoftJsonSerializer Default =>
            new NewtonsoftJsonSerializer(
                new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });

        /// <summary>
        /// RootElement, Namespace, DateFormat and ContentType are required by the RestSharp
        /// interfaces; this class does not read them.
        /// </summary>
        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string DateFormat { get; set; }

        public string ContentType { get; set; }
    }
}
