/*
 * Describes HTTP and optional HTTPS listening endpoints as a Kestrel → Endpoints → Http/Https
 * object tree. The two factories build it either with both endpoints, the HTTPS one bound to a
 * certificate picked by subject, or with HTTP alone.
 */
namespace BRIMERIO.Model;

public class Certificate
{
    /// <summary>
    /// Kept as the text "true", not a bool; with Location and Store it defaults the lookup to the
    /// LocalMachine My store.
    /// </summary>
    public string AllowInvalid { get; set; } = "true";

    public string Location { get; set; } = "LocalMachine";

    public string Store { get; set; } = "My";

    public string Subject { get; set; } = string.Empty;
}

public class EndpointConfig
{
    public Kestrel Kestrel { get; set; }

    public static EndpointConfig CreateWithHttps(string subject)
    {
        return new()
        {
            Kestrel = new()
            {
                Endpoints = new()
                {
                    Http = new(), 
                    Https = new() { Certificate = new() { Subject = subject } }
                }
            }
        };
    }

    /// <summary>
    /// Https stays null, so only the HTTP URL is present.
    /// </summary>
    public static EndpointConfig CreateOnlyHttp() => new()
    {
        Kestrel = new()
        {
            Endpoints = new()
            {
                Http = new()
            }
        }
    };
}

public class Http
{
    public string Url { get; set; } = "http://*:23235";
}

public class Https
{
    public Certificate Certificate { get; set; }

    public string Url { get; set; } = "https://*:23236";
}

public class Endpoints
{
    public Http Http { get; set; }

    public Https Https { get; set; }
}

public class Kestrel
{
    public Endpoints Endpoints { get; set; }
}
