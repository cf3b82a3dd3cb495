/*
 * Shows the recent DMS logins from ApiDmsLogin in a Radzen data grid, with the render tree built
 * in code. On initialization the component registers for login and logout events and loads the
 * list, each such event loads it again and rerenders, and Dispose unregisters. Each load merges
 * the fresh list into the existing collection by the pair of Id and Location. Matching rows are
 * updated, new ones are added and vanished ones are removed, so a row object survives across loads
 * for as long as its pair is still reported.
 */
using BRIMERIO.Application.Events;
using BRIMERIO.Application.UseCase.Dms.Login;
using BRIMERIO.Core.Domain;
using BRIMERIO.Core.Model;
using BRIMERIO.Model;
using BRIMERIO.Service;

using Radzen;
using Radzen.Blazor;

using System.Collections.ObjectModel;

using MvvmGen.Events;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ErrorOr;

namespace BRIMERIO.Components.Controls;

public class StatusDmsControl: ComponentBase, IDisposable, IEventSubscriber<ServiceLoggedInEvent>, IEventSubscriber<ServiceLoggedOutEvent>
{
    [Inject] public ApiDmsLogin? ApiDmsLogin { get; set; }
    [Inject] private IEventAggregator? EventAggregator { get; set; }
    [Inject] private ILogger<StatusDmsControl>? Logger { get; set; }

    #region Variables

    /// <summary>
    /// Rows are identified by Id together with Location, never by Id alone.
    /// </summary>
    private ObservableCollection<LoginViewModel> DmsLogins { get; } = [];

    #endregion

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = default!;

    public void Dispose()
    {
        Logger?.LogTrace("-");
        EventAggregator?.UnregisterSubscriber(this);
    }

    /// <summary>
    /// This is async void because the event interface returns void, so nothing is returned to the
    /// publisher. The publisher may raise it on any thread: the reload and the rerender run on the
    /// renderer's dispatcher, and a failed reload is logged and leaves the rows as they were.
    /// </summary>
    public async void OnEvent(ServiceLoggedInEvent eventData)
    {
        try
        {
            await InvokeAsync(UpdateApiLogins);
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception e)
        {
            Logger?.LogError(e, "reloading the logins failed");
        }
    }

    /// <summary>
    /// A logout triggers the same full reload as a login, so both events end in the same merged
    /// list.
    /// </summary>
    public async void OnEvent(ServiceLoggedOutEvent eventData)
    {
        try
        {
            await InvokeAsync(UpdateApiLogins);
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception e)
        {
            Logger?.LogError(e, "reloading the logins failed");
        }
    }

    protected override async Task OnInitializedAsync()
    {
        EventAggregator?.RegisterSubscriber(this);
        await UpdateApiLogins();
    }

    private async Task UpdateApiLogins()
    {
        // Without an injected ApiDmsLogin the rows are left unchanged.
        if (ApiDmsLogin is not null)
        {
            // Materialized once because the removal pass below searches it again for every
            // existing row.
            var logins = (await ApiDmsLogin.GetLastLogins()).Select(l => new LoginViewModel(l)).ToArray();

            foreach (var login in logins)
            {
                // Both parts of the key must match, so the same Id at two locations gives two
                // separate rows.
                var existingLogin = DmsLogins.FirstOrDefault(l => l.Id == login.Id &&
                                                                  l.Location == login.Location);

                if (existingLogin is not null)
                {
                    // The existing row object stays in the collection and receives the fresh data
                    // through Update, rather than being replaced.
                    existingLogin.Update(login);
                }
                else
                {
                    DmsLogins.Add(login);
                }
            }

            // Iterating a snapshot allows Remove inside the loop. Example: existing rows (A, loc1)
            // and (B, loc1) merged with fresh (B, loc1) and (C, loc2) update B, add C and remove
            // A, leaving B and C. An empty fresh list removes every row.
            foreach (var login in DmsLogins.ToArray())
            {
                var logged = logins.FirstOrDefault(l => l.Location == login.Location &&
                                                        l.Id == login.Id);

                if (logged is null)
                    DmsLogins.Remove(login);
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h5");
        builder.AddContent(1, Localizer.Get("ConnectedDms"));
        builder.CloseElement();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container border border-primary bg-light p-0");

        builder.OpenElement(4, "p");
        builder.AddAttribute(5, "class", "p-1 rz-color-base-800");
        builder.AddContent(6, Localizer.Get("ConnectedDmsInfo"));
        builder.CloseElement();

        builder.OpenComponent<RadzenDataGrid<LoginViewModel>>(7);
        builder.AddAttribute(8, "Data", (IEnumerable<LoginViewModel>)DmsLogins);
        builder.AddAttribute(9, "GridLines", DataGridGridLines.Horizontal);
        builder.AddAttribute(10, "AllowSorting", true);
        // An empty paragraph replaces the grid's default text for an empty list.
        builder.AddAttribute(11, "EmptyTemplate", (RenderFragment)(empty => empty.AddMarkupContent(0, "<p></p>")));
        builder.AddAttribute(12, "Columns", (RenderFragment)(columns =>
        {
            AddColumn(columns, 0, "Id", "LoginID");
            AddColumn(columns, 1, "Location", "LoginLocation");
            AddColumn(columns, 2, "IPAddress", "LoginIPAddress");
            AddColumn(columns, 3, "LastModified", "LoginLastSeen");
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void AddColumn(RenderTreeBuilder builder, int sequence, string property, string titleKey)
    {
        // The region lets each column reuse inner sequence numbers 0 to 3.
        builder.OpenRegion(sequence);
        builder.OpenComponent<RadzenDataGridColumn<LoginViewModel>>(0);
        builder.AddAttribute(1, "Property", property);
        // Title carries the same localized text that the header template shows in bold.
        builder.AddAttribute(2, "Title", Localizer.Get(titleKey));
        builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(0, "strong");
            header.AddContent(1, Localizer.Get(titleKey));
            header.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
