/*
 * Keeps a static registry of every AIGroup and provides the operations that form, join, leave and
 * re-lead groups. Groups are started from a list of GroupManager members or from a dice roll
 * between two AIs, and joining goes through the leader's group only when it accepts more members.
 * Leaving as leader passes leadership to another member first, and a group whose leadership cannot
 * be passed is dropped from the registry.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class GroupManagement : MonoBehaviour
{
    public static List<AIGroup> groups = new List<AIGroup>();

    [ShowInInspector]
    public List<AIGroup> _groups = new List<AIGroup>();

    void Update()
    {
        // Points the inspector-visible field at the shared static list each frame so Odin can show
        // it.
        _groups = groups;
    }

    /// <summary>
    /// Create a new group for some AI
    /// </summary>
    /// <param name="inGroup">The AI to put in the group</param>
    /// <param name="canAllowMore">Whether more AI may join the group later</param>
    public static bool StartNewGroup(List<GroupManager> inGroup, bool canAllowMore)
    {
        if(inGroup.Count < 1)
        {
            return false;
        }

        GroupInfo info = new GroupInfo(AssignLeader(inGroup), inGroup);

        AIGroup group = new AIGroup(info, canAllowMore);

        groups.Add(group);

        for(int i = 0; i < inGroup.Count; i ++)
        {
            if(inGroup[i] == null)
            {
                continue;
            }
            // Members already in a group abandon it before entering the new one; null entries are
            // skipped.
            if(inGroup[i].HasGroup())
            {
                inGroup[i].AbandonGroup();
            }
            inGroup[i].EnterGroup(group);
        }

        return true;
    }

    public static bool RequestStartGroup(IAI requesting, IAI buddy, float chance, bool allowMore)
    {
        if(buddy.DiceRoll(chance))
        {
            //start a new group
            List<GroupManager> groupAIS = new List<GroupManager>();
            groupAIS.Add(requesting.Movement.Group);
            groupAIS.Add(buddy.Movement.Group);

            if(GroupManagement.StartNewGroup(groupAIS, allowMore))
            {
                return true;
            }
        }
        return false;
    }

    public static AIGroup CreateEmptyGroup()
    {
        AIGroup g = new AIGroup(new GroupInfo(null, new List<GroupManager>()), true);
        groups.Add(g);

        return g;
    }

    public static bool ForceMakeGroup(IAI[] inGroup)
    {
        if(inGroup.Length < 2)
        {
            return false;
        }

        // The first two AIs form the group through RequestStartGroup, whose result is not checked;
        // every later AI is added to whatever group the first AI's manager then reports.
        GroupManagement.RequestStartGroup(inGroup[0], inGroup[1], 101, false);
        for(int i = 0; i < inGroup.Length; i ++)
        {
            if(i <= 1)
            {
                continue;
            }

            GroupManagement.AIEnterGroup(inGroup[i].Movement.Group, inGroup[0].Movement.Group.ThisAIsGroup());
        }
        return true;
    }

    public static void AIEnterGroup(GroupManager ai, AIGroup group)
    {
        group.RegisterNewAIToGroup(ai);
        ai.EnterGroup(group);
    }

    /// <summary>
    /// Allow an AI to join a groub if the leader allows
    /// </summary>
    /// <param name="requesting">The AI wanting to join a group</param>
    /// <param name="groupLeader">The leader of the group to join</param>
    /// <returns>Returns true if the requestor joins a group</returns>
    public static bool RequestJoinGroup(IAI requesting, IAI groupLeader, float chance)
    {
        // A group that does not allow more members refuses before any dice roll.
        if(!groupLeader.Movement.Group.ThisAIsGroup().canAllowMore)
        {
            return false;
        }
        if(groupLeader.DiceRoll(chance))
        {
            GroupManagement.AIEnterGroup(requesting.Movement.Group, groupLeader.Movement.Group.ThisAIsGroup());
            return true;
        }
        return false;
    }

    public static void RemoveGroup(AIGroup group)
    {
        if(groups.Contains(group))
        {
            groups.Remove(group);
        }
    }

    public static void AILeaveGroup(GroupManager ai, AIGroup group)
    {
        int count = 0;
        if (group != null)
        {
            if(ai.isLeader)
            {
                GroupManager newLeader = null;
                // Picks random members until one differs from the leaving AI; after 20 tries, or
                // if the group is empty, the group is unregistered and the loop stops.
                while(newLeader == null || newLeader == ai)
                {
                    if (group.info.inGroup.Count <= 0 || group == null || count >= 20)
                    {
                        //remove the group
                        GroupManagement.RemoveGroup(group);
                        break;
                    }
                    newLeader = group.info.inGroup[Random.Range(0, group.info.inGroup.Count)];
                    count ++;
                }
                ChangeLeader(ai.myGroup, newLeader);
            }
            // The leaving AI is removed only after leadership has been reassigned, so
            // RemoveAIFromGroup treats it as an ordinary member.
            group.RemoveAIFromGroup(ai);
        }
    }

    public static GroupManager AssignLeader(List<GroupManager> inGroup)
    {
        // Integer Random.Range excludes its upper bound, so the last member is never chosen: with
        // two members this always returns index 0, and with one it also returns index 0.
        int rand = Random.Range(0, inGroup.Count - 1);
        return inGroup[rand];
    }

    public static void ChangeLeader(AIGroup group, GroupManager newLeader)
    {
        group.AssignNewLeader(newLeader);
    }
}
