/*
 * Renders a help panel with a contact link and, for signed-in users, a form whose submit streams a
 * zip of the platform's log files back as a download. The submit runs the parameterless
 * DownloadLogsAsync, which needs the cascaded HttpContext to reach the response. The overload then
 * asks GetZippedLogs for a temporary archive and copies it into the response body. GetZippedLogs
 * returns an empty string only when no platform is injected, and that empty result is logged
 * instead of sent. Users who are not signed in get a login link in place of the form.
 */
namespace BRIMERIO.Components.Controls;

using System.Diagnostics.CodeAnalysis;
using Application.Interfaces.Platform;
using Ionic.Zip;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Service;

public class HelpSupportControl : ComponentBase
{
    /// <summary>
    /// Is null when no request context is cascaded to the component, and the download then does
    /// nothing.
    /// </summary>
    [CascadingParameter]
    public HttpContext? HttpContext { get; set; }

    [Inject]
    private ILogger<HelpSupportControl>? Logger { get; set; }

    [Inject]
    public ISystemPlatform? Platform { get; set; }

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = default!;

#pragma warning disable SA1204
#pragma warning disable IDE0051
    /// <summary>
    /// Target of the form's OnValidSubmit. The EditContext argument is dropped because the callback
    /// factory is given a parameterless Func&lt;Task&gt;. Without a cascaded HttpContext it returns
    /// quietly, so nothing is written and no error is shown.
    /// </summary>
    private async Task DownloadLogsAsync()
    {
        if (this.HttpContext == null)
        {
            return;
        }

        await this.DownloadLogsAsync(this.HttpContext.Response);
    }

