/*
 * Sorts the OpenAPI document's paths by their route key and rebuilds the collection, so the
 * generated Swagger output lists endpoints alphabetically.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace BRIMERIO.Swagger;

public class CustomDocumentFilter : IDocumentFilter
{

    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        // OrderBy compares keys with the default culture-aware string comparer.
        var sortedPaths = swaggerDoc.Paths.OrderBy(e => e.Key);
        var sortedDictionary = new OpenApiPaths();
        foreach (var e in sortedPaths)
            sortedDictionary.Add(e.Key, e.Value);
        swaggerDoc.Paths = sortedDictionary;
    }
}
