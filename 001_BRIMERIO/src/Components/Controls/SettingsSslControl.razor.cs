/*
 * Code-behind for the SSL settings tab. It binds certificate and certificate-property pickers, a
 * Let's Encrypt switch and a tab name to an injected controller that holds the data and does the
 * work. Controller events are hooked in OnInitialized, and the page service is handed to the
 * controller on every parameter set. After the first render the stored tab name is restored and,
 * if policy allows, a certificate status fetch is started. Status callbacks record whether the
 * certificate is current and forward the status model, while selections push visibility flags
 * through ControllerNotifySettingChanged and start controller work on background tasks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BRIMERIO.Components.Shared.Controls;
using BRIMERIO.Presenters;
using BRIMERIO.SupportModels;
using BRIMERIO.UseCases;
using BRIMERIO.Web.Helpers;
using Radzen;
using Radzen.Blazor;
using AppStatus = BRIMERIO.UseCases.AppStatus;

namespace BRIMERIO.Components.Controls;

public partial class SettingsSslControl
{
	#region Public and private methods

	public void SetIsLetsEncryptEnabled(bool isLetsEncryptEnabled)
	{
		IsLetsEncryptEnabled = isLetsEncryptEnabled;
		StateHasChanged();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		Controller.SslSettingsRequested += ControllerSslSettingsRequested;
		Controller.ProgressUpdated += ControllerProgressUpdated;
		Controller.SslCertInstalled += OnSslCertInstalled;
		Controller.Completed += OnCompleted;
		Controller.CspStatus += OnCspStatus;
		// _tabName starts empty, so this assignment passes the setter's equality check and saves
		// the default name through the controller.
		TabName = TabControl.UsePopup ? LocalizerSettings["PopupTabName"].Value : LocalizerSettings["TabName"].Value;
	}

	protected override void OnParametersSet()
	{
		base.OnParametersSet();
		Controller.SetService(Service);
		// OnParametersSet runs on every parameter change, so the handler is removed before it is
		// added, keeping a single subscription.
		Controller.StatusSslProperty -= StatusSslPropertyChanged;
		Controller.StatusSslProperty += StatusSslPropertyChanged;
	}

	#endregion
}

public partial class SettingsSslControl
{
	#region Properties

	[Parameter]
    public EventCallback<PageService?> FinishGetSslSetting { get; set; }

	[Parameter]
    public PageService? Service { get; set; }

	[Inject]
    protected ISettingsSslControlController Controller { get; set; } = null!;

    protected string TabName
    {
        get => _tabName;
        set
        {
	        if (_tabName == value)
	        {
		        return;
	        }

	        _tabName = value;
            _ = Controller.SaveTabControlAsync(null, TabName);
            StateHasChanged();
        }
    }

    protected Language SelectedLanguage
    {
        get => Controller.Language;
        set
        {
	        Controller.UpdateConfiguration(value);
	        ControllerNotifySettingChanged(SettingsNames.Language, value.Name ?? "");
        }
    }

    protected List<Certificate> Certificates
    {
        get
        {
            // The list is rebuilt and cached in _certificatesView on every read. Because false
            // sorts before true, disabled certificates come first: B (enabled), C (disabled), A
            // (disabled) becomes A, C, B.
            _certificatesView = Controller.Certificates.OrderBy(c => c.Enable).ThenBy(c => c.CertificateVisualName).ToList();
            return _certificatesView;
        }
    }

    protected int SelectedCertificate
    {
        get
        {
            var sslConfig = Controller.GetCertificate();
            if (sslConfig is null)
            {
                // With no selected certificate, the getter itself reports a
                // HidePropertyCertificate change and falls back to index 0; a certificate not
                // found in the view also maps to 0.
                ControllerNotifySettingChanged(SettingsNames.HidePropertyCertificate, 1, false);
                return 0;
            }

            var val = Certificates.FindIndex(c => c == sslConfig);
            return val < 0 ? 0 : val;
        }
        set
        {
            // The value indexes the sorted view, not the controller list; the getter reports its
            // index in that view too, so the item is looked up there before comparing.
            var item = _certificatesView[value];
            // FindIndex returns the first entry equal to item, so val equals value unless an
            // earlier entry compares equal.
            var val = _certificatesView.FindIndex(c => c == item);
            if (val == SelectedCertificate)
            {
                return;
            }

            // A certificate without options reports the hide setting with the extra arguments; one
            // with options reports it as not hidden.
            if (item.Options is null || item.Options.Count == 0)
            {
                ControllerNotifySettingChanged(SettingsNames.HidePropertyCertificate, 1, false);
            }
            else
            {
                ControllerNotifySettingChanged(SettingsNames.HidePropertyCertificate, false);
            }

            // This runs on the thread pool and is not awaited, so the rerender below can happen
            // before the controller has applied the new certificate.
            _ = Task.Run(async () => await Controller.SetSslConfigurationAsync(item));
            StateHasChanged();
        }
    }

    protected int SelectedProperty
    {
        get
        {
            var sslConfig = Controller.GetCertificate();
            if (sslConfig is null)
            {
                return 0;
            }

            var sslProperty = Controller.GetCertificateProperty();
            if (sslProperty is null)
            {
                return 0;
            }
            // The result is the position of the selected property in the selected certificate's
            // Options; -1 maps to 0, as does a missing certificate or property.
            var val = sslConfig.Options.IndexOf(sslProperty);
            return val < 0 ? 0 : val;
        }
        set
        {
            _ = Task.Run(async () => await Controller.SetSslCertificatePropertyAsync(value));
            StateHasChanged();
        }
    }

    protected bool IsLetsEncryptEnabled
    {
        get => _isLetsEncryptEnabled;
        private set
        {
            _isLetsEncryptEnabled = value;

            // The expiry row is hidden when the certificate is not current or Let's Encrypt is on,
            // and HideExpiresInCert below uses the mirrored rule. For example, a current
            // certificate with the switch off gives false here and true there.
            ControllerNotifySettingChanged(SettingsNames.HideExpiresInCertificate, !_isCertificateActual || _isLetsEncryptEnabled);
            ControllerNotifySettingChanged(SettingsNames.HideLetsEncryptEmailAddressInInformation, !value);
            ControllerNotifySettingChanged(SettingsNames.HideLetsEncryptNameInInformation, !value);
            ControllerNotifySettingChanged(SettingsNames.HideLetsEncryptPasswordInInformation, !value);
            ControllerNotifySettingChanged(SettingsNames.HideLetsEncryptCertChainInInformation, !value);
            ControllerNotifySettingChanged(SettingsNames.HideLetsEncryptUseProductionInInformation, !value);
            ControllerNotifySettingChanged(SettingsNames.HideSelectedCertificateToSaveInInformation, value);

            ControllerNotifySettingChanged(SettingsNames.HideExpiresInCert, _isCertificateActual || !_isLetsEncryptEnabled);
            ControllerNotifySettingChanged(SettingsNames.HideLetsEncryptProperty, !value);
            ControllerNotifySettingChanged(SettingsNames.HideCert, value);
            ControllerNotifySettingChanged(SettingsNames.HideCertificate, value);
            ControllerNotifySettingChanged(SettingsNames.HideProperty, value);
        }
    }

    protected DateTime LetsEncryptExpiresDate
    {
        get
        {
            // When Let's Encrypt is off, the current local time is returned instead of the
            // controller's expiry.
            if (!IsLetsEncryptEnabled)
            {
                return DateTime.Now;
            }

            var result = Controller.LetsEncryptExpires;
            return result;
        }
    }

    protected IStringLocalizer LocalizerSettings { get; } = Localizer.GetLocalizer("Settings");

    #endregion
}

public partial class SettingsSslControl
{
	private readonly object _obj = new();
	private string _tabName = "";
	private List<Certificate> _certificatesView = [];
	private bool _isLetsEncryptEnabled;
	private bool _isCertificateActual;

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender)
		{
			_ = ControllerAfterFirstRender(Program.ControllerEnv.GetTabControlController(Service?.ToString()));
		}
		await base.OnAfterRenderAsync(firstRender);
	}

	#region Public and private methods

	private async Task ControllerAfterFirstRender(string? tabName)
	{
		lock (_obj)
		{
			// The status fetch starts on the thread pool only when the settings-SSL menu policy
			// allows it.
			if (NotifyPolicies.IsAccessMenuSettingsSslAllowed)
			{
				_ = Task.Run(() => Controller.StartGetCertificateStatus());
			}
			// An empty stored name falls back to the default through the setter, which saves it. A
			// stored name is written straight to the field, so it is not saved back.
			if (string.IsNullOrWhiteSpace(tabName))
			{
				TabName = TabControl.UsePopup ? LocalizerSettings["PopupTabName"].Value : LocalizerSettings["TabName"].Value;
			}
			else
			{
				_tabName = tabName;
			}

			StateHasChanged();
		}
	}

	private void ControllerSslSettingsRequested(List<Certificate>? certificates)
	{
		// Controller events can arrive off the renderer's dispatcher, so the rerender is
		// marshalled through InvokeAsync.
		InvokeAsync(async () =>
		{
			StateHasChanged();
			// The parent callback runs on the render thread after the rerender is queued.
			await FinishGetSslSetting.InvokeAsync(Service);
		});
	}

	private void OnSslCertInstalled()
	{
		ControllerNotifySettingChanged(SettingsNames.DisableButtonToSaveAndInstallCertificate, false);
	}

	private void ControllerProgressUpdated(double percentage)
	{
		InvokeAsync(StateHasChanged);
	}

	private void OnCompleted()
	{
		IsCompleted = true;
		StateHasChanged();
	}

	private void OnCspStatus()
	{
		StateHasChanged();
	}

	private void ControllerStatusSslCertificate(StatusSslCertificatePropertyModel model)
	{
		InvokeAsync(() =>
		{
			_model = model;
			ControllerNotifySettingChanged(SettingsNames.ChangeValueOfStatusSslCertificateProperty, model);
		});
	}

	/// <summary>
	/// Only actual and model are used. The flag is stored synchronously, before the model is
	/// forwarded on the dispatcher, and the expiry rules read it the next time IsLetsEncryptEnabled
	/// is set.
	/// </summary>
	private void StatusSslPropertyChanged(bool actual, bool completed, bool spinner, string message, AppStatus status, StatusSslCertificatePropertyModel model)
	{
		_isCertificateActual = actual;
		ControllerStatusSslCertificate(model);
	}

	#endregion
}
