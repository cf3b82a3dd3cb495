/*
 * Tracks which of four tabs is selected: the matching property holds "active", the others stay
 * empty, and Main starts selected.
 */
namespace BRIMERIO.Model;

public class TabStateModel
{
    public string Main { get; private set; } = "active";
    public string Settings { get; private set; } = string.Empty;
    public string Cloud { get; private set; } = string.Empty;
    public string Help { get; private set; } = string.Empty;
    public void SetActiveTab(string tab)
    {
        // Clearing all four first keeps at most one tab active; an unrecognised name leaves none
        // active.
        Main = string.Empty;
        Settings = string.Empty;
        Cloud = string.Empty;
        Help = string.Empty;
        // Matching ignores case, and an empty name selects Main.
        switch (tab.ToLower())
        {
            case "":
            case "main":
                Main = "active";
                break;
            case "settings":
                Settings = "active";
                break;
            case "cloud":
                Cloud = "active";
                break;
            case "help":
                Help = "active";
                break;
            default:
                break;
        }
    }
}
