/*
 * A Swashbuckle operation filter that makes an operation's request-body content types follow the
 * [Consumes] attributes on the action and its declaring type. An existing body keeps only the
 * listed media types, with their schemas, and gains empty entries for listed types it lacks. A
 * body with null Content is left as it is, and an operation without a body gets a new one holding
 * an empty entry per type.
 */
namespace BRIMERIO.Services.Swagger;

using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

public class ConsumesOperationFilter : IOperationFilter
{
	public void Apply(OpenApiOperation operation, OperationFilterContext context)
	{
		if (context.MethodInfo.DeclaringType == null)
		{
			return;
		}

		var consumesAttributes = context.MethodInfo.GetCustomAttributes(true)
										.OfType<ConsumesAttribute>()
										.Concat(context.MethodInfo.DeclaringType.GetCustomAttributes(true).OfType<ConsumesAttribute>())
										.ToList();

		if (!consumesAttributes.Any())
		{
			return;
		}

		// Method attributes come first, and Distinct drops types repeated across method and class.
		var contentTypes = consumesAttributes.SelectMany(attr => attr.ContentTypes).Distinct().ToList();
		if (!contentTypes.Any())
		{
			return;
		}

		if (operation.RequestBody != null)
		{
			if (operation.RequestBody.Content != null)
			{
				// For example, content of application/json and text/plain with Consumes of
				// multipart/form-data and application/json ends with application/json, kept as it
				// was, plus an empty multipart/form-data.
				var existingContent = operation.RequestBody.Content.Where(c => contentTypes.Contains(c.Key)).ToDictionary(c => c.Key, c => c.Value);

				foreach (var contentType in contentTypes)
				{
					if (!existingContent.ContainsKey(contentType))
					{
						existingContent[contentType] = new OpenApiMediaType();
					}
				}

				operation.RequestBody.Content.Clear();
				foreach (var content in existingContent)
				{
					operation.RequestBody.Content[content.Key] = content.Value;
				}
			}
		}
		else
		{
			var requestBody = new OpenApiRequestBody();
			var contentDictionary = new Dictionary<string, OpenApiMediaType>();
			foreach (var contentType in contentTypes)
			{
				if (!contentDictionary.ContainsKey(contentType))
				{
					contentDictionary[contentType] = new OpenApiMediaType();
				}
			}

			// Initialize the content property with a ConcurrentDictionary
			requestBody.Content = new ConcurrentDictionary<string, OpenApiMediaType>();

			// Add entries to the ConcurrentDictionary
			foreach (var kvp in contentDictionary)
			{
				requestBody.Content[kvp.Key] = kvp.Value;
			}

			operation.RequestBody = requestBody;
		}
	}
}
