/*
 * Static holder of CSS class names for text colors, with a normal and a darker shade for each of
 * seven roles, so markup can use one shared name instead of repeating literals.
 */
namespace BRIMERIO.Model;

public static class CssColors
{
    public static string Primary = "rz-color-primary";
    public static string Secondary = "rz-color-secondary";
    public static string Info = "rz-color-info";
    public static string Success = "rz-color-success";
    public static string Warning = "rz-color-warning";
    public static string Danger = "rz-color-danger";
    /// <summary>
    /// Base uses numbered shade 400, and BaseDark uses 700, instead of the -darker suffix.
    /// </summary>
    public static string Base = "rz-color-base-400";

    public static string PrimaryDark = "rz-color-primary-darker";
    public static string SecondaryDark = "rz-color-secondary-darker";
    public static string InfoDark = "rz-color-info-darker";
    public static string SuccessDark = "rz-color-success-darker";
    public static string WarningDark = "rz-color-warning-darker";
    public static string DangerDark = "rz-color-danger-darker";
    public static string BaseDark = "rz-color-base-700";
}
