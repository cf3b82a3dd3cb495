/*
 * Shows SSL settings: a checkbox and a certificate list bound directly to the runtime settings, a
 * status line for the certificate reported by the certificate helper, a button to request a new
 * certificate, and an upload for a PKCS#12 file with its password. SetCertStatus turns the
 * helper's CertificateStatus into either an error or an info message. It runs at start, after a
 * certificate request and after a successful upload. An upload passes from UploadChange to
 * UploadFile, which reads the file into memory, loads it with the typed password, hands it to the
 * helper to install, then clears the picker and the password. Every upload failure ends up as text
 * in _error.
 */
namespace BRIMERIO.Components.Controls;

using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Application.Interfaces.Platform;
using Core.Enums;
using Helper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Radzen;
using Radzen.Blazor;
using Service;

public class SettingsSslControl : ComponentBase
{
    /// <summary>
    /// Error and info messages from SetCertStatus. At most one is non-empty after each call, and
    /// both are rendered as raw markup.
    /// </summary>
    private string _certError = string.Empty;
    private string _certInfo = string.Empty;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree and used to clear the picker after each
    /// upload attempt.
    /// </summary>
    private RadzenUpload _upload = default!;
    private string _error = string.Empty;
    /// <summary>
    /// Two-way bound to the password box and read at the moment a file is chosen, so the password
    /// has to be entered before the file.
    /// </summary>
    private string _certPassword = string.Empty;

    [Inject]
    public ILogger<SettingsSslControl>? Logger { get; set; }

    [Inject]
    private ISystemPlatform? SystemPlatform { get; set; }

    [Inject]
    private ICertificateHelper? CertificateHelper { get; set; }

    [Inject]
    private IRuntimeSettings? Settings { get; set; }

    [Inject]
    private NavigationManager? NavigationManager { get; set; }

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = default!;

    /// <summary>
    /// The status is computed before the first render, so the messages appear on first display.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        this.SetCertStatus();
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Both messages are reset first, so a status change never leaves an old message beside the new
    /// one. Statuses without a case, such as Empty, leave both blank. For AutoCert or OtherCert,
    /// the selected certificate's NotAfter is formatted into the resource text. With no selected
    /// certificate, expires is null and string.Format leaves that placeholder empty.
    /// </summary>
    private void SetCertStatus()
    {
        var expires = this.CertificateHelper!.SelectedCertificate?.NotAfter;

        this._certError = string.Empty;
        this._certInfo = string.Empty;

        switch (this.CertificateHelper!.CertificateStatus)
        {
            case CertificateStatus.CertDidNotInstall:
                this._certError = Resources.CommonResources.CertNotInstalled;
                break;
            case CertificateStatus.CanNotAccessCertServer:
                this._certError = Resources.CommonResources.CertCantAccessCyletorCertServer;
                break;
            case CertificateStatus.CanNotDownloadCertificate:
                this._certError = Resources.CommonResources.CertCantDownload;
                break;
            case CertificateStatus.AutoCert:
                this._certInfo = string.Format(Resources.CommonResources.CertAutoInstalled, expires);
                break;
            case CertificateStatus.OtherCert:
                this._certInfo = string.Format(Resources.CommonResources.CertOtherInstalled, expires);
                break;
        }

        this.StateHasChanged();
    }

    /// <summary>
    /// Click handler of the refresh button. Once the helper finishes, the status is recomputed from
    /// its new CertificateStatus. An exception from the helper propagates to the caller and leaves
    /// the status as it was.
    /// </summary>
    private async Task UpdateCertAsync()
    {
        await this.CertificateHelper!.UpdateWelteLinCertificate();
        this.SetCertStatus();
    }

