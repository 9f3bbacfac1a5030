/*
 * Tests the AI's rules directly, without menus: a grid path search around walls, how a group keeps
 * exactly one leader, and how a helper hands out its interaction points. Each test builds its
 * scene from new GameObjects, steps the engine loop by hand and asserts on what the components
 * leave behind. Path requests answer through a callback, so the Request helper stores the answer
 * in fields that the asserts then read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules the chicken AI rests on: path finding, groups and interaction points.</summary>
	public class AIRulesTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this reset runs before each test and the
		/// one in Dispose runs after it.
		/// </summary>
		public AIRulesTests()
		{
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		/// <summary>
		/// A box one unit tall on layer 8, centred at the given x and z. The path test names that
		/// layer UnWalkable before the grid is built, so the cells these boxes cover are closed.
		/// </summary>
		static void Wall(float x, float z, float sizeX, float sizeZ)
		{
			GameObject wall = new GameObject("Wall");
			wall.layer = 8;
			wall.transform.position = new Vector3(x, 0, z);
			wall.AddComponent<BoxCollider>().size = new Vector3(sizeX, 1, sizeZ);
		}

		/// <summary>
		/// Both are written only by the path callback. found stays null until an answer arrives,
		/// then holds true or false.
		/// </summary>
		Vector3[] path;
		bool? found;

		/// <summary>
		/// Steps one frame at a time, at most five, until the callback has run. If no answer
		/// arrives, found is still null and the callers' asserts fail.
		/// </summary>
		void Request(Vector3 from, Vector3 to)
		{
			found = null;
			PathRequestManager.RequestPath(new PathRequest(from, to, (p, success, request) => { path = p; found = success; }));
			for (int i = 0; i < 5 && found == null; i++)
			{
				EngineLoop.Step();
			}
		}

		[Fact]
		public void PathGoesTheShortestWayRoundAWallAndFailsWhenTheGoalIsWalledOff()
		{
			// A 4 x 4 grid of 0.4 cells (centres -1.8 .. 1.8); a wall on the cells at z 0.6 from x -1.8 to 0.2, and the
			// corner cell (-1.8, 1.8) closed off.
			LayerMask.SetLayerName(8, "UnWalkable");
			Wall(-0.875f, 0.6f, 2.25f, 0.1f);
			Wall(-1.4f, 1.8f, 0.1f, 0.1f);
			Wall(-1.8f, 1.4f, 0.1f, 0.1f);
			GameObject gridObject = new GameObject("A*");
			// The object stays inactive until gridWorldSize is set, so the components are
			// activated with the 4 x 4 size already in place.
			gridObject.SetActive(false);
			gridObject.AddComponent<Grid>().gridWorldSize = new Vector2(4, 4);
			gridObject.AddComponent<Pathfinding>();
			gridObject.AddComponent<PathRequestManager>();
			gridObject.SetActive(true);
			EngineLoop.Step();

			Vector3 start = new Vector3(-0.2f, 0, -1.8f), goal = new Vector3(-1f, 0, 1.8f);
			Request(start, goal);
			Assert.True(found);
			Assert.True(goal == path[path.Length - 1]);
			// Round the wall's end at x 0.6: 2 + 9 + 4 cells of 0.4.
			float length = 0;
			Vector3 from = start;
			foreach (Vector3 point in path)
			{
				// Each leg must run along x or along z, so the summed |dx| + |dz| is the path's
				// true length.
				float dx = Math.Abs(point.x - from.x), dz = Math.Abs(point.z - from.z);
				Assert.True(dx < 0.01f || dz < 0.01f);
				length += dx + dz;
				from = point;
			}
			// The 15 cells of 0.4 give 6, checked to three decimal places.
			Assert.Equal(6f, length, 3);

			// A unit given a second path follows it from its first point (Unit.cs:32 went on from the first one's end).
			Unit unit = new GameObject("Unit").AddComponent<Unit>();
			unit.transform.position = start;
			// The second path is the first one reversed with the start appended, so after 40
			// frames on each path the unit must stand back at the start.
			foreach (Vector3[] way in new[] { path, path.Reverse().Append(start).ToArray() })
			{
				unit.OnPathFound(way, true);
				for (int i = 0; i < 40; i++)
				{
					EngineLoop.Step();
				}
				Assert.True(way.Last() == unit.transform.position);
			}

			// (-1.8, 1.8) is the closed-off corner, so the request fails and the callback gets an
			// empty array, not null.
			Request(start, new Vector3(-1.8f, 0, 1.8f));
			Assert.False(found);
			Assert.Empty(path);
		}

		[Fact]
		public void GroupHasOneLeaderAndKeepsOneWhenTheLeaderLeaves()
		{
			List<GroupManager> members = new List<GroupManager>();
			for (int i = 0; i < 3; i++)
			{
				members.Add(new GameObject("Chicken " + i).AddComponent<GroupManager>());
			}

			Assert.True(GroupManagement.StartNewGroup(members, true));
			AIGroup group = members[0].ThisAIsGroup();
			Assert.All(members, m => Assert.Same(group, m.ThisAIsGroup()));
			GroupManager leader = members.Single(m => m.isLeader);
			Assert.Same(leader, group.info.leader);

			// Leaving takes the leader out but keeps the group registered; the two members left
			// must hold exactly one new leader, and it must match group.info.leader.
			leader.AbandonGroup();
			Assert.False(leader.HasGroup());
			Assert.False(leader.isLeader);
			Assert.Contains(group, GroupManagement.groups);
			Assert.Equal(2, group.info.inGroup.Count);
			Assert.DoesNotContain(leader, group.info.inGroup);
			GroupManager next = group.info.inGroup.Single(m => m.isLeader);
			Assert.Same(next, group.info.leader);
		}

		/// <summary>
		/// The object is made inactive before the component is added, so the chicken exists without
		/// having been activated.
		/// </summary>
		static ChickenAI Unstarted(string name)
		{
			GameObject chicken = new GameObject(name);
			chicken.SetActive(false);
			return chicken.AddComponent<ChickenAI>();
		}

		[Fact]
		public void ChickenAtAFullHelperGetsNoPointUntilOneLeaves()
		{
			InteractionHelperBase helper = new GameObject("Feeder").AddComponent<InteractionHelperBase>();
			AIInteractionPoint spot = new GameObject("Point").AddComponent<AIInteractionPoint>();
			spot.transform.parent = helper.transform;
			helper.points = new[] { spot };
			ChickenAI first = Unstarted("First"), second = Unstarted("Second");
			EngineLoop.Step();

			// The helper has one point: the first chicken takes it, the second is refused and gets
			// null, and the point is free again once the first chicken unregisters.
			Assert.True(AIInteractionManager.RegisterAIToHelper(helper, first));
			Assert.Same(spot, AIInteractionManager.GetPoint(helper, first));
			Assert.False(AIInteractionManager.RegisterAIToHelper(helper, second));
			Assert.Null(AIInteractionManager.GetPoint(helper, second));

			AIInteractionManager.UnRegisterAIToHelper(helper, first);
			Assert.True(AIInteractionManager.RegisterAIToHelper(helper, second));
			Assert.Same(spot, AIInteractionManager.GetPoint(helper, second));
		}
	}
}
