/*
 * Renders the NOTICE-BRIMERIO.md file from the application's base directory as Markdown;
 * GetMessage returns a fragment that places a RadzenMarkdown component holding the file's text.
 */
using Microsoft.AspNetCore.Components;

using BRIMERIO.Application.Interfaces.Platform;
using BRIMERIO.Service;

using Radzen;
using Radzen.Blazor;

namespace BRIMERIO.Components.Controls;

public partial class HelpDocumentationControl
{
    [Parameter]
    public string Version { get; set; } = string.Empty;

    [Inject]
    private DialogService DialogService { get; set; } = null!;

    [Inject]
    private IRuntimeSettings Settings { get; set; } = null!;

    [Inject]
    private CommonLocalizationService Localizer { get; set; } = null!;

    private RenderFragment GetMessage()
    {
        return builder =>
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // The file is read inside the fragment, so it is reread on every render, and a missing
            // or unreadable file throws during rendering rather than when GetMessage is called.
            var text = File.ReadAllText(Path.Combine(path, "NOTICE-BRIMERIO.md"));
            builder.OpenComponent<RadzenMarkdown>(0);
            builder.AddAttribute(1, "Text", text);
            builder.CloseComponent();
        };
    }
}
