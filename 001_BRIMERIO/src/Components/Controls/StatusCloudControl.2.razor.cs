/*
 * Shows the cloud APIs from the injected connector in a Radzen data grid, with the render tree
 * built in code rather than in markup. On initialization the component registers with the event
 * aggregator and loads the list, each CloudStateChangeEvent loads it again, and Dispose
 * unregisters. Each loaded entry becomes a CloudApiModel in an observable collection that the grid
 * reads as its Data. ShowFullInfo chooses between a seven-column layout with links and a delete
 * button and a three-column summary. A delete click only hands the row's Id to the parent through
 * OnDelete.
 */
using BRIMERIO.Application.Events;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Core.Model;
using BRIMERIO.Model;
using BRIMERIO.Service;

using Radzen;
using Radzen.Blazor;

using System.Collections.ObjectModel;

using MvvmGen.Events;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ErrorOr;

namespace BRIMERIO.Components.Controls;

public class StatusCloudControl: ComponentBase, IDisposable, IEventSubscriber<CloudStateChangeEvent>
{
    [Inject] public ICloudConnector? CloudConnector { get; set; }
    [Inject] private IEventAggregator? EventAggregator { get; set; }
    [Inject] private ILogger<StatusCloudControl>? Logger { get; set; }

    #region Variables

    /// <summary>
    /// Cleared and refilled in place on every load, so the grid keeps the same collection instance
    /// it was given as Data.
    /// </summary>
    private readonly ObservableCollection<CloudApiModel> _cloudApis = [];

    #endregion

    /// <summary>
    /// Receives the Id of the row whose trash button was clicked; this component removes nothing
    /// itself.
    /// </summary>
    [Parameter] public EventCallback<string> OnDelete { get; set; }
    [Parameter] public bool ShowFullInfo { get; set; } = false;

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = default!;

    public void Dispose()
    {
        Logger?.LogTrace("-");
        EventAggregator?.UnregisterSubscriber(this);
    }

    /// <summary>
    /// async void because the event interface returns void, so nothing is returned to the
    /// publisher.
    /// </summary>
    public async void OnEvent(CloudStateChangeEvent eventData)
    {
        Logger?.LogDebug("++");
        await UpdateCloud();
    }

    protected override async Task OnInitializedAsync()
    {
        // Registered here and unregistered in Dispose; between the two the aggregator can call
        // OnEvent.
        EventAggregator?.RegisterSubscriber(this);
        await UpdateCloud();
    }

    private async Task DeleteCloudAsync(string id)
    {
        await OnDelete.InvokeAsync(id);
    }

