/*
 * Applies the named culture as the process default for new threads and to the current thread; an
 * unknown name throws before any setting changes.
 */
using System.Globalization;

namespace BRIMERIO.Extensions;

public static class CultureExtension
{
    public static void UpdateCulture(this string cultureName)
    {
        var culture = new CultureInfo(cultureName);
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
    }
}
