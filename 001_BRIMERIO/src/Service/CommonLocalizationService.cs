/*
 * Looks up text in the CommonResources resource set, located through the assembly that contains
 * the CommonResources type, with one plain-text and one HTML localizer built once in the
 * constructor. If the assembly name or its simple name can't be read, both localizers stay null
 * and every lookup returns the key itself.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.Extensions.Localization;
using BRIMERIO.Resources;

namespace BRIMERIO.Service;

public class CommonLocalizationService
{
    private readonly IStringLocalizer _stringLocalizer;
    private readonly IHtmlLocalizer _htmlLocalizer;

    public CommonLocalizationService(IStringLocalizerFactory stringFactory, IHtmlLocalizerFactory htmlFactory)
    {
        var assemblyFullName = typeof(CommonResources).GetTypeInfo()
            .Assembly.FullName;

        if (assemblyFullName != null)
        {
            var assemblyName = new AssemblyName(assemblyFullName);

            if (assemblyName.Name != null)
            {
                _stringLocalizer = stringFactory.Create("CommonResources", assemblyName.Name);
                _htmlLocalizer = htmlFactory.Create("CommonResources", assemblyName.Name);
            }
        }
    }

    public string Get(string key)
    {
        if (_stringLocalizer == null)
        {
            return key;
        }

        var value = _stringLocalizer[key];
        return value;
    }

    public string GetHtml(string key)
    {
        // Without a localizer, the key is wrapped as its own localized value, so Value yields the
        // key unchanged.
        var localized = _htmlLocalizer == null ? new LocalizedHtmlString(key, key) : _htmlLocalizer[key];
        var value = localized.Value;

        return value;
    }
}