    /// <summary>
    /// Sets the download headers before copying any bytes, since response headers can no longer
    /// change once the body has started. A non-empty path from GetZippedLogs names a file that
    /// method created, so the stream below opens it directly.
    /// </summary>
    private async Task DownloadLogsAsync(HttpResponse response)
    {
        this.Logger?.LogDebug("zip logs");
        var zip = this.GetZippedLogs();
        if (!string.IsNullOrEmpty(zip))
        {
            // Uses the local date with the machine name so archives from different servers stay
            // distinct. Example: brimerio-logs-WS01-2024-03-05.zip.
            var name = $"brimerio-logs-{Environment.MachineName}-{DateTime.Now.Date:yyyy-MM-dd}.zip";
            // A generic binary type makes the browser save the archive rather than display it; the
            // attachment disposition supplies the saved file name.
            response.ContentType = "application/octet-stream";
            response.Headers.ContentDisposition = $"attachment; filename={name}";

            // Opens the temporary zip made by GetZippedLogs. It is only read here and deleted when
            // the stream closes.
            await using var stream = new FileStream(zip, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
            await stream.CopyToAsync(response.Body);
        }
        else
        {
            this.Logger?.LogWarning("Zipped logs are empty!");
        }
    }

    /// <summary>
    /// Builds the archive in a fresh file from Path.GetTempFileName, which already exists with zero
    /// length, and returns its path. The caller owns that file and removes it. Only files directly
    /// in the log directory are taken, not subfolders, and each is stored under a "logs" folder
    /// inside the archive. An empty log directory still returns the temp path rather than an empty
    /// string.
    /// </summary>
    private string GetZippedLogs()
    {
        if (this.Platform == null)
        {
            return string.Empty;
        }

        var logDir = this.Platform.LogDirectory;
        var zipped = Path.GetTempFileName();
        this.Logger?.LogDebug("{logDir} {zipped}", logDir, zipped);

        // A missing log directory makes this listing throw, and the exception leaves the method
        // like the AddFile failures described below.
        var files = Directory.EnumerateFiles(logDir);

        // Disposed when the method returns, which is after Save has written the archive.
        using var zip = new ZipFile();
        foreach (var file in files)
        {
            // Files that are locked or missing make AddFile or Save throw. That escapes to the
            // form handler; a failed Save deletes the temporary file first.
            zip.AddFile(file, "logs");
        }

        try
        {
            zip.Save(zipped);
        }
        catch
        {
            // The caller never learns the temp path when Save fails, so the partly written file is
            // removed here before the exception is rethrown.
            File.Delete(zipped);
            throw;
        }

        return zipped;
    }

    /// <summary>
    /// Builds the panel markup. Each sequence number is a fixed constant that the renderer uses to
    /// match nodes between renders, so numbers must stay unique and literal.
    /// </summary>
    protected override void BuildRenderTree(
        [SuppressMessage("roslynator", "RCS1210:Return completed task", Justification = "Required by Blazor engine.")]
        Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
            __builder.OpenElement(0, "h5");
            __builder.AddContent(1, this.Localizer.Get("HelpSupportTitle"));
            __builder.CloseElement();
            __builder.AddMarkupContent(2, "\r\n");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "container border border-info bg-light py-3");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "row p-1 align-items-center");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "col-sm-4 text-end");
            __builder.OpenElement(9, "p");
            __builder.OpenElement(10, "strong");
            __builder.AddContent(11, this.Localizer.Get("HelpSupport"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(12, "\r\n        ");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "col-sm-8");
            __builder.OpenElement(15, "strong");
            __builder.OpenElement(16, "a");
            __builder.AddAttribute(17, "href", this.Localizer.GetHtml("ContactPage"));
            __builder.AddAttribute(18, "target", "_blank");
            __builder.AddMarkupContent(19, "<i class=\"bi bi-box-arrow-up-right\"></i> ");
            __builder.AddContent(20, this.Localizer.Get("Contact"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\r\n\r\n        ");
            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "col-sm-4 text-end");
            __builder.OpenElement(24, "p");
            __builder.OpenElement(25, "strong");
            __builder.AddContent(26, this.Localizer.Get("HelpLogFiles"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n        ");
            // AuthorizeView picks one of the two fragments below from the current authentication
            // state, so only signed-in users get the download form.
            __builder.OpenComponent<AuthorizeView>(28);
            __builder.AddAttribute(29, "Authorized", (Microsoft.AspNetCore.Components.RenderFragment<AuthenticationState>)((helpContext) => (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
                __builder2.OpenElement(30, "div");
                __builder2.AddAttribute(31, "class", "col-sm-8");
                __builder2.OpenComponent<EditForm>(32);
                // The component itself serves as the form model. No validator is placed inside the
                // form, so every submit reaches OnValidSubmit.
                __builder2.AddComponentParameter(33, "Model", this);
                // The form name lets a posted request be matched to this form when the page is
                // rendered statically.
                __builder2.AddComponentParameter(34, "FormName", "HelpLogDownloadForm");
                __builder2.AddComponentParameter(35, "OnValidSubmit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, this.DownloadLogsAsync));
                __builder2.AddAttribute(36, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) => {
                    __builder3.OpenElement(37, "button");
                    __builder3.AddAttribute(38, "type", "submit");
                    __builder3.AddAttribute(39, "class", "a btn btn-link p-0");
                    __builder3.AddMarkupContent(40, "<i class=\"bi bi-box-arrow-up-right\"></i> ");
                    __builder3.AddContent(41, this.Localizer.Get("HelpDownload"));
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(42, "NotAuthorized", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((helpContext) => (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
                __builder2.OpenElement(43, "div");
                __builder2.AddAttribute(44, "class", "col-sm-8");
                __builder2.OpenElement(45, "a");
                __builder2.AddAttribute(46, "type", "button");
                __builder2.AddAttribute(47, "class", "a nav-link p-0");
                // Anonymous users get a link to the login page with r=help in the query string
                // instead of the form.
                __builder2.AddAttribute(48, "href", "/login?r=help");
                __builder2.OpenElement(49, "b");
                __builder2.AddContent(50, this.Localizer.Get("HelpDownload"));
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
    }
#pragma warning restore IDE0051
#pragma warning restore SA1204
}