    /// <summary>
    /// Runs once per chosen file, using the password that UploadChange passes in. Every failure is
    /// caught and its message shown in _error, including a null file, a short read, a wrong
    /// password or a failed install.
    /// </summary>
    private async Task UploadFile(Radzen.FileInfo? file, string password)
    {
        this._error = string.Empty;

        try
        {
            // The whole file is buffered, sized from the reported Size, and ReadExactlyAsync
            // throws if the stream ends before the buffer is full. Example: a 2,560-byte .pfx
            // gives a 2,560-byte buffer read in one call.
            var sslFile = new byte[file!.Size];
            await using var stream = file.OpenReadStream();
            await stream.ReadExactlyAsync(sslFile.AsMemory(0, (int)file.Size)).ConfigureAwait(false);
            // Parses the PKCS#12 data with the typed password. A wrong password or content that is
            // not PKCS#12 throws here, before anything is handed to the helper.
            var cert = X509CertificateLoader.LoadPkcs12(sslFile, password);
            await this.CertificateHelper!.InstallCert(cert);
            // On success the picker and password are cleared and the status refreshed, all inside
            // InvokeAsync for the same reason given in the catch below. After a failure the
            // password stays filled in.
            await this.InvokeAsync(async () =>
            {
                await this._upload.ClearFiles();
                this._certPassword = string.Empty;

                this.SetCertStatus();

                this.StateHasChanged();
            });
        }
        catch (Exception e)
        {
            // After the ConfigureAwait(false) above this may run off the renderer's context, so the
            // upload is cleared and the error is set through InvokeAsync, as on success.
            await this.InvokeAsync(this._upload.ClearFiles);
            this.Logger?.LogError("Infrastructure.OnPostUploadCertAsync failed: {e}", e);
            // The exception message replaces the error that was cleared at the start of this call.
            await this.InvokeAsync(() => this._error = e.Message);
        }
    }

