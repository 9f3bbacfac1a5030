/*
 * Holds one AI group's shared GroupInfo and whether it accepts newcomers, and keeps membership and
 * the leader flag consistent: adding skips duplicates, and removing the leader hands leadership to
 * a random remaining member.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIGroup
{
    public GroupInfo info;

    public bool canAllowMore;

    public AIGroup(GroupInfo _info, bool canHaveMore)
    {
        info = _info;
        canAllowMore = canHaveMore;
    }

    public void AssignNewLeader(GroupManager _leader)
    {
        // Returns early when the leader is unchanged; otherwise the old leader's isLeader is
        // cleared before the new one is set, so only one member carries the flag.
        if(info.leader == _leader)
        {
            return;
        }
        if(info.leader)
        {
            info.leader.isLeader = false;
        }
        info.leader = _leader;
        _leader.isLeader = true;
    }

    public void RegisterNewAIToGroup(GroupManager ai)
    {
        if(info.inGroup.Contains(ai))
        {
            return;
        }
        info.inGroup.Add(ai);
    }

    public void RemoveAIFromGroup(GroupManager ai)
    {
        if (!info.inGroup.Contains(ai))
        {
            return;
        }

        info.inGroup.Remove(ai);

        // An emptied group keeps its last leader reference, since no member is left to take over.
        if (info.inGroup.Count <= 0)
        {
            return;
        }

        if (ai == info.leader)
        {
            AssignNewLeader(info.inGroup[Random.Range(0, info.inGroup.Count)]);
        }
    }

    public Vector3 GetFollowPosition()
    {
        return Vector3.zero;
    }
}
