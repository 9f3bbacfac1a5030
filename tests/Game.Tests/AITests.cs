using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The chickens' life and the farm events (the AI scene) on a farm begun from the main menu. The AI clock is
	/// real time, so the waits here are frames in step with the clock.</summary>
	public partial class AITests : IDisposable
	{
		readonly Play play = new Play();
		GameController game;
		ChickenHandler chickens;
		BuildingInScene incubator;

		public void Dispose()
		{
			// The events are static: one left running would carry into the next farm.
			if (GlobalEventManager.instance)
			{
				foreach (ChickenEventBase running in GlobalEventManager.instance.randomEvents.Where(e => e.IsActive()))
				{
					running.EndEvent();
				}
			}
			play.Dispose();
		}

		/// <summary>A new farm past the tutorial with a coop, a feeder, a trough, an incubator and a second coop, and
		/// chickens hatched from the incubator and out of their hatch. The path requests may go to the worker thread.</summary>
		List<ChickenAI> Farm(int count, bool threading = false)
		{
			play.Do("click Canvas/NewGameButton");
			while (!PathRequestManager.instance)
			{
				play.Frames(1);
			}
			PathRequestManager.instance.usingThreading = threading;
			play.Frames(5);
			while (play.Find("Canvas/TutorialPopup").activeSelf)
			{
				play.Do("click Canvas/TutorialPopup");
			}
			game = GameController.instance;
			chickens = ChickenHandler.instance;
			game.AddCash(100000);
			Place(0, -4f, 0f);
			Place(3, 5f, 5f);
			Place(4, 5f, -4f);
			Place(5, -4f, -4f);
			Place(1, -5f, 6f);
			// The farm's periodic check of the interaction points, at once: the new buildings' spots move with them.
			play.Do("call InteractionPointManager:InteractionPointManager.BeginCheckingPoints");
			incubator = game.inScene.First(b => b.thisBuilding.Name == "Incubator");
			// PestEvent keeps the pest list of the first PestController of the test run.
			typeof(PestEvent).GetField("pestsToIns", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PestEvent.instance, PestController.instance.pests);
			List<ChickenAI> hatched = Hatch(count);
			foreach (ChickenAI ai in hatched)
			{
				ai.EndSpawnState();
			}
			Until(() => hatched.All(ai => ai.currentState != "Spawn"), 2f);
			return hatched;
		}

		/// <summary>Places a building as the construction handler does (base id, at x, z).</summary>
		void Place(int id, float x, float z)
		{
			ConstructionHandler build = UnityEngine.Object.FindObjectOfType<ConstructionHandler>();
			build.StartBuilding(id, true);
			play.Frames(1);
			build.MoveBuilding(new Vector3(x, 0f, z));
			play.Frames(2);
			build.StopBuilding(false);
			play.Frames(1);
		}

		/// <summary>Eggs bought in the incubator and hatched at once (the inspector's hatch button).</summary>
		List<ChickenAI> Hatch(int count)
		{
			List<ChickenAI> before = AIManager.allAIInScene.ToList();
			for (int i = 0; i < count; i++)
			{
				chickens.InfoRing.AssignBuildingAsSelected(incubator);
				chickens.BuyNormalEgg();
				play.Do("call ChickenHandler:ChickenHandler.DebugHatchAllEggs");
			}
			return AIManager.allAIInScene.Except(before).ToList();
		}

		/// <summary>Frames in step with the clock until the condition holds or the seconds run out.</summary>
		static bool Until(Func<bool> condition, float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				EngineLoop.StepInRealTime();
			}
			return true;
		}

		/// <summary>Chickens that take no action of their own, and past their hatch wander now, so an event always
		/// finds them free.</summary>
		static void OnlyWander(IEnumerable<ChickenAI> hens)
		{
			foreach (ChickenAction action in hens.SelectMany(h => h.GetComponent<Actions>().myActions))
			{
				action.variables.chanceToHappen = -1;
			}
			foreach (ChickenAI hen in hens.Where(h => h.currentState != "Spawn"))
			{
				hen.ForceState(Wander.instance);
			}
		}

		static ChickenAction Action(ChickenAI ai, string name)
		{
			return ai.GetComponent<Actions>().myActions.First(a => a.variables.name == name);
		}

		/// <summary>The speech bubble a chicken last showed (its emote's material), or null.</summary>
		static string Bubble(ChickenAI ai)
		{
			Transform bubble = ai.transform.Find("EmotePoint/TalkParticle(Clone)");
			return bubble.gameObject.activeSelf ? bubble.GetComponent<Renderer>().material.name : null;
		}

		/// <summary>What the chickens are doing, for a failed check's message.</summary>
		static string Seen(IEnumerable<ChickenAI> hens)
		{
			return string.Join("; ", hens.Select(h => h ? h.name + " " + h.currentState + " at " + h.transform.position + " to " + h.Movement.PathTarget().position + (h.isFlying ? " flying" : "") + (h.isStuck ? " stuck" : "") + (h.Movement.myRigidbody.isKinematic ? " held" : "") + " " + h.MyAnim.myAnimator.State + string.Join(",", h.MyAnim.myAnimator.Parameters.Where(p => p.Value != 0).Select(p => p.Key)) : "gone"));
		}

		string Tap(Vector3 world)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(world);
			return play.Do("tap " + screen.x.ToString(CultureInfo.InvariantCulture) + " " + screen.y.ToString(CultureInfo.InvariantCulture));
		}

		[Fact]
		public void HatchedChickenStandsThenWandersTakesItsActionAndCheersANewBuilding()
		{
			Farm(0);
			ChickenAI chick = Hatch(1).Single();
			Assert.Equal("Spawn", chick.currentState);
			Assert.True(chick.MyAnim.myAnimator.GetBool("Spawn"));
			Assert.Same(AIManager.AIManagerTransform(), chick.transform.parent);

			OnlyWander(new[] { chick });
			chick.EndSpawnState();
			Assert.True(Until(() => chick.currentState == "Wander", 5f));
			// Asked for the state it is in, it stays in it (ChickenAI.cs:917 compared the state with its name).
			float since = chick.lastStateChangeTime;
			chick.ChangeState(Wander.instance);
			Assert.Equal(since, chick.lastStateChangeTime);
			// The last base building can be a favourite too (ChickenAssigner.cs:10 never drew it).
			Assert.Contains(AIInteractionEnum.JukeBox, Enumerable.Range(0, 100).Select(i => ChickenAssigner.AssignFavouriteObject(chick, "Hen").favType).ToList());
			Action(chick, "Eat").forceAction = true;
			BuildingInScene feeder = game.inScene.First(b => b.thisBuilding.Name == "Feeder");
			Assert.True(Until(() => chick.currentState == "Eat" && chick.AtWantedLocation(), 60f), Seen(new[] { chick }));
			Assert.True(Vector3.Distance(chick.transform.position, feeder.transform.position) < 2f, Seen(new[] { chick }));
			Assert.True(Until(() => chick.MyAnim.myAnimator.GetBool("Peck"), 3f));

			// A fun building placed nearby (ChickenAI.cs:380 took the base id for a slot and threw here).
			Place(12, chick.transform.position.x - 2.5f, chick.transform.position.z);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ConstructionHandler>().CurrentBuilding);
			Assert.True(Until(() => Bubble(chick) != null, 2f));
			Assert.Contains(Bubble(chick), new[] { "Happy", "Love" });

			// A jukebox whose three spots are all covered may not be placed, though going from spot to spot the checker
			// leaves one cover as it meets the next (InteractionPointColChecker.cs:139 counted each spot afresh).
			ConstructionHandler build = UnityEngine.Object.FindObjectOfType<ConstructionHandler>();
			Vector3 at = new Vector3(1f, 0f, -7f);
			foreach (float angle in new[] { 0f, 120f, 240f })
			{
				GameObject cover = new GameObject("Cover");
				cover.layer = 9;
				cover.transform.position = at + Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, -0.95f);
				cover.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
			}
			build.StartBuilding(17, true);
			play.Frames(1);
			build.MoveBuilding(at);
			play.Do("wait 1");
			Assert.False(build.interactionColChecker.canPlace);
			build.MoveBuilding(at + new Vector3(-2.5f, 0f, 0f));
			Assert.True(Until(() => build.interactionColChecker.canPlace, 3f));
			build.StopBuilding(true);
		}

		[Fact]
		public void AtNightChickensSleepInTheirCoopAndComeOutInTheMorningStillHeedingTheFarm()
		{
			List<ChickenAI> hens = Farm(1);
			play.Do("call WeatherHandler:WeatherHandler.LoadWeather 1 Sunny");
			play.Do("call AIManager:AIManager.EveryoneSleep");
			Assert.True(Until(() => AIManager.inCoops.Count == 1, 30f), Seen(hens));
			Assert.All(hens, h => Assert.False(h.gameObject.activeSelf));
			Assert.True(hens[0].ThisChicken.isInCoop);

			play.Do("call WeatherHandler:WeatherHandler.LoadWeather 0 Sunny");
			Assert.True(Until(() => hens.All(h => h.gameObject.activeSelf && h.currentState != "ExitCoop" && h.currentState != "Sleep"), 30f), Seen(hens));
			Assert.False(hens[0].ThisChicken.isInCoop);
			Assert.All(hens, h => Assert.True(h.Movement.usingAStar));

			// A chick hatched close by still gets a welcome: the hatch news was taken up again on leaving the coop.
			Hatch(1);
			Assert.True(Until(() => hens.All(h => Bubble(h) == "Love"), 3f), Seen(hens));
		}

		[Fact]
		public void LegendaryChickenArrivesHoversAndIsSentIntoTheFarm()
		{
			Farm(0);
			play.Do("call MissionsHandler:MissionsHandler.UnlockLegendary 0");
			LegendaryChickenAI legend = UnityEngine.Object.FindObjectOfType<LegendaryChickenAI>();
			Assert.Equal("Popahkay", legend.name);
			Assert.Contains(legend, AIManager.activeLegendary);
			Transform body = legend.GetComponentInChildren<Renderer>().transform;
			Assert.True(Until(() => body.localPosition.y > 0.3f, 3f));
			// The arrival camera hands it to Wander when it closes.
			MissionsHandler missions = UnityEngine.Object.FindObjectOfType<MissionsHandler>();
			Assert.True(Until(() => !missions.LegendUIObject.activeSelf, 6f));

			play.Do("call AIManager/Popahkay:LegendaryChickenAI.EnterTheFarm");
			Assert.Equal("EnterFarm", legend.currentState);

			// Leaving, it is taken off the farm's lists (AIManager.cs:126 looked for it among the others only).
			legend.BeginLeaveFarm();
			Assert.DoesNotContain(legend, AIManager.activeOnFarm);
			Assert.DoesNotContain(legend, AIManager.activeLegendary);
			// One without chicken data of its own still comes alive (ChickenAI.cs:179 threw in its Start).
			ChickenAI bare = UnityEngine.Object.Instantiate(chickens.LegendaryChooks[1].Prefab).GetComponent<ChickenAI>();
			bare.startState = SpawnState.instance;
			play.Frames(2);
			Assert.Equal("Spawn", bare.currentState);
		}

		[Fact]
		public void ASpeedLegendaryLetsTheFarmChickensRunFaster()
		{
			ChickenAI hen = Farm(1).Single();
			OnlyWander(new[] { hen });
			play.Do("call MissionsHandler:MissionsHandler.UnlockLegendary 1");
			Assert.Equal(25f, game.LegendaryChookSpeedEffect);
			// Off to the far feeder, her speed tops out a quarter above her stats' speed.
			hen.ChangeState("Eat");
			Assert.True(Until(() => hen.Movement.myRigidbody.velocity.magnitude > hen.Movement.Stats.currentSpeed * 1.2f, 20f), Seen(new[] { hen }));
		}

		[Fact]
		public void ChickenOffTheFarmFliesBackAndAStuckOneTakesOff()
		{
			ChickenAI hen = Farm(1).Single();
			OnlyWander(new[] { hen });
			hen.transform.position = new Vector3(14f, 0f, 0f);
			Assert.True(Until(() => hen.currentState == "OutOfBounds", 1f));
			Assert.Equal(15, hen.gameObject.layer);
			Assert.True(hen.MyAnim.myAnimator.GetBool("Fly"));
			Assert.True(Until(() => hen.currentState != "OutOfBounds", 15f));
			Assert.True(FarmBoundsHandler.instance.CurrentFarmBounds.Contains(hen.transform.position));
			Assert.Equal(10, hen.gameObject.layer);

			// Too slow to cover a unit in two seconds towards the far feeder: stuck, so it flies (a stuck chicken
			// within 3.5 of its target lands in the same frame).
			hen.ChangeState("Eat");
			hen.Movement.Stats.currentSpeed = 0.05f;
			Assert.True(Until(() => hen.isFlying, 15f), Seen(new[] { hen }));
			Assert.True(hen.MyAnim.myAnimator.GetBool("Fly"));
			Assert.Equal(19, hen.groupTriggerCollider.gameObject.layer);
		}

		[Fact]
		public void BitingABusyBuddyFallsBackToAPlainWander()
		{
			List<ChickenAI> hens = Farm(2);
			OnlyWander(hens);
			hens[1].ChickieSelectedInMenu();
			hens[0].ForceState(Wander.instance);
			hens[0].ChangeState("BiteChicken");
			Assert.False(hens[0].IsBusy());
			Assert.False(hens[0].GetComponentInChildren<Cohesion>().isActive);
			Assert.Equal(10f, hens[0]._timeToWait);
		}

		[Fact]
		public void PathsFromTheWorkerThreadLeadAChickenAcrossTheFarm()
		{
			ChickenAI hen = Farm(1, true).Single();
			BuildingInScene coop = game.inScene.First(b => b.thisBuilding.Name == "Small Coop");
			Assert.False(Grid.instance.NodeFromWorldPoint(coop.transform.position).walkable);
			Assert.True(Grid.instance.NodeFromWorldPoint(Vector3.zero).walkable);

			OnlyWander(new[] { hen });
			hen.ChangeState("Drink");
			Assert.True(Until(() => hen.currentState == "Drink" && hen.Movement.HasPath(), 20f), Seen(new[] { hen }));
			Assert.True(hen.Movement.aStar.CurrentPath.lookPoints.Length > 1);
			Assert.True(PathRequestManager.instance.pathsCompleted > 0);
			Assert.True(Until(() => hen.AtWantedLocation(), 40f), Seen(new[] { hen }));

			// The worker keeps the queue locked only while it takes a request: with its answer held back, the frames
			// can still hand it more (PathRequest.cs:109 held the lock through the search).
			Queue<PathRequest> queue = (Queue<PathRequest>)typeof(PathRequestManager).GetField("currentRequests", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			object answers = typeof(PathRequestManager).GetField("results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PathRequestManager.instance);
			bool free;
			lock (answers)
			{
				lock (queue)
				{
					queue.Enqueue(new PathRequest(hen.transform.position, Vector3.zero, (p, s, r) => { }));
				}
				for (int i = 0; i < 150 && queue.Count > 0; i++)
				{
					Thread.Sleep(20);
				}
				Thread.Sleep(200);
				free = Monitor.TryEnter(queue, 1000);
				if (free)
				{
					Monitor.Exit(queue);
				}
			}
			Assert.True(free);
		}

		[Fact]
		public void EveryFifteenSecondsAnEventIsRolledOfferedAndBegunFromThePromptOrTheDirectorsButtons()
		{
			List<ChickenAI> hens = Farm(2);
			OnlyWander(hens);
			GlobalEventManager events = GlobalEventManager.instance;
			foreach (IChickenEvent e in events.randomEvents)
			{
				e.data = new EventData { name = e.nameID, Chance = e == ChickenFind.instance ? 100 : -1, eventTime = 30f, description = "Find {0}!" };
			}
			Assert.True(Until(() => game.eventUIParent.activeSelf && game.eventTitle.text == "ChickenFind", 17f));
			string screen = play.Do("screen");
			Assert.Contains(hens.Select(h => "Description: Find " + h.ThisChicken.Name + "!"), line => screen.Contains(line));
			Assert.Contains("text   Canvas/EventPanel/BeginButton/Text: Begin", screen);

			play.Do("click Canvas/EventPanel/BeginButton");
			Assert.False(game.eventUIParent.activeSelf);
			Assert.True(ChickenFind.instance.IsActive());
			Assert.Contains(ChickenFind.instance, events.currentEvents);

			play.Do("call GlobalEventManager:GlobalEventManager.SpawnPest");
			Assert.True(PestEvent.instance.IsActive());
			Assert.Equal(2, events.currentEvents.Count);

			// The race needs the training centre's loader, which the farm has not.
			play.Do("call GlobalEventManager:GlobalEventManager.DoChookRun");
			Assert.DoesNotContain(ChickenRun.instance, events.currentEvents);
			Assert.Equal(2, events.currentEvents.Count);
		}

		/// <summary>Ends the event by its clock at the next tick.</summary>
		static void TimeUp(ChickenEventBase running)
		{
			EventData data = running.data;
			data.eventTime = 0f;
			running.data = data;
		}

		[Fact]
		public void DancersGatherAtAFreeSpotDanceByTheirLeaderAndWanderAgainAtTheEnd()
		{
			List<ChickenAI> hens = Farm(5);
			OnlyWander(hens);
			// A building destroyed on a dance spot stops blocking it (DanceLocationFinder.cs:15 had no Exit to count).
			DanceLocationFinder spot = UnityEngine.Object.FindObjectsOfType<DanceLocationFinder>()[0];
			GameObject shed = new GameObject("Shed");
			shed.layer = 9;
			shed.transform.position = spot.transform.position;
			shed.AddComponent<BoxCollider>();
			play.Frames(2);
			Assert.False(spot.CanDance());
			UnityEngine.Object.Destroy(shed);
			play.Frames(2);
			Assert.True(spot.CanDance());
			EventData data = ChickenDance.instance.data;
			data.eventTime = 120f;
			ChickenDance.instance.data = data;
			// This seed draws the ring, the leader in its middle.
			UnityEngine.Random.InitState(4);
			play.Do("call GlobalEventManager:GlobalEventManager.Dance");
			Assert.False(ChickenDance.instance.useBox);
			Assert.True(ChickenDance.instance.IsActive());
			Assert.True(Until(() => hens.All(h => h.MyAnim.myAnimator.GetBool("Dance")), 60f), Seen(hens));
			Assert.True(ChickenDance.instance.hasLocation && ChickenDance.instance.dancing);
			ChickenAI leader = hens.Single(h => h.MyGroup.isLeader);
			Assert.All(hens, h => Assert.True(h.AtWantedLocation()));
			Assert.All(hens.Where(h => h != leader), h => Assert.Equal(1.5f, Vector3.Distance(h.transform.position, leader.transform.position), 0.5f));

			TimeUp(ChickenDance.instance);
			Assert.True(Until(() => !ChickenDance.instance.IsActive() && hens.All(h => h.currentState == "Wander" && !h.MyAnim.myAnimator.GetBool("Dance")), 5f), Seen(hens));
		}

		[Fact]
		public void ACongaLineFollowsItsLeaderEachHenBehindTheOneAheadUntilItsTimeIsUp()
		{
			// Seeded, so the line is set up alike in every run: a leader sent to a spot by a coop may fly there and leave
			// the line behind.
			UnityEngine.Random.InitState(1);
			List<ChickenAI> hens = Farm(3);
			OnlyWander(hens);
			GlobalEventManager.instance.PlayerBegunEvent(CongaEvent.instance);
			Assert.True(CongaEvent.instance.IsActive());
			List<ChickenAI> line = new List<ChickenAI> { CongaEvent.instance.leader };
			while (line.Count < hens.Count)
			{
				line.Add(hens.Single(h => h.buddyChicken == line.Last()));
			}
			Assert.True(line[0].MyGroup.isLeader);
			Vector3 start = line[0].transform.position;
			Assert.True(Until(() => Vector3.Distance(line[0].transform.position, start) > 3f, 15f), Seen(line));
			Assert.All(line, h => Assert.Equal("Conga", h.currentState));
			Assert.All(line.Skip(1), h => Assert.True(Vector3.Distance(h.transform.position, h.buddyChicken.transform.position) < 3f, Seen(line)));

			TimeUp(CongaEvent.instance);
			Assert.True(Until(() => !CongaEvent.instance.IsActive() && hens.All(h => h.currentState == "Wander"), 5f), Seen(hens));
		}

		[Fact]
		public void LeavingChickensWalkOutThroughTheGateAndAreLostToTheFarm()
		{
			List<ChickenAI> hens = Farm(3);
			OnlyWander(hens);
			// Each hen's last path was asked for a moment ago, too soon for the gate's to be asked at once.
			foreach (ChickenAI hen in hens)
			{
				hen.Movement.GetNewPath();
			}
			play.Do("wait 0.3");
			play.Do("call GlobalEventManager:GlobalEventManager.ChickenGroupLeave");
			Assert.True(ChickensLeaving.instance.IsActive());
			List<ChickenAI> leaving = hens.Where(h => !AIManager.activeOnFarm.Contains(h)).ToList();
			Assert.InRange(leaving.Count, 2, 3);
			ChickenAI first = leaving.Single(h => h.CurrentInteractionPoint != null);
			Vector3 gate = first.CurrentInteractionPoint.transform.position;
			Assert.True(Until(() => !first.gameObject.activeSelf || first.Movement.HasPath() && Vector3.Distance(first.Movement.aStar.CurrentPath.lookPoints.Last(), gate) < 1f, 3f), Seen(leaving));
			Assert.True(Until(() => !ChickensLeaving.instance.IsActive(), 30f), Seen(hens));
			Assert.All(leaving, h => Assert.False(h));
			Assert.Equal(3 - leaving.Count, chickens.Chickens.Count(c => c.isAssigned));
		}

		[Fact]
		public void FoxComesThroughTheGateHuntsChickensThatFleeAndATapDrivesItOff()
		{
			List<ChickenAI> hens = Farm(3);
			// Two farm levels up, the gate is further out.
			play.Do("call FarmBounds:FarmBoundsHandler.UpgradeBounds");
			play.Do("call FarmBounds:FarmBoundsHandler.UpgradeBounds");
			Assert.True(Until(() => !FarmBoundsHandler.instance.Expanding, 3f));
			play.Do("call GlobalEventManager:GlobalEventManager.DoFoxattack");
			FoxScript fox = UnityEngine.Object.FindObjectOfType<FoxScript>();
			Assert.False(FarmBoundsHandler.instance.CurrentFarmBounds.Contains(fox.transform.position), fox.transform.position.ToString());
			Assert.True(FoxAttack.instance.IsActive());
			Assert.True(Until(() => fox.inFarm, 15f));
			Assert.True(Until(() => hens.Any(h => h && h.Movement.Stats.currentSpeed == 2f), 30f));

			play.Do("click FoxDen/" + fox.name);
			Assert.True(Until(() => !FoxAttack.instance.IsActive(), 30f));
			Assert.False(fox);
			int left = hens.Count(h => h);
			Assert.Equal(left, AIManager.activeOnFarm.Count);
			Assert.Equal(left, chickens.Chickens.Count(c => c.isAssigned));

			// The next raid's fox, tapped on its way in once through the wall, turns back at the gate and goes home.
			play.Do("call GlobalEventManager:GlobalEventManager.DoFoxattack");
			Assert.True(FoxAttack.instance.IsActive());
			fox = UnityEngine.Object.FindObjectOfType<FoxScript>();
			Assert.True(Until(() => FarmBoundsHandler.instance.CurrentFarmBounds.Contains(fox.transform.position), 10f));
			Assert.False(fox.inFarm);
			play.Do("click FoxDen/" + fox.name);
			Assert.True(FoxAttack.instance.IsActive());
			Assert.True(Until(() => !FoxAttack.instance.IsActive(), 15f), fox ? fox.transform.position.ToString() : "");
		}

		/// <summary>The pest that the director's button spawns (the running pest event may have spawned others).</summary>
		Pest SpawnPest()
		{
			Pest[] before = UnityEngine.Object.FindObjectsOfType<Pest>();
			play.Do("call GlobalEventManager:GlobalEventManager.SpawnPest");
			return UnityEngine.Object.FindObjectsOfType<Pest>().Except(before).Single();
		}

		[Fact]
		public void PestsSpawnAndWanderABatFleesATapAndAGhostDiesOnItsThirdCountingOnce()
		{
			Farm(1);
			// This seed sends the bat to a point straight ahead, a way with no turn.
			UnityEngine.Random.InitState(101);
			Pest bat = SpawnPest();
			Assert.StartsWith("Bat", bat.name);
			Assert.True(bat.GetComponentInChildren<GroupManager>().HasGroup());
			Vector3 spawned = bat.transform.position;
			Assert.True(Until(() => Vector3.Distance(bat.transform.position, spawned) > 1f, 10f), bat.transform.position.ToString());
			// This seed sends the bat off level with the farm: aimed up or down, it would cross the 50 units slowly.
			UnityEngine.Random.InitState(4);
			Tap(bat.transform.position);
			Assert.Equal(1, game.Halloween_GhostsDestroyed);
			Assert.DoesNotContain(bat.gameObject, PestEvent.instance.pestsInScene);
			Assert.True(Until(() => !bat, 20f), bat ? bat.transform.position.ToString() : "");

			play.Do("call GlobalEventManager:GlobalEventManager.NightTime");
			Pest ghost = SpawnPest();
			Assert.StartsWith("Ghost", ghost.name);
			for (int i = 0; i < 4; i++)
			{
				Tap(ghost.transform.position);
			}
			Assert.Equal("Death", ghost.MyAnim.myAnimator.State);
			Assert.Equal(2, game.Halloween_GhostsDestroyed);
			Assert.True(Until(() => !ghost, 5f), ghost ? ghost.MyAnim.myAnimator.State : "");
		}

		[Fact]
		public void PumpkinSmashStartsFromItsAlertPumpkinsAreSmashedAndTheScoreIsPaid()
		{
			Farm(2);
			EventData data = PumpkinAttackEvent.instance.data;
			data.eventTime = 4f;
			PumpkinAttackEvent.instance.data = data;
			play.Do("call AlertManager:AlertManager.TEMPStartPumpkin");
			Assert.Contains("text   Canvas/AlertPopup/Name: Pumpkin Smash!", play.Do("screen"));
			play.Do("click Canvas/AlertPopup/StartEventButton");
			Assert.True(PumpkinAttackEvent.instance.IsActive());
			Assert.True(AIManager.activeOnFarm.All(h => h.currentState == "PumpkinEvent"));

			Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<PumpkinScript>().Length >= 2, 3f));
			foreach (PumpkinScript pumpkin in UnityEngine.Object.FindObjectsOfType<PumpkinScript>().Take(2))
			{
				Tap(pumpkin.transform.position + Vector3.up * 0.4f);
			}
			long cash = game.CurrentCash;
			Assert.True(Until(() => !PumpkinAttackEvent.instance.IsActive(), 10f));
			Assert.Equal(2, game.LastPumpkinSmashScore);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<PumpkinScript>());
			Assert.True(AIManager.activeOnFarm.All(h => h.currentState != "PumpkinEvent"));
			string screen = play.Do("screen");
			Assert.Contains("You got 2 score! We're rewarding you with $100!", screen);
			play.Do("click Canvas/AlertPopup/AcceptButton");
			Assert.Equal(cash + 100, game.CurrentCash);
		}

		[Fact]
		public void TappingTheChickenToFindEndsTheFindWithItsScore()
		{
			List<ChickenAI> hens = Farm(3);
			OnlyWander(hens);
			EventResults? found = null;
			Action<EventResults> ended = r => found = r;
			ChickenFind.instance.EventEnded += ended;
			play.Do("call GlobalEventManager:GlobalEventManager.DoChickenFind");
			Assert.True(ChickenFind.instance.IsActive());
			// Chickens may hide one another, so each is tapped again till the right one is hit.
			Assert.True(Until(() => hens.All(hen => Tap(hen.transform.position + Vector3.up * 0.25f) != null) && !ChickenFind.instance.IsActive(), 10f));
			ChickenFind.instance.EventEnded -= ended;
			Assert.Equal(1, found.Value.score);
		}
	}
}
