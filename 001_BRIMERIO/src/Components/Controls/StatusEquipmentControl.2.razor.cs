/*
 * Keeps a list of equipment logins in step with ApiEquipmentLogin.GetLastLogins. The list is
 * loaded once during initialization and reloaded after each login or logout event from the event
 * aggregator. The subscription is registered in OnInitializedAsync and removed in Dispose. Each
 * reload merges into one observable collection, matching rows by Id and Location, so existing view
 * models are updated in place rather than replaced.
 */
using System.Collections.ObjectModel;

using Microsoft.AspNetCore.Components;

using MvvmGen.Events;

using BRIMERIO.Application.Events;
using BRIMERIO.Application.UseCase.Equipment.Login;
using BRIMERIO.Core.Domain;
using BRIMERIO.Model;
using BRIMERIO.Service;

namespace BRIMERIO.Components.Controls;

public partial class StatusEquipmentControl : IDisposable, IEventSubscriber<ServiceLoggedInEvent>, IEventSubscriber<ServiceLoggedOutEvent>
{
    /// <summary>
    /// The rows on display; one instance is kept across reloads, and each row is identified by its
    /// (Id, Location) pair.
    /// </summary>
    private readonly ObservableCollection<LoginViewModel> _equipmentLogins = [];

    [Inject]
    private IEventAggregator EventAggregator { get; set; } = null!;

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = null!;

    [Inject]
    public ApiEquipmentLogin ApiEquipmentLogin { get; set; } = null!;

    [Inject]
    private ILogger<StatusEquipmentControl> Logger { get; set; } = null!;

    public void Dispose()
    {
        Logger?.LogTrace("-");
        EventAggregator?.UnregisterSubscriber(this);
    }

    /// <summary>
    /// Login and logout events both reload the full list rather than applying the single change.
    /// They may come on any thread: the reload and the rerender run on the renderer's dispatcher,
    /// and a failed reload is logged and leaves the rows as they were.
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
    /// Handled the same way as the login event: full reload and rerender on the dispatcher, with
    /// failures only logged.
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
        // Without the service the reload does nothing, and the current rows stay as they are.
        if (ApiEquipmentLogin == null)
        {
            return;
        }

        // Materialized once so that both passes below use the same snapshot of fetched logins.
        var loginModels = (await ApiEquipmentLogin.GetLastLogins()).Select(l => new LoginViewModel(l)).ToArray();

        foreach (var login in loginModels)
        {
            // Both Id and Location must match: a stored (5, A) is updated by a fetched (5, A),
            // while a fetched (5, B) is added as a separate row.
            var vm = _equipmentLogins.FirstOrDefault(l => l.Id == login.Id && l.Location == login.Location);
            if (vm != null)
            {
                vm.Update(login);
            }
            else
            {
                _equipmentLogins.Add(login);
            }
        }

        // Iterates over a copy because removing from the collection while enumerating it directly
        // would throw.
        foreach (var login in _equipmentLogins.ToArray())
        {
            var remoteLogin = loginModels.FirstOrDefault(l => l.Location == login.Location && l.Id == login.Id);
            if (remoteLogin == null)
            {
                _equipmentLogins.Remove(login);
            }
        }
    }
}
