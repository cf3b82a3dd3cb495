/*
 * Fills OpenAPI schema descriptions and examples from an XML documentation file, which is read
 * once into an XPath navigator. Apply first copies a type's summary and remarks. When the schema
 * belongs to a property or field, it then looks up that member, overwrites the description with
 * the member's own text and adds its example. Remarks are appended after two line breaks, so
 * remarks without a summary give a description that begins with those breaks.
 */
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Text.Json.Nodes;
using System.Xml.XPath;
using Microsoft.OpenApi;

namespace BRIMERIO.Swagger;

public class CustomXmlCommentsSchemaFilter : ISchemaFilter
{
    private readonly XPathNavigator _xmlNavigator;
    public CustomXmlCommentsSchemaFilter(XPathDocument xmlDoc)
    {
        _xmlNavigator = xmlDoc.CreateNavigator();
    }

    /// <summary>
    /// Member tags run after type tags, so a member summary replaces the type's description for the
    /// same schema.
    /// </summary>
    public void Apply(IOpenApiSchema schema, SchemaFilterContext context)
    {
        ApplyTypeTags(schema, context.Type);
        if (context.MemberInfo != null)
        {
            ApplyMemberTags(schema, context);
        }
    }
    private void ApplyTypeTags(IOpenApiSchema schema, Type type)
    {
        // The member ID from XmlCommentsNodeNameHelper is placed inside single quotes in the
        // query; a missing entry leaves the schema untouched.
        var typeNode = _xmlNavigator.SelectSingleNode("/doc/members/member[@name='" + XmlCommentsNodeNameHelper.GetMemberNameForType(type) + "']");
        if (typeNode == null)
        {
            return;
        }

        var summaryNode = typeNode.SelectSingleNode("summary");
        if (summaryNode != null)
        {
            schema.Description = XmlCommentsTextHelper.Humanize(summaryNode.InnerXml);
        }

        var remarksNode = typeNode.SelectSingleNode("remarks");
        if (remarksNode != null)
        {
            schema.Description += "\r\n\r\n" + XmlCommentsTextHelper.Humanize(remarksNode.InnerXml);
        }
    }
    private void ApplyMemberTags(IOpenApiSchema schema, SchemaFilterContext context)
    {
        var memberNode = _xmlNavigator.SelectSingleNode("/doc/members/member[@name='" + XmlCommentsNodeNameHelper.GetMemberNameForFieldOrProperty(context.MemberInfo) + "']");
        if (memberNode == null)
        {
            return;
        }

        var summaryNode = memberNode.SelectSingleNode("summary");
        if (summaryNode != null)
        {
            schema.Description = XmlCommentsTextHelper.Humanize(summaryNode.InnerXml);
        }

        var remarksNode = memberNode.SelectSingleNode("remarks");
        if (remarksNode != null)
        {
            schema.Description += "\r\n\r\n" + XmlCommentsTextHelper.Humanize(remarksNode.InnerXml);
        }

        var exampleNode = memberNode.SelectSingleNode("example");
        if (exampleNode != null)
        {
            string exampleNodeText;
            // The text is added as a JSON string, which is written with its own quotes, so string
            // examples keep the text as written, as other types do.
            if (schema.Type?.ToString() == "String")
            {
                exampleNodeText = exampleNode.InnerXml;
            }
            else
            {
                exampleNodeText = exampleNode.InnerXml;
            }

            // The example goes into the schema's Examples list when there is one. Otherwise it is
            // kept under an "examples" keyword, which is reset to a new array if it is missing or
            // holds anything other than an array.
            if (schema.Examples != null)
            {
                schema.Examples.Add(exampleNodeText!);
            }
            else if (schema.UnrecognizedKeywords != null)
            {
                if (!schema.UnrecognizedKeywords.TryGetValue("examples", out var examples) || examples is not JsonArray)
                {
                    schema.UnrecognizedKeywords!["examples"] = new JsonArray();
                }

                ((JsonArray)schema.UnrecognizedKeywords!["examples"]).Add(exampleNodeText);
            }
        }
    }
}
