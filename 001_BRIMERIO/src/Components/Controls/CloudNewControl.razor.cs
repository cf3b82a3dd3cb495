/*
 * Renders a form for adding a cloud connection and runs a staged check against the entered URL
 * before the connection can be saved. The URL, user and password inputs write into _selectedCloud.
 * The Check button calls CheckCloudItemAsync, which runs ValidateCloudAsync through the health,
 * hotline, legal and licence services, and also device info, notification and usage report in
 * create mode. Each step either advances _cloudCheckProgress or stops with a CloudState that
 * SetCloudValidationResult turns into label text and a colour class. A full pass stores the
 * credentials, keeps a CloudApi in _newCloud and sets _success, which enables Add; AddCloudAsync
 * then saves that CloudApi into the runtime settings, syncs the connector and publishes an event.
 */
using ErrorOr;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

using MvvmGen.Events;

using BRIMERIO.Application.Events;
using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.ReaderWriter;
using BRIMERIO.Core.Enums;
using BRIMERIO.Core.Model;
using BRIMERIO.Extensions;
using BRIMERIO.PublicModels.Cloud.Response;
using BRIMERIO.Model;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.Resources;
using BRIMERIO.Service;

using Radzen;
using Radzen.Blazor;

using System.ComponentModel;
using System.Linq.Expressions;
using System.Net.Http;

namespace BRIMERIO.Components.Controls;

/// <summary>
/// Blazor component that builds its markup in code instead of a .razor template, so all rendering
/// and event wiring happen in BuildRenderTree.
/// </summary>
public class CloudNewControl : ComponentBase
{
    #region DependencyInjection

    /// <summary>
    /// SystemPlatform supplies the settings file path and the credential manager, and it is the
    /// only injected member typed as nullable.
    /// </summary>
    [Inject, JetBrains.Annotations.NotNull]
    private ISystemPlatform? SystemPlatform { get; set; }

    [Inject, JetBrains.Annotations.NotNull]
    private IRuntimeSettings RuntimeSettings { get; set; } = null!;

    [Inject, JetBrains.Annotations.NotNull]
    private ILogger<CloudNewControl> Logger { get; set; } = null!;

    [Inject, JetBrains.Annotations.NotNull]
    private IEventAggregator EventAggregator { get; set; } = null!;

    [Inject, JetBrains.Annotations.NotNull]
    private ICloudSupport CloudSupport { get; set; } = null!;

    [Inject, JetBrains.Annotations.NotNull]
    private ICloudConnector CloudConnector { get; set; } = null!;

    [Inject, JetBrains.Annotations.NotNull]
    private CommonLocalizationService Localizer { get; set; } = null!;

    #endregion DependencyInjection


    /// <summary>
    /// Check progress from 0 to 100. Any value above zero shows the circular bar and disables the
    /// Check button; every failure path and the end of CheckCloudItemAsync set it back to 0.
    /// </summary>
    private double _cloudCheckProgress;
    /// <summary>
    /// CSS class for the result label, set by SetCloudValidationResult to CssColors.Danger or
    /// CssColors.Info, or by SaveSettingsAsync on a write error.
    /// </summary>
    private string _cloudResultClass = string.Empty;
    private string _cloudValidationResult = string.Empty;

    /// <summary>
    /// Bound to the three inputs and filled in step by step during a check: name, version, hotline,
    /// privacy policy, task list, location and state.
    /// </summary>
    private CloudApiModel _selectedCloud = new();
    /// <summary>
    /// Null until a check passes every step; it is cleared at the start of each check and is the
    /// object that AddCloudAsync adds.
    /// </summary>
    private CloudApi? _newCloud;

