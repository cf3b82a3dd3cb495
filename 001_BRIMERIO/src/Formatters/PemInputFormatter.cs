/*
 * Lets MVC bind a text/plain or application/x-pem-file request body to a string parameter, reading
 * the whole body unparsed in UTF-8 or UTF-16 LE.
 */
using Microsoft.AspNetCore.Mvc.Formatters;

namespace BRIMERIO.Formatters;

public class PemInputFormatter : TextInputFormatter
{
    public PemInputFormatter()
    {
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("text/plain"));
        SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-pem-file"));

        SupportedEncodings.Add(UTF8EncodingWithoutBOM);
        SupportedEncodings.Add(UTF16EncodingLittleEndian);
    }

    /// <summary>
    /// Only string targets are accepted, so other parameter types are left to other formatters.
    /// </summary>
    protected override bool CanReadType(Type type) => type is { } && type == typeof(string);

    public async override Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, System.Text.Encoding effectiveEncoding)
    {
        using var reader = new StreamReader(context.HttpContext.Request.Body, effectiveEncoding);
        // The request's abort token cancels the read if the client disconnects.
        string data = await reader.ReadToEndAsync(context.HttpContext.RequestAborted);
        return InputFormatterResult.Success(data);
    }
}
