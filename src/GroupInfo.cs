using System.Collections.Generic;

/// <summary>
/// Who leads an AIGroup and who is in it. The member list passed in is kept, not copied.
/// </summary>
[System.Serializable]
public class GroupInfo
{
	public GroupManager leader;
	public List<GroupManager> inGroup;

	public GroupInfo(GroupManager leader, List<GroupManager> inGroup)
	{
		this.leader = leader;
		this.inGroup = inGroup;
	}
}
