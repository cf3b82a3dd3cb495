/*
 * Backs the authorized settings page: after each render it has JavaScript attach tooltips, and on
 * save it writes the injected runtime settings to the platform settings file, then applies their
 * log level and reconfigures endpoints. A language change, found by comparing with the file's
 * previous contents, updates the culture and forces a page reload; otherwise a short-lived
 * notification is shown. Any failure while saving is only logged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Extensions;
using BRIMERIO.Helper;
using BRIMERIO.Model;
using BRIMERIO.Service;

namespace BRIMERIO.Components.Pages;

[Authorize]
[Route("/settings")]
public partial class Settings
{
    [Inject]
    private ICertificateHelper CertificateHelper { get; set; } = default!;

    [Inject]
    private ISystemPlatform SystemPlatform { get; set; } = default!;

    [Inject]
    private IRuntimeSettings RuntimeSettings { get; set; } = default!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private IJSRuntime Js { get; set; } = default!;

    [Inject]
    private ILogger<Settings> Logger { get; set; } = default!;

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = default!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // firstRender is ignored, so tooltips are attached again after every render.
        await Js.InvokeVoidAsync("addTooltips");
    }

    private async Task SaveSettingsAsync()
    {
        Logger.LogInformation("saving settings");
        try
        {
            // The file must be read before the write below, or the comparison would always see the
            // just-saved language and never detect a change.
            var currentSettings = JsonReader<RuntimeSettings>.ReadFromFile(SystemPlatform.SettingsFile);
            var languageHasChanged = RuntimeSettings.Language != currentSettings.Language;

            await JsonWriter<IRuntimeSettings>.WriteToFileCamelCaseAsync(RuntimeSettings,
                SystemPlatform.SettingsFile);
            NLogLoggerExtension.UpdateLogLevel(NLogLoggerExtension.FromString(RuntimeSettings.LogLevel));
            await CertificateHelper.ConfigureEndpoints();

            if (languageHasChanged)
            {
                CultureExtension.UpdateCulture(RuntimeSettings.Language);
                // Forcing a full reload makes the page render again under the new culture, so no
                // save notification is needed.
                NavigationManager.Refresh(true);
            }
            else
            {
                await ShowSaveNotification();
            }
        }
        catch (Exception exception)
        {
            // Only the exception message is logged, and the user sees no notification on failure.
            Logger.LogError("{Message}", exception.Message);
        }
    }

    private async Task ShowSaveNotification()
    {
        const string id = "saveNotification";
        // Shows the element inline and hides it again after 4000 ms.
        await Js.InvokeVoidAsync("eval",
            $"document.getElementById('{id}').style.display='inline-block'; setTimeout(function(){{ document.getElementById('{id}').style.display='none'; }}, 4000);");
    }
}
