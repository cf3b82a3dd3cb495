namespace BRIMERIO.Core.Enums;

/// <summary>
/// Kind of a result file; the lower-case name is the file extension. Pdf keeps the number of
/// PublicModels.Enums.ResultType.Pdf, Xml takes that of its device result (Cyletor). Result and
/// ResultPdf are the names the result service uses for the same two kinds.
/// </summary>
public enum ResultType
{
    Xml = 1,
    Pdf = 2,
    Result = Xml,
    ResultPdf = Pdf
}
