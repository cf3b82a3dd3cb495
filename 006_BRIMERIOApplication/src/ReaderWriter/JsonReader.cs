using System.Text.Json;

namespace BRIMERIO.Application.ReaderWriter;

public static class JsonReader<T> where T : new()
{
    /// <summary>
    /// Reads a JSON file, property names matched without regard to case. A file that does not
    /// exist yet (first start) reads as the defaults of a new T.
    /// </summary>
    public static T ReadFromFile(string fileName)
    {
        if (!File.Exists(fileName))
            return new T();

        using var stream = File.OpenRead(fileName);
        return JsonSerializer.Deserialize<T>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new T();
    }
}