    private async Task UpdateCloud()
    {
        // Without an injected connector the rows stay as they were, which is empty on the first
        // load.
        if (CloudConnector is not null)
        {
            // Materialized once so the count can be logged and the same items then copied into the
            // collection.
            var cloudApis = (await CloudConnector.GetCloudApis()).ToArray();

            Logger?.LogTrace("{num} items", cloudApis.Length);

            // Clearing before adding replaces every row, so an empty result leaves the grid empty.
            _cloudApis.Clear();
            foreach (var cloudApi in cloudApis)
                _cloudApis.Add(CloudApiModel.FromCloudApi(cloudApi));
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h5");
        builder.AddContent(1, Localizer.Get("ConnectedCloudServices"));
        builder.CloseElement();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container border border-primary bg-light p-0");

        builder.OpenElement(4, "p");
        builder.AddAttribute(5, "class", "p-1 rz-color-base-800");
        builder.AddContent(6, Localizer.Get("ConnectedCloudServicesInfo"));
        builder.CloseElement();

        builder.OpenComponent<RadzenDataGrid<CloudApiModel>>(7);
        builder.AddAttribute(8, "Data", (IEnumerable<CloudApiModel>)_cloudApis);
        builder.AddAttribute(9, "GridLines", DataGridGridLines.Horizontal);
        builder.AddAttribute(10, "AllowSorting", true);
        builder.AddAttribute(11, "AllowColumnResize", true);
        builder.AddAttribute(12, "AllowAlternatingRows", true);
        // An empty paragraph replaces the grid's default text for an empty list.
        builder.AddAttribute(13, "EmptyTemplate", (RenderFragment)(empty => empty.AddMarkupContent(0, "<p></p>")));
        builder.AddAttribute(14, "Columns", (RenderFragment)RenderColumns);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderColumns(RenderTreeBuilder builder)
    {
        // The full layout uses sequences 0 to 6 and the summary 7 to 9, so when ShowFullInfo
        // changes the diff sees different regions instead of matching unrelated columns.
        if (ShowFullInfo)
        {
            AddColumn(builder, 0, "Status", "12%", "Status", StatusTemplate);
            AddColumn(builder, 1, "Name", "15%", "Name");
            AddColumn(builder, 2, "Version", "7%", "Version");
            // A null width leaves these link columns without a fixed size, and the template shows
            // the value as a link.
            AddColumn(builder, 3, "Hotline", null, "CloudHotline", cloud => LinkTemplate(cloud.Hotline));
            AddColumn(builder, 4, "PrivacyPolicy", null, "CloudPrivacyPolicy", cloud => LinkTemplate(cloud.PrivacyPolicy));
            AddColumn(builder, 5, "ModeDescription", "18%", "Mode");
            // With no Property and no header, this column holds only the delete button and is not
            // bound to a field.
            AddColumn(builder, 6, null, "7%", null, DeleteTemplate);
            return;
        }

        AddColumn(builder, 7, "Status", null, "Status", StatusTemplate);
        AddColumn(builder, 8, "Name", null, "Name");
        AddColumn(builder, 9, "ModeDescription", null, "Mode");
    }

    private void AddColumn(RenderTreeBuilder builder, int sequence, string? property, string? width, string? headerKey,
        RenderFragment<CloudApiModel>? template = null)
    {
        // The region lets every column reuse sequence numbers 0 to 4. Attributes for null
        // arguments are left out, so Radzen keeps its own defaults for them.
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenDataGridColumn<CloudApiModel>>(0);
        if (property is not null)
            builder.AddAttribute(1, "Property", property);
        if (width is not null)
            builder.AddAttribute(2, "Width", width);
        if (headerKey is not null)
            builder.AddAttribute(3, "HeaderTemplate", Header(headerKey));
        if (template is not null)
            builder.AddAttribute(4, "Template", template);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private RenderFragment Header(string key) => header =>
    {
        header.OpenElement(0, "strong");
        header.AddContent(1, Localizer.Get(key));
        header.CloseElement();
    };

    private RenderFragment StatusTemplate(CloudApiModel cloud) => status =>
    {
        // StatusIcon is written as raw markup through MarkupString, while StatusInfo is added as
        // encoded text.
        status.AddContent(0, (MarkupString)cloud.StatusIcon);
        status.AddContent(1, " ");
        status.AddContent(2, cloud.StatusInfo);
    };

    private static RenderFragment LinkTemplate(string url) => link =>
    {
        // A value that fails the check is shown as plain text. For example, a bare host name
        // without a scheme is not an absolute URI, so it is shown as text rather than as a link.
        if (!IsLinkableUrl(url))
        {
            link.AddContent(4, url);
            return;
        }

        link.OpenElement(0, "a");
        link.AddAttribute(1, "href", url);
        // The link opens in a new browser tab.
        link.AddAttribute(2, "target", "_blank");
        link.AddContent(3, url);
        link.CloseElement();
    };

    /// <summary>
    /// Only absolute URIs with an http, https, mailto or tel scheme become links; a null value
    /// fails TryCreate.
    /// </summary>
    private static bool IsLinkableUrl(string? url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ||
         uri.Scheme == Uri.UriSchemeMailto || uri.Scheme == "tel");

    private RenderFragment DeleteTemplate(CloudApiModel cloud) => button =>
    {
        button.OpenElement(0, "button");
        button.AddAttribute(1, "type", "submit");
        button.AddAttribute(2, "class", "btn btn-link");
        // The lambda captures this row's model, so each button reports its own Id. Because this
        // component is the receiver, it rerenders after the callback.
        button.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteCloudAsync(cloud.Id)));
        button.AddMarkupContent(4, "<i class=\"bi bi-trash-fill\"></i>");
        button.CloseElement();
    };
}
