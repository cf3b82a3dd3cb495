/*
 * Numeric custom error types for ErrorOr, used by MyError when it builds errors.
 */
namespace BRIMERIO.Application.Errors;

public static class MyErrorTypes
{
    public const int ServiceUnavailable = 10;
    public const int ApiNotEnabled = 11;
    public const int BusinessRule = 12;
}
