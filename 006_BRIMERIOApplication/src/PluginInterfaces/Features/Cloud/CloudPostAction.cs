/*
 * Immutable record grouping a cloud request with an endpoint, order number and file name, compared
 * by value.
 */
namespace BRIMERIO.Application.PluginInterfaces.Features.Cloud;

public record CloudPostAction(
    BRIMERIO.PublicModels.Cloud.Request.CloudBaseRequest CloudRequest,
    string Endpoint,
    string OrderNumber,
    string FileName
    );
