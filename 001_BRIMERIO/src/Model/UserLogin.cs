/*
 * Login credentials; all three nullable properties start null until assigned.
 */
namespace BRIMERIO.Model;

public class UserLogin
{
    public string? Name { get; set; }
    public string? Password { get; set; }
    public string? OneTimeCode { get; set; }
}
