/*
 * Builds ErrorOr custom errors that carry the numeric types from MyErrorTypes, an empty code
 * string and a fixed description.
 */
using ErrorOr;

namespace BRIMERIO.Application.Errors;

public static class MyError
{
    public static Error ApiNotEnabled() => Error.Custom(MyErrorTypes.ApiNotEnabled, "", "API is not enabled");

    public static Error ServiceUnavailable() => Error.Custom(MyErrorTypes.ServiceUnavailable, "", "Service is unavailable");
}
