using Bunit;
using BRIMERIO.Service;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.Extensions.DependencyInjection;
using Radzen;

namespace BRIMERIO.Tests.Ui;

/// <summary>
/// A bUnit context with what every control of the admin UI takes, registered as Program.cs does:
/// localization of the CommonResources texts, Radzen's services and loggers. JS calls (addTooltips,
/// eval, Radzen) are answered loosely.
/// </summary>
internal static class UiContext
{
    public static BunitContext Create()
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddLogging();
        context.Services.AddLocalization(options => options.ResourcesPath = "Resources");
        context.Services.AddSingleton<IHtmlLocalizerFactory, HtmlLocalizerFactory>();
        context.Services.AddSingleton<CommonLocalizationService>();
        context.Services.AddRadzenComponents();
        return context;
    }
}