    #region Layout

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match elements between renders. The
    /// helper calls take one number each and open a region, so their inner numbering starting at 0
    /// does not collide with these.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h5");
        builder.AddContent(1, Localizer.Get("AddNewCloud"));
        builder.CloseElement();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "container border border-success bg-light py-2");

        // cloud url
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row p-1 align-items-center");
        AddCaption(builder, 6, "CloudUrl", "col-sm-5 text-end");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-sm-6");
        builder.OpenComponent<RadzenTextBox>(9);
        builder.AddComponentParameter(10, "class", "form-control");
        builder.AddComponentParameter(11, "Placeholder", "https://cloud.provider.com");
        builder.AddComponentParameter(12, "Value", _selectedCloud.Url);
        // Typed text goes straight into _selectedCloud; ValueExpression tells the component which
        // field it is bound to.
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedCloud.Url = value));
        builder.AddComponentParameter(14, "ValueExpression", (Expression<Func<string>>)(() => _selectedCloud.Url));
        builder.CloseComponent();
        builder.CloseElement();
        AddHelpIcon(builder, 15, "CloudUrlText");
        builder.CloseElement();

        // cloud user
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "row p-1 align-items-center");
        AddCaption(builder, 18, "CloudUserId", "col-sm-5 text-end");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "col-sm-6");
        builder.OpenComponent<RadzenTextBox>(21);
        builder.AddComponentParameter(22, "class", "form-control");
        builder.AddComponentParameter(23, "type", "text");
        // Both the user and password inputs carry autofocus.
        builder.AddComponentParameter(24, "autofocus", "true");
        builder.AddComponentParameter(25, "Value", _selectedCloud.User);
        builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedCloud.User = value));
        builder.AddComponentParameter(27, "ValueExpression", (Expression<Func<string>>)(() => _selectedCloud.User));
        builder.CloseComponent();
        builder.CloseElement();
        AddHelpIcon(builder, 28, "CloudUserText");
        builder.CloseElement();

        // cloud password
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "row p-1 align-items-center");
        AddCaption(builder, 31, "CloudPassword", "col-sm-5 text-end");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "col-sm-6");
        builder.OpenComponent<RadzenPassword>(34);
        builder.AddComponentParameter(35, "class", "form-control");
        builder.AddComponentParameter(36, "type", "password");
        builder.AddComponentParameter(37, "autofocus", "true");
        builder.AddComponentParameter(38, "Value", _selectedCloud.Password);
        builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedCloud.Password = value));
        builder.AddComponentParameter(40, "ValueExpression", (Expression<Func<string>>)(() => _selectedCloud.Password));
        builder.CloseComponent();
        builder.CloseElement();
        AddHelpIcon(builder, 41, "CloudPasswordText");
        builder.CloseElement();

        // privacy policy
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "row p-1 align-items-center");
        AddCaption(builder, 44, "CloudPrivacyPolicy", "col-sm-5 text-end");
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "col-sm-7");
        builder.OpenElement(47, "a");
        // The privacy-policy URL comes from the legal check. It stays empty until a check gets
        // that far. Only an absolute http or https URL becomes the link target.
        builder.AddAttribute(48, "href", Uri.TryCreate(_selectedCloud.PrivacyPolicy, UriKind.Absolute, out var privacyPolicy)
            && (privacyPolicy.Scheme == Uri.UriSchemeHttp || privacyPolicy.Scheme == Uri.UriSchemeHttps) ? _selectedCloud.PrivacyPolicy : null);
        // The privacy-policy link opens in a new tab or window.
        builder.AddAttribute(49, "target", "_blank");
        builder.OpenElement(50, "strong");
        builder.AddContent(51, _selectedCloud.PrivacyPolicy);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // validation result
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "row p-1 align-items-center");
        AddCaption(builder, 54, "CloudCheck", "col-sm-5 text-end py-2");
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "col-sm-7 py-2");
        builder.OpenElement(57, "label");
        builder.AddAttribute(58, "class", _cloudResultClass);
        builder.OpenElement(59, "strong");
        builder.AddContent(60, _cloudValidationResult);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // progress and actions
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "row p-1 align-items-center");

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "col-sm-5");
        builder.AddAttribute(65, "align", "right");
        builder.OpenComponent<RadzenProgressBarCircular>(66);
        builder.AddComponentParameter(67, "ProgressBarStyle", ProgressBarStyle.Primary);
        // The same progress-above-zero test shows the bar here and disables the Check button
        // below, so while a check is under way the user sees progress instead of a usable Check
        // button.
        builder.AddComponentParameter(68, "Visible", _cloudCheckProgress > 0);
        builder.AddComponentParameter(69, "Value", _cloudCheckProgress);
        // Writes any progress value reported by the component back into the field.
        builder.AddComponentParameter(70, "ValueChanged", new Action<double>(value => _cloudCheckProgress = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "col-sm-3");
        builder.OpenComponent<RadzenButton>(73);
        builder.AddComponentParameter(74, "ButtonStyle", ButtonStyle.Primary);
        builder.AddComponentParameter(75, "Disabled", _cloudCheckProgress > 0);
        // The Check button runs the full validation through CheckCloudItemAsync.
        builder.AddComponentParameter(76, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CheckCloudItemAsync));
        builder.AddComponentParameter(77, "Text", Localizer.Get("CheckCloudConnection"));
        builder.AddComponentParameter(78, "Icon", "task");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "col-sm-4");
        builder.AddAttribute(81, "align", "right");
        builder.OpenComponent<RadzenButton>(82);
        builder.AddComponentParameter(83, "ButtonStyle", ButtonStyle.Success);
        // Add stays disabled until the last check ended in ValidationSuccess, and after a
        // successful add it is disabled again.
        builder.AddComponentParameter(84, "Disabled", !_success);
        builder.AddComponentParameter(85, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddCloudAsync));
        builder.AddComponentParameter(86, "Text", Localizer.Get("AddCloudConnection"));
        builder.AddComponentParameter(87, "Icon", "add_box");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Render the caption column of a row
    /// </summary>
    private void AddCaption(RenderTreeBuilder builder, int sequence, string captionKey, string cssClass)
    {
        // The region gives this helper its own sequence space, so the same inner numbers 0 to 3
        // can be reused for every caption row.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "strong");
        builder.AddContent(3, Localizer.Get(captionKey));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Render the help icon column of a row
    /// </summary>
    private void AddHelpIcon(RenderTreeBuilder builder, int sequence, string tooltipKey)
    {
        // Same region technique as AddCaption. The tooltip text is the localized string for
        // tooltipKey, placed in the title attribute of a Bootstrap question-circle icon.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-sm-1");
        builder.AddAttribute(2, "align", "right");
        builder.OpenElement(3, "i");
        builder.AddAttribute(4, "class", "bi bi-question-circle");
        builder.AddAttribute(5, "data-bs-toggle", "tooltip");
        builder.AddAttribute(6, "data-bs-placement", "left");
        builder.AddAttribute(7, "type", "button");
        builder.AddAttribute(8, "title", Localizer.Get(tooltipKey));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    #endregion Layout

    #region Validation

    /// <summary>
    /// True only when the last CheckCloudItemAsync returned ValidationSuccess; AddCloudAsync sets
    /// it back to false.
    /// </summary>
    private bool _success;

    /// <summary>
    /// Adds the CloudApi snapshot taken by the last successful check, not the values currently in
    /// the inputs. Without a successful check _newCloud is null and nothing happens.
    /// </summary>
    private async Task AddCloudAsync()
    {
        Logger?.LogInformation("add item");
        if (RuntimeSettings != null && SystemPlatform != null && CloudConnector != null && _newCloud != null)
        {
            _cloudCheckProgress = 0;
            // Clears the label before saving, so after a save error it shows only the message
            // written by SaveSettingsAsync.
            SetCloudValidationResult(CloudState.Initial); // reset

            // The entry must be in RuntimeSettings before saving because SaveSettingsAsync writes
            // the whole settings object to the file.
            RuntimeSettings.CloudApis.Add(_newCloud);
            Logger?.LogDebug("-- added");
            if (!await SaveSettingsAsync())
            {
                // Not saved: the cloud is taken out again and the form stays as checked, so Add can
                // be tried again.
                RuntimeSettings.CloudApis.Remove(_newCloud);
                return;
            }
            Logger?.LogDebug("-- saved");

            // After a save, a fresh model empties the form and _success is cleared, so the same
            // cloud cannot be added twice without a new check.
            _selectedCloud = new CloudApiModel();
            _success = false;

            // The connector sync and the event both run only after the settings are on disk, and
            // the event carries the new cloud's Id with true.
            await CloudConnector.SyncWithSettings();
            EventAggregator?.Publish(new CloudStateChangeEvent(_newCloud.Id, true));

            Logger?.LogDebug("-- updated");
        }
    }

    /// <summary>
    /// Sets _success from the result, where only ValidationSuccess counts. Resetting progress to 0
    /// hides the bar even after a full pass at 100 and enables Check again.
    /// </summary>
    private async Task CheckCloudItemAsync()
    {
        CloudState cloudState = await ValidateCloudAsync();

        _success = cloudState == CloudState.ValidationSuccess;
        _cloudCheckProgress = 0;
        StateHasChanged();
    }

    private async Task<bool> SaveSettingsAsync()
    {
        Logger?.LogInformation("saving settings");

        try
        {
            // Writes all of RuntimeSettings as camel-case JSON to the platform's settings file,
            // which replaces the stored cloud list with the in-memory one.
            await JsonWriter<IRuntimeSettings>.WriteToFileCamelCaseAsync(RuntimeSettings!, SystemPlatform!.SettingsFile);

            // Culture and log level are re-applied from the saved settings after writing. If an
            // exception occurs it is logged and shown as the result, and AddCloudAsync stops.
            CultureExtension.UpdateCulture(RuntimeSettings.Language);
            NLogLoggerExtension.UpdateLogLevel(NLogLoggerExtension.FromString(RuntimeSettings.LogLevel));
            return true;
        }
        catch (System.Exception exc)
        {
            // The exception message goes both to the log and to the result label in the danger
            // colour.
            Logger?.LogError("{Message}", exc.Message);
            _cloudResultClass = CssColors.Danger;
            _cloudValidationResult = exc.Message;
            return false;
        }
    }

    /// <summary>
    /// Set the result of the cloud validation test
    /// </summary>
    /// <param name="cloudState"></param>
    /// <param name="additionalError"></param>
    private void SetCloudValidationResult(CloudState cloudState, string? additionalError = null)
    {
        // Danger is the default, so every state except Initial and ValidationSuccess is shown in
        // the danger colour. States without a case here, such as NotCloudHealthy or ReportFailed,
        // keep the previous text.
        _cloudResultClass = CssColors.Danger;

        switch (cloudState)
        {
            case CloudState.Initial:
                _cloudValidationResult = string.Empty;
                _cloudResultClass = CssColors.Info;
                break;

            case CloudState.LoginFailed:
                _cloudValidationResult = CommonResources.LoginFailed;
                break;

            case CloudState.NoResponse:
                _cloudValidationResult = CommonResources.NoResponse;
                break;

            case CloudState.UrlNotValid:
                _cloudValidationResult = CommonResources.UrlRequired;
                break;

            case CloudState.AlreadyExists:
                _cloudValidationResult = CommonResources.CloudAlreadyExists;
                break;

            case CloudState.CloudEndpointNotHealthy:
                _cloudValidationResult = CommonResources.CloudEndpointNotHealthy;
                break;

            case CloudState.ValidationSuccess:
                _cloudValidationResult = CommonResources.ValidationSuccessful;
                _cloudResultClass = CssColors.Info;
                break;

            case CloudState.HotlineNotValid:
                _cloudValidationResult = CommonResources.HotLineNotValid;
                break;

            case CloudState.PrivacyPolicyNotValid:
                _cloudValidationResult = CommonResources.PrivacyPolicyNotValid;
                break;

            case CloudState.LicenceNotValid:
                _cloudValidationResult = CommonResources.LicenseNotValid;
                break;

            case CloudState.DeviceInfoNotValid:
                _cloudValidationResult = CommonResources.DeviceInfoNotValid;
                break;

            case CloudState.NotificationNotWorking:
                _cloudValidationResult = CommonResources.NotificationNotWorking;
                break;

            default:
                break;
        }

        // A message M with additionalError E becomes "M. [E]". For a state without a case, right
        // after the Initial reset the text is empty, so only ". [E]" is shown.
        if (!string.IsNullOrEmpty(additionalError))
        {
            _cloudValidationResult += $". [{additionalError}]";
        }

        Logger?.LogDebug("state '{state}', validation result '{result}'", cloudState, _cloudValidationResult);
    }

    private async Task<CloudState> ValidateCloudAsync()
    {
        Logger?.LogInformation("-----> started validation");

        // Clearing the snapshot first means a check that fails at any step leaves nothing for
        // AddCloudAsync to add.
        _newCloud = null;
        // Progress units per step. In non-create mode there are 20: health 1+19, hotline 20, legal
        // 20, licence 20, then 20 after the mode block, which comes to 100 before the value is set
        // to 100 at the end. In create mode there are 14: 1+13, then hotline, legal, licence,
        // device info and the post-block step at 14 each, which comes to 84 before the final 100.
        double step = 20;

        // reset
        SetCloudValidationResult(CloudState.Initial);

        _cloudCheckProgress = 0;
        // Empty or whitespace-only URLs stop the check before any network call.
        if (string.IsNullOrWhiteSpace(_selectedCloud.Url))
        {
            _selectedCloud.State = CloudState.UrlNotValid;
            SetCloudValidationResult(_selectedCloud.State);
            return _selectedCloud.State;
        }

        #region Check already exists

        // Asks the connector for its known clouds before contacting the new endpoint.
        var cloudApis = await CloudConnector.GetCloudApis();

        foreach (var item in cloudApis)
        {
            if (item.Url == _selectedCloud.Url || _selectedCloud.Url.StartsWith(item.Url) || item.Url.StartsWith(_selectedCloud.Url))
            {
                _selectedCloud.State = CloudState.AlreadyExists;
                SetCloudValidationResult(_selectedCloud.State);
                return _selectedCloud.State;
            }
        }

        #endregion Check already exists

        // The first unit of progress makes the bar visible before the health request goes out.
        _cloudCheckProgress += 1;

        // An error result here means no usable answer; its first error description is appended to
        // the CloudEndpointNotHealthy message.
        ErrorOr<CloudHealthResponse> response = await CloudSupport.CheckHealth(_selectedCloud.Url);

        if (response.IsError)
        {
            _cloudCheckProgress = 0;
            _selectedCloud.State = CloudState.CloudEndpointNotHealthy;
            SetCloudValidationResult(_selectedCloud.State, response.FirstError.Description);
            return _selectedCloud.State;
        }

        // create mode, we consider only this one for the basic cloud checks
        if (response.Value.Mode == CloudMode.Create)
        {
            // Create mode has two more progress steps (device info and one post-block step), so
            // each step is smaller.
            step = 14; // starting checks calling dedicated services
        }

        // If the endpoint answers but reports unhealthy, the check stops here, as on no answer.
        if (response.Value.IsHealthy)
        {
            // Adds step minus 1 to the 1 already counted, so the health stage comes to exactly one
            // step: 20, or 14 in create mode.
            _cloudCheckProgress = _cloudCheckProgress + (step - 1);
            StateHasChanged();

            //cloudApi
            _selectedCloud.Name = response.Value.ProviderName;
            _selectedCloud.Version = response.Value.Version;
            // Inside this branch IsHealthy is always true, so the state passed to Update is
            // ValidationSuccess. Later steps change the state only on failure.
            _selectedCloud.Update(response.Value.Mode, response.Value.Data,
                response.Value.IsHealthy ? CloudState.ValidationSuccess : CloudState.CloudEndpointNotHealthy);

            // Only the NotCloudHealthy state, as left by Update, stops the check here. With no
            // case for it, the label shows the empty reset text in the danger colour.
            if (_selectedCloud.State == CloudState.NotCloudHealthy)
            {
                SetCloudValidationResult(_selectedCloud.State);
                return _selectedCloud.State;
            }
        }
        else
        {
            // A healthy-flag of false is reported without any extra error description, unlike the
            // error result above.
            _cloudCheckProgress = 0;
            _selectedCloud.State = CloudState.CloudEndpointNotHealthy;
            SetCloudValidationResult(_selectedCloud.State);
            return _selectedCloud.State;
        }

        //hotline
        ErrorOr<string> hotlineResult = await CloudSupport.GetHotline(_selectedCloud.Url);
        // Each later stage follows the same pattern: on error the bar is hidden, a state is set,
        // the message is shown and the check returns early; on success progress moves up by one
        // step and the result is stored.
        if (hotlineResult.IsError)
        {
            _cloudCheckProgress = 0;
            Logger?.LogError("{Message}", hotlineResult.FirstError.Description);
            _selectedCloud.State = CloudState.HotlineNotValid;
            SetCloudValidationResult(_selectedCloud.State, hotlineResult.FirstError.Description);
            return _selectedCloud.State;
        }
        else
        {
            _cloudCheckProgress = _cloudCheckProgress + step;
            _selectedCloud.Hotline = hotlineResult.Value;
            StateHasChanged();
        }

        //legal
        ErrorOr<string> legalResult = await CloudSupport.GetLegal(_selectedCloud.Url);
        if (legalResult.IsError)
        {
            _cloudCheckProgress = 0;
            Logger?.LogError("{Message}", legalResult.FirstError.Description);
            _selectedCloud.State = CloudState.PrivacyPolicyNotValid;
            SetCloudValidationResult(_selectedCloud.State, legalResult.FirstError.Description);
            return _selectedCloud.State;
        }
        else
        {
            _cloudCheckProgress = _cloudCheckProgress + step;
            // This value becomes the privacy-policy text and, if it is an absolute http or https
            // URL, the link target in the form.
            _selectedCloud.PrivacyPolicy = legalResult.Value;
            StateHasChanged();
        }

        //licence
        ErrorOr<Success> licenceResult = await CloudSupport.CheckLicense(
            _selectedCloud.Url, _selectedCloud.User, _selectedCloud.Password,
            response.Value.ProviderName,
            _selectedCloud.Id);
        // The licence check uses the entered credentials plus the provider name reported by the
        // health check.
        if (licenceResult.IsError)
        {
            _cloudCheckProgress = 0;
            // An Unauthorized error is shown as a failed login; any other error type counts as an
            // invalid licence.
            _selectedCloud.State = licenceResult.FirstError.Type == ErrorType.Unauthorized
                 ? CloudState.LoginFailed
                 : CloudState.LicenceNotValid;
            SetCloudValidationResult(_selectedCloud.State, licenceResult.FirstError.Description);
            return _selectedCloud.State;
        }
        else
        {
            _cloudCheckProgress = _cloudCheckProgress + step;
        }

        if (response.Value.Mode == CloudMode.Create)
        {
            //getDeviceInfo
            ErrorOr<CloudDeviceInfoResponse> deviceInfoResult = await CloudSupport.GetDeviceInfo(
                _selectedCloud.Url, _selectedCloud.User, _selectedCloud.Password);
            // A successful reply with an empty task list fails as well; in that case, or for any
            // non-Unauthorized error, the state is DeviceInfoNotValid and no error description is
            // appended.
            if (deviceInfoResult.IsError || !deviceInfoResult.Value.Tasks.Any())
            {
                _cloudCheckProgress = 0;
                _selectedCloud.State = deviceInfoResult.IsError && deviceInfoResult.FirstError.Type == ErrorType.Unauthorized
                   ? CloudState.LoginFailed
                   : CloudState.DeviceInfoNotValid;
                SetCloudValidationResult(_selectedCloud.State);
                return _selectedCloud.State;
            }
            else
            {
                // The tasks are stored as one comma-separated string, for example "a,b,c" for
                // three tasks.
                _selectedCloud.TaskList = string.Join(",", deviceInfoResult.Value.Tasks);
                _selectedCloud.Location = deviceInfoResult.Value.DeviceLocation;
                _cloudCheckProgress = _cloudCheckProgress + step;
            }

            //checkNotification
            ErrorOr<Success> notificationResult = await CloudSupport.CheckNotification(
                _selectedCloud.Url, _selectedCloud.User, _selectedCloud.Password);
            // A passing notification check adds no progress of its own.
            if (notificationResult.IsError)
            {
                _cloudCheckProgress = 0;
                _selectedCloud.State = CloudState.NotificationNotWorking;
                SetCloudValidationResult(_selectedCloud.State, notificationResult.FirstError.Description);
                return _selectedCloud.State;
            }

        }

        // This step is added in both modes and brings the total to 100, or to 84 in create mode.
        _cloudCheckProgress = _cloudCheckProgress + step;
        StateHasChanged();

        // The usage report runs only in create mode. A failure maps to ReportFailed, which has no
        // message case, so the label shows just ". [description]" in the danger colour.
        if (response.Value.Mode == CloudMode.Create)
        {
            //sendUsageReport
            ErrorOr<Success> lastReportResult = await CloudSupport.ReportUsage(
                    _selectedCloud.Url, _selectedCloud.Id, _selectedCloud.Name);

            if (lastReportResult.IsError)
            {
                Logger?.LogError("{Message}", lastReportResult.FirstError.Description);
                _cloudCheckProgress = 0;
                _selectedCloud.State = CloudState.ReportFailed;
                SetCloudValidationResult(_selectedCloud.State, lastReportResult.FirstError.Description);
                return _selectedCloud.State;
            }
            else
            {
                // Records the time of the successful report in local time.
                _selectedCloud.LastReported = DateTime.Now;
            }
        }

        // Jumps to 100 whatever the running total was, then shows the state left by Update, since
        // nothing on the success path changed it afterwards.
        _cloudCheckProgress = 100;
        SetCloudValidationResult(_selectedCloud.State);

        // The credentials are stored under the cloud URL before the snapshot is taken; if
        // SystemPlatform is null this is skipped.
        SystemPlatform?.CredentialManager.SetCredential(_selectedCloud.Url, _selectedCloud.User, _selectedCloud.Password);
        // Snapshot of the fully checked model; this is what the Add button will save.
        _newCloud = _selectedCloud.ToCloudApi();
        StateHasChanged();

        Logger?.LogDebug("{url} success", _selectedCloud.Url);
        return _selectedCloud.State;
    }

    /// <summary>
    /// Update the progress
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UpdateProgress(object? sender, PropertyChangedEventArgs e)
    {
        // Redraws only when the changed property name is exactly "CloudCheckProgress" and ignores
        // all other notifications.
        if (e.PropertyName == "CloudCheckProgress")
        {
            StateHasChanged();
        }
    }
    #endregion Validation

}
