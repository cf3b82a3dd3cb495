/*
 * Parses one colon-separated passwd line into a user name, ids and info text. A line with fewer
 * than five fields leaves the strings empty and IsValid false. Groups stays empty here and
 * IsDisabled is never set from the line.
 */
using System.Collections.Generic;

namespace BRIMERIO.Platform.Linux;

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
      // A non-numeric id marks the line invalid.
      UserId = int.TryParse(split_values[2], out var userId) ? userId : -1;
      // A non-numeric group id becomes -1 but does not affect IsValid.
      GroupId = int.TryParse(split_values[3], out var groupId) ? groupId : -1;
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
