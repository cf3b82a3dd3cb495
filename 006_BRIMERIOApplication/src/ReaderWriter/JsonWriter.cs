using System.Text.Json;

namespace BRIMERIO.Application.ReaderWriter;

public static class JsonWriter<T>
{
    /// <summary>
    /// Writes the value as indented camel-case JSON, replacing the file. The runtime type is
    /// written, so an interface-typed value keeps all its properties.
    /// </summary>
    public static async Task WriteToFileCamelCaseAsync(T value, string fileName)
    {
        var options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };
        await using var stream = File.Create(fileName);
        await JsonSerializer.SerializeAsync(stream, value, value?.GetType() ?? typeof(T), options);
    }
}
