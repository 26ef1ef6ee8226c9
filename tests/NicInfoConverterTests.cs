/*
 * Serialises an IPEndPoint with the converters and camelCase resolver NicInfo uses, then reads it
 * back. The expected keys stay capitalised despite the camelCase resolver.
 */
using System.Net;
using NicInfo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xunit;

namespace Tests;

public class NicInfoConverterTests
{
    [Fact]
    public void EndPointKeepsCapitalisedKeysAndReadsBack()
    {
        // The same settings NicInfo.Program.Main builds.
        var settings = new JsonSerializerSettings();
        settings.Converters.Add(new IPAddressConverter());
        settings.Converters.Add(new IPEndPointConverter());
        settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
        settings.Formatting = Formatting.Indented;
        var endPoint = new IPEndPoint(IPAddress.Parse("192.168.1.10"), 8080);

        var json = JsonConvert.SerializeObject(endPoint, settings);

        // Comparing parsed tokens rather than strings makes indentation irrelevant.
        Assert.True(JToken.DeepEquals(JObject.Parse("""{"Address": "192.168.1.10", "Port": 8080}"""), JObject.Parse(json)));
        // IPEndPoint equality compares address and port, so this checks the full round trip.
        Assert.Equal(endPoint, JsonConvert.DeserializeObject<IPEndPoint>(json, settings));
    }
}
