/*
 * Prints each Ethernet and Wi-Fi interface as indented JSON with camelCase property names. Main
 * hands the interface sequence to Json.NET along with two converters. IPAddressConverter writes an
 * address as its ToString text and parses it back. IPEndPointConverter writes an object with
 * Address and Port, and it passes the address back through the same serializer so that the
 * IPAddress converter handles it.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
namespace NicInfo
{
    /// <summary>
    /// General entry point for the application
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // The sequence is built with yield return, so the interfaces and registry are read
            // only when SerializeObject enumerates it.
            IEnumerable<AdvancedNetworkInterface> nics = AdvancedNetworkInterface.GetNetworkInterfaces();

            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new IPAddressConverter());
            settings.Converters.Add(new IPEndPointConverter());
            settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            settings.Formatting = Formatting.Indented;

            System.Console.WriteLine(JsonConvert.SerializeObject(nics, settings));
        }
    }

    /// <summary>
    /// For IPAddress properties
    /// </summary>
    class IPAddressConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPAddress);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Simply writes the value as a string. This will follow the ToString() output.
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // This expects a JSON string token, so the cast to string gives the text that
            // IPAddress.Parse reads.
            return IPAddress.Parse((string)reader.Value);
        }
    }

    /// <summary>
    /// For IPEndPoint properties
    /// </summary>
    class IPEndPointConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPEndPoint);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var ip = (IPEndPoint)value;
            // These key names are written exactly as given, so ReadJson must look them up by the
            // same names.
            var obj = new JObject(
                new JProperty("Address", JToken.FromObject(ip.Address, serializer)),
                new JProperty("Port", ip.Port)
            );
            obj.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            var address = obj["Address"].ToObject<IPAddress>(serializer);
            // The explicit JToken cast turns the stored number back into an int port.
            var port = (int)obj["Port"];
            return new IPEndPoint(address, port);
        }
    }
}
