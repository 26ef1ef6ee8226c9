/*
 * Reads dongles through DongleReader, serializes them as camelCase JSON and prints it; a "--raw"
 * argument anywhere gives compact output.
 */
using LibDongle;
using System;
using System.Linq;
using System.Text.Json;

class Program
{
    static void Main(string[] args)
    {
        bool raw = args.Contains("--raw");
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = !raw
        };
        var json = JsonSerializer.Serialize(new DongleReader().ReadDongles(), options);

        if (raw)
        {
            // Raw mode drops the trailing newline as well as the indentation.
            Console.Write(json);
        }
        else
        {
            Console.WriteLine(json);
        }
    }
}
