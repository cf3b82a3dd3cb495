namespace BRIMERIO.PublicModels.Response;

/// <summary>
/// Error body of the REST API. Positional record, so callers pass status and message in this order;
/// Validation stays null unless the caller hands over the model-state messages.
/// </summary>
/// <param name="Status">HTTP status code the body describes.</param>
/// <param name="Message">Text for the caller.</param>
/// <param name="Validation">Field name to validation message, only for invalid requests.</param>
public record ErrorDetails(int Status, string Message, IDictionary<string, string>? Validation = null);
