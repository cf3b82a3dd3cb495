namespace BRIMERIO.Core.Domain;

public class M2MPlainTextModel
{
    public string Id { get; set; } = string.Empty;
    public string PlainTextData { get; set; } = string.Empty;
}
