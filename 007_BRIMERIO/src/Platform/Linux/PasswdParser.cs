using System.Collections.Generic;

namespace BRIMERIO.Platform.Linux;

/// <summary>
/// Parses one colon-separated account line; field 1 is skipped.
/// </summary>
public class PasswdParser
{
  public PasswdParser(string passwordLine)
  {
    Groups = new HashSet<string>();
    UserName = string.Empty;
    UserInfo = string.Empty;

    var split_values = passwordLine.Split(':');
    if (split_values.Length >= 5)
    {
      UserName = split_values[0];
      // int.Parse throws on a non-numeric id instead of marking the line invalid.
      UserId = int.Parse(split_values[2]);
      GroupId = int.Parse(split_values[3]);
      UserInfo = split_values[4];

      // user_info_str may be empty or contain other info.
      UserInfo = UserInfo.Replace(",,,", "");

      IsValid = UserId >= 0;
    }
  }

  public int GroupId { get; }

  public HashSet<string> Groups { get; }
  public bool IsDisabled { get; set; }
  public bool IsValid { get; }
  public int UserId { get; }
  public string UserInfo { get; }
  public string UserName { get; }
}
