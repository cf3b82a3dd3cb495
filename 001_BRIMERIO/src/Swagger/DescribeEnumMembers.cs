using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRIMERIO.Swagger;

/// <summary>
/// DescribeEnumMembers
/// </summary>
public class DescribeEnumMembers : ISchemaFilter
{
    private readonly XDocument _xmlComments;

    /// <summary>
    /// Initializes a new instance of the <see cref="DescribeEnumMembers"/> class.
    /// </summary>
    /// <param name="argXmlComments">The XML comments.</param>
    public DescribeEnumMembers(XDocument argXmlComments)
    {
        this._xmlComments = argXmlComments;
    }

    /// <summary>
    /// Apply the schema filter.
    /// </summary>
    /// <param name="argSchema">The schema.</param>
    /// <param name="argContext">The context.</param>
    public void Apply(IOpenApiSchema argSchema, SchemaFilterContext argContext)
    {
        // Appends an HTML list of enum member names and their XML summaries to enum schemas.
        Type enumtype = argContext.Type;
        var hasRealEnumComments = false;

        if (!enumtype.IsEnum)
        {
            return;
        }

        // Skips schemas already holding the list, so a second pass over the same schema adds no
        // duplicate.
        if (argSchema.Description != null && argSchema.Description.Contains("Possible values:"))
        {
            return;
        }

        var sb = new StringBuilder(argSchema.Description);
        sb.AppendLine("<p>Possible values:</p>");
        sb.AppendLine("<ul>");

        foreach (var enumMemberName in Enum.GetNames(enumtype))
        {
            // "F:" is the XML documentation prefix for fields, which is how enum members are
            // listed; a nested type's name is joined there with a dot, not the runtime's plus.
            var fullEnumMemberName = $"F:{enumtype.FullName!.Replace('+', '.')}.{enumMemberName}";

            var enumMemberComments = 
                _xmlComments.XPathEvaluate($"normalize-space(//member[@name = '{fullEnumMemberName}']/summary/text())") as string;

            if (!string.IsNullOrEmpty(enumMemberComments))
            {
                hasRealEnumComments = true;
                // Names are lowercased in the list; members without a summary are left out.
                sb.AppendLine($"<li><b>{enumMemberName.ToLower()}</b>: {enumMemberComments}</li>");
            }
        }

        sb.AppendLine("</ul>");

        // The description is replaced only when at least one member had a summary, so an empty
        // list is never shown.
        if (hasRealEnumComments)
        {
            argSchema.Description = sb.ToString();
        }
    }
}
