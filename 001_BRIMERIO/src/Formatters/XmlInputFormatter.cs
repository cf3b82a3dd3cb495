/*
 * Lets MVC bind an application/xml or text/xml request body to a string parameter. The whole body
 * is passed on as raw text without XML parsing, in UTF-8 or UTF-16 LE.
 */
using Microsoft.AspNetCore.Mvc.Formatters;

namespace BRIMERIO.Formatters;

public class XmlInputFormatter : TextInputFormatter
{
    public XmlInputFormatter()
    {
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/xml"));
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/xml"));

        SupportedEncodings.Add(UTF8EncodingWithoutBOM);
        SupportedEncodings.Add(UTF16EncodingLittleEndian);
    }

    /// <summary>
    /// Only string targets qualify, so typed XML models are not bound by this formatter.
    /// </summary>
    protected override bool CanReadType(Type type) => type is { } && type == typeof(string);

    public async override Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, System.Text.Encoding effectiveEncoding)
    {
        using var reader = new StreamReader(context.HttpContext.Request.Body, effectiveEncoding);
        string data = await reader.ReadToEndAsync(context.HttpContext.RequestAborted);
        return InputFormatterResult.Success(data);
    }
}