    /// <summary>
    /// Change handler of the upload component. Files are handled one after another, each awaited
    /// before the next, all with the password as it stands at this moment. A null file list does
    /// nothing.
    /// </summary>
    private async Task UploadChange(UploadChangeEventArgs arg)
    {
        if (arg.Files != null)
        {
            foreach (var f in arg.Files)
            {
                await this.UploadFile(f, this._certPassword);
            }
        }
    }

#pragma warning disable SA1204
#pragma warning disable IDE0051
    /// <summary>
    /// Lays out the settings panel and the upload panel. The checkbox and the list write straight
    /// into the runtime settings through their change callbacks, so no code in this component saves
    /// or validates those values.
    /// </summary>
    protected override void BuildRenderTree(
        [SuppressMessage("roslynator", "RCS1210:Return completed task", Justification = "Required by Blazor engine.")]
        Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
            __builder.OpenElement(0, "h5");
            __builder.AddContent(1, this.Localizer.Get("SSLSettings"));
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "container border border-primary bg-light py-2");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "row p-1 align-items-center");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "col-sm-5 text-end");
            __builder.OpenElement(9, "b");
            __builder.AddContent(10, this.Localizer.Get("EnableSSLEndpoint"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n        ");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "col-sm-6");
            // Builds a RadzenCheckBox with bool as its value type, named EnableSsl so the label
            // below can point at it. Its callback writes each change into Settings.SslEnabled.
            __Blazor.BRIMERIO.Components.Controls.SettingsSslControl.TypeInference.CreateRadzenCheckBox_0<bool>(__builder, 14, 15, "EnableSsl", 16, this.Settings!.SslEnabled, 17, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Settings!.SslEnabled = __value, this.Settings!.SslEnabled)), 18, () => this.Settings!.SslEnabled);
            __builder.AddMarkupContent(19, "\r\n            ");
            __builder.OpenComponent<RadzenLabel>(20);
            __builder.AddComponentParameter(21, "Text", this.Localizer.Get("ConfigEnabled"));
            // Ties the label to the checkbox through the same EnableSsl name.
            __builder.AddComponentParameter(22, "Component", "EnableSsl");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(23, "\r\n        ");
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "col-sm-1");
            __builder.AddAttribute(26, "align", "right");
            __builder.OpenElement(27, "i");
            __builder.AddAttribute(28, "class", "bi bi-question-circle");
            __builder.AddAttribute(29, "data-bs-toggle", "tooltip");
            __builder.AddAttribute(30, "data-bs-placement", "left");
            __builder.AddAttribute(31, "title", this.Localizer.Get("EnableSSLText"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n\r\n    ");
            __builder.OpenElement(33, "div");
            __builder.AddAttribute(34, "class", "row p-1 align-items-center");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "col-sm-5 text-end");
            __builder.OpenElement(37, "b");
            __builder.AddContent(38, this.Localizer.Get("SelectedCertificate"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(39, "\r\n        ");
            __builder.OpenElement(40, "div");
            __builder.AddAttribute(41, "class", "col-sm-6");
            // The certificate list is given the negated SslEnabled flag, so it follows the
            // checkbox. Its items come from the helper's Certificates, and the chosen value is
            // stored in SelectedCertificateThumbprint through the callback.
            __Blazor.BRIMERIO.Components.Controls.SettingsSslControl.TypeInference.CreateRadzenDropDown_1<string>(__builder, 42, 43, "certList", 44, !this.Settings!.SslEnabled, 45, "form-select", 46, this.CertificateHelper!.Certificates, 47, "Text", 48, "Value", 49, this.Settings.SelectedCertificateThumbprint, 50, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.Settings.SelectedCertificateThumbprint = __value, this.Settings.SelectedCertificateThumbprint)), 51, () => this.Settings.SelectedCertificateThumbprint);
            __builder.CloseElement();
            __builder.AddMarkupContent(52, "\r\n        ");
            __builder.OpenElement(53, "div");
            __builder.AddAttribute(54, "class", "col-sm-1");
            __builder.AddAttribute(55, "align", "right");
            __builder.OpenElement(56, "i");
            __builder.AddAttribute(57, "class", "bi bi-question-circle");
            __builder.AddAttribute(58, "data-bs-toggle", "tooltip");
            __builder.AddAttribute(59, "data-bs-placement", "left");
            __builder.AddAttribute(60, "title", this.Localizer.Get("SelectedCertificateText"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(61, "\r\n\r\n    ");
            __builder.OpenElement(62, "div");
            __builder.AddAttribute(63, "class", "row p-1 align-items-center");
            __builder.OpenElement(64, "div");
            __builder.AddAttribute(65, "class", "col-sm-5 text-end");
            __builder.OpenElement(66, "p");
            __builder.OpenElement(67, "b");
            __builder.AddContent(68, this.Localizer.Get("GetFreeWelteLinCert"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(69, "\r\n        ");
            __builder.OpenElement(70, "div");
            __builder.AddAttribute(71, "class", "col-sm-6");
            __builder.AddAttribute(72, "style", "font-weight:500");
            __builder.OpenElement(73, "p");
            __builder.AddAttribute(74, "class", "rz-color-danger");
            // The cast to MarkupString puts the resource text into the page as HTML instead of
            // encoding it. An empty string renders an empty paragraph.
            __builder.AddContent(75, (Microsoft.AspNetCore.Components.MarkupString)this._certError);
            __builder.CloseElement();
            __builder.AddMarkupContent(76, "\r\n            ");
            __builder.OpenElement(77, "p");
            __builder.AddAttribute(78, "class", "rz-color-success");
            __builder.AddContent(79, (Microsoft.AspNetCore.Components.MarkupString)this._certInfo);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(80, "\r\n        <div class=\"col-sm-1\"></div>\r\n        \r\n        <div class=\"col-sm-5\"></div>\r\n        ");
            __builder.OpenElement(81, "div");
            __builder.AddAttribute(82, "class", "col-sm-6 py-1");
            __builder.AddAttribute(83, "align", "right");
            // The refresh button appears for every status except Empty and OtherCert, so it is
            // hidden while a certificate from another source is installed.
            if (this.CertificateHelper!.CertificateStatus != CertificateStatus.Empty && this.CertificateHelper.CertificateStatus != CertificateStatus.OtherCert)
            {
                    __builder.OpenComponent<RadzenButton>(84);
                    __builder.AddComponentParameter(85, "ButtonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Radzen.ButtonType>(ButtonType.Button));
                    __builder.AddComponentParameter(86, "ButtonStyle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Radzen.ButtonStyle>(ButtonStyle.Dark));
                    __builder.AddComponentParameter(87, "Icon", "refresh");
                    // Clicking awaits UpdateCertAsync. The component redraws after the handler
                    // completes, so the new status and the button's visibility show then.
                    __builder.AddComponentParameter(88, "Click", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.UpdateCertAsync));
                    __builder.AddComponentParameter(89, "Text", this.Localizer.Get("GetCert"));
                    __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(90, "\r\n\r\n");
            __builder.OpenElement(91, "div");
            __builder.AddAttribute(92, "class", "container border border-primary bg-light my-1 py-2");
            __builder.OpenElement(93, "div");
            __builder.AddAttribute(94, "class", "row p-1 align-items-center");
            __builder.OpenElement(95, "div");
            __builder.AddAttribute(96, "class", "col-sm-5 text-end");
            __builder.OpenElement(97, "label");
            __builder.OpenElement(98, "b");
            __builder.AddContent(99, this.Localizer.Get("CertPassword"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(100, "\r\n\r\n        ");
            __builder.OpenElement(101, "div");
            __builder.AddAttribute(102, "class", "col-sm-6");
            __builder.OpenComponent<RadzenPassword>(103);
            __builder.AddComponentParameter(104, "class", "form-select");
            __builder.AddComponentParameter(105, "Value", this._certPassword);
            // Changes are written into _certPassword, which the upload reads when a file is
            // chosen.
            __builder.AddComponentParameter(106, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this._certPassword = __value, this._certPassword)));
            __builder.AddComponentParameter(107, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => this._certPassword));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(108, "\r\n\r\n    ");
            __builder.OpenElement(109, "div");
            __builder.AddAttribute(110, "class", "row p-1 align-items-center");
            __builder.OpenElement(111, "div");
            __builder.AddAttribute(112, "class", "col-sm-5 text-end");
            __builder.OpenElement(113, "label");
            __builder.OpenElement(114, "b");
            __builder.AddContent(115, this.Localizer.Get("UploadCertificate"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(116, "\r\n        ");
            __builder.OpenElement(117, "div");
            __builder.AddAttribute(118, "class", "col-sm-6");
            __builder.OpenComponent<RadzenUpload>(119);
            __builder.AddComponentParameter(120, "id", "upload");
            __builder.AddComponentParameter(121, "Icon", "upload");
            // Limits the browser's file picker to .pfx and .p12 files; the content itself is still
            // checked by LoadPkcs12.
            __builder.AddComponentParameter(122, "Accept", ".pfx,.p12");
            __builder.AddComponentParameter(123, "Auto", true);
            __builder.AddComponentParameter(124, "Multiple", false);
            // Choosing a file starts the install through UploadChange.
            __builder.AddComponentParameter(125, "Change", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Radzen.UploadChangeEventArgs>(this, this.UploadChange));
            __builder.AddComponentParameter(126, "Style", "width:100%");
            __builder.AddComponentParameter(127, "ChooseText", this.Localizer.Get("ButtonUpload"));
            // Keeps the upload instance in _upload so UploadFile can call ClearFiles on it.
            __builder.AddComponentReferenceCapture(128, __value => this._upload = (RadzenUpload)__value);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(129, "\r\n        ");
            __builder.OpenElement(130, "div");
            __builder.AddAttribute(131, "class", "col-sm-1");
            __builder.AddAttribute(132, "align", "right");
            __builder.OpenElement(133, "i");
            __builder.AddAttribute(134, "class", "bi bi-question-circle");
            __builder.AddAttribute(135, "data-bs-toggle", "tooltip");
            __builder.AddAttribute(136, "data-bs-placement", "left");
            __builder.AddAttribute(137, "title", this.Localizer.Get("UploadCertificateText"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(138, "\r\n\r\n    ");
            __builder.OpenElement(139, "div");
            __builder.AddAttribute(140, "class", "row p-1 align-items-center");
            __builder.AddMarkupContent(141, "<div class=\"col-sm-5\"></div>\r\n        ");
            __builder.OpenElement(142, "div");
            __builder.AddAttribute(143, "class", "col-sm-7");
            __builder.OpenElement(144, "p");
            __builder.AddAttribute(145, "class", "text-danger");
            __builder.OpenElement(146, "b");
            // Added as plain content, so exception messages are HTML-encoded, unlike the
            // MarkupString status lines.
            __builder.AddContent(147, this._error);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(148, "\r\n\r\n\r\n");
            // Styles the upload through the "upload" id set among its parameters above, widening
            // its choose button to the full column.
            __builder.AddMarkupContent(149, "<style>\r\n    #upload {\r\n        left: 0;\r\n        --rz-upload-button-bar-background-color: transparent;\r\n        --rz-upload-button-bar-padding: 0;\r\n    }\r\n\r\n        #upload .rz-fileupload-buttonbar .rz-fileupload-choose {\r\n            width: 100%;\r\n            text-align: center;\r\n            font-size: 14px;\r\n            padding: 10px 0;\r\n        }\r\n</style>");
    }
#pragma warning restore IDE0051
#pragma warning restore SA1204
}
