namespace BRIMERIO.Platform.Synology.Internal
{
    internal partial class Code
    {
    }
}
