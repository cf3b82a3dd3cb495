/*
 * Parses one colon-separated group line into a name, numeric id and member set. A line with fewer
 * than four fields leaves the name and members empty and IsValid false.
 */
using System.Collections.Generic;

namespace BRIMERIO.Platform.Linux;

public class GroupParser
{
  public GroupParser(string groupLine)
  {
    GroupMembers = new HashSet<string>();
    GroupName = string.Empty;

    var split_values = groupLine.Split(':');
    if (split_values.Length >= 4)
    {
      GroupName = split_values[0];
      GroupId = int.TryParse(split_values[2], out var groupId) ? groupId : -1;

      string user_list_str = split_values[3];
      // An empty fourth field gives no members rather than one empty name, and repeated names
      // collapse into one entry in the set.
      if (!string.IsNullOrEmpty(user_list_str))
      {
        foreach (var sv in user_list_str.Split(','))
        {
          GroupMembers.Add(sv);
        }
      }

      IsValid = GroupId >= 0;
    }
  }

  public int GroupId { get; }
  public HashSet<string> GroupMembers { get; }
  public string GroupName { get; }
  public bool IsValid { get; }
}
