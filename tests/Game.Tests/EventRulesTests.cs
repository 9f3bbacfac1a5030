/*
 * Tests of GlobalEventManager's event lifecycle, run on a small hand-built scene instead of the
 * full game. The constructor creates inactive objects for the singletons the events read: pests,
 * farm bounds, a grid, a camera, the GameController prompt and the manager itself. Each event is
 * given a 0.3 second run and cooldown. The constructor then activates the manager, steps one frame
 * and waits out any running smash or cooldown. Ended records the pumpkin event's results, and
 * RunUntilEnded steps frames in real time until they arrive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The farm events' run through GlobalEventManager: offer, begin, ticks, finish and cooldown. The event
	/// clock is real time, so the events here last a fraction of a second.</summary>
	public class EventRulesTests : IDisposable
	{
		readonly GameController game;
		readonly GlobalEventManager events;
		EventResults? ended;

		/// <summary>
		/// Objects are created inactive so that their components can be wired before Awake or
		/// OnEnable runs.
		/// </summary>
		static GameObject Unstarted(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static T Template<T>(string name, int layer) where T : Component
		{
			GameObject go = Unstarted(name);
			go.layer = layer;
			T component = go.AddComponent<T>();
			go.AddComponent<SphereCollider>().radius = 0.3f;
			// Marked as a prefab so the manager can instantiate copies of it.
			EngineLoop.MarkPrefab(go);
			return component;
		}

		public EventRulesTests()
		{
			EngineLoop.Reset();
			AIManager.activeOnFarm.Clear();
			TutorialHandler.instance = null;
			PestController.instance = Unstarted("Pests").AddComponent<PestController>();
			PestController.instance.pests = new List<GameObject>();
			FarmBoundsHandler.instance = Unstarted("Bounds").AddComponent<FarmBoundsHandler>();
			FarmBoundsHandler.instance.CurrentFarmBounds = new Bounds(Vector3.zero, new Vector3(4, 0, 4));
			GameObject grid = Unstarted("Grid");
			grid.AddComponent<Grid>().gridWorldSize = new Vector2(4, 4);
			grid.SetActive(true);
			Camera view = new GameObject("Main Camera").AddComponent<Camera>();
			view.tag = "MainCamera";
			view.orthographic = true;
			view.transform.position = new Vector3(0, 10, -10);
			view.transform.rotation = Quaternion.Euler(45, 0, 0);

			// The farm's event prompt: GameController is not started, only its prompt and Begin are used.
			game = Unstarted("GameController").AddComponent<GameController>();
			GameController.instance = game;
			game.eventUIParent = Unstarted("EventPrompt");
			game.eventTitle = new GameObject("Title").AddComponent<TextMeshProUGUI>();
			game.eventDescription = new GameObject("Description").AddComponent<TextMeshProUGUI>();
			game.buttonText = new GameObject("Button").AddComponent<TextMeshProUGUI>();

			GameObject manager = Unstarted("GlobalEvents");
			events = manager.AddComponent<GlobalEventManager>();
			events.pumpkinPrefab = Template<PumpkinScript>("Pumpkin", 14).gameObject;
			events.sphereTriggerCollider = Template<DanceLocationFinder>("SphereFinder", 0).GetComponent<SphereCollider>();
			events.boxTriggerCollider = Template<BoxCollider>("BoxFinder", 0);
			// No event is ever rolled at random here.
			foreach (string name in new[] { "PumpkinSmash", "ChickensLeaving", "ChickenFind", "FoxAttack", "ChickenDance", "CongaEvent", "PestEvent" })
			{
				events.eventData.Add(new EventData { name = name, eventTime = 0.3f, coolDown = 0.3f, description = "Smash!" });
			}
			manager.SetActive(true);
			EngineLoop.Step();
			if (PumpkinAttackEvent.instance.IsActive())
			{
				PumpkinAttackEvent.instance.EndEvent();
			}
			// An end just now, here or on a farm run before, leaves the smash cooling down for its 0.3 s.
			while (PumpkinAttackEvent.instance.InCooldown())
			{
				Thread.Sleep(10);
			}
			// Subscribing only after the wait keeps a leftover end from being recorded as this
			// test's result.
			PumpkinAttackEvent.instance.EventEnded += Ended;
		}

		void Ended(EventResults results)
		{
			ended = results;
		}

		public void Dispose()
		{
			PumpkinAttackEvent.instance.EventEnded -= Ended;
			EngineLoop.Reset();
		}

		void RunUntilEnded()
		{
			Stopwatch clock = Stopwatch.StartNew();
			// The event clock runs on real time, so frames are stepped with real sleeps. It gives
			// up after 5 seconds, leaving ended null for the assert to catch.
			while (ended == null && clock.Elapsed.TotalSeconds < 5)
			{
				EngineLoop.Step();
				Thread.Sleep(10);
			}
		}

		[Fact]
		public void OfferedEventBegunByThePlayerRunsFromTheListThenCoolsDown()
		{
			events.DisplayEventInfo(PumpkinAttackEvent.instance);
			Assert.True(game.eventUIParent.activeSelf);
			Assert.Equal("PumpkinSmash", game.eventTitle.text);
			Assert.Equal("Begin", game.buttonText.text);
			Assert.Empty(events.currentEvents);

			game.BeginEvent();
			Assert.False(game.eventUIParent.activeSelf);
			// Begin starts the event the prompt last displayed and adds it to currentEvents.
			Assert.Equal(new IChickenEvent[] { PumpkinAttackEvent.instance }, events.currentEvents);
			Assert.True(PumpkinAttackEvent.instance.IsActive());
			Assert.False(PumpkinAttackEvent.instance.InCooldown());

			RunUntilEnded();
			Assert.NotNull(ended);
			Assert.Empty(events.currentEvents);
			Assert.False(PumpkinAttackEvent.instance.IsActive());
			Assert.True(PumpkinAttackEvent.instance.InCooldown());
			// The finished event is no longer the one the prompt's Begin starts.
			game.BeginEvent();
			Assert.Empty(events.currentEvents);
			// Waits past the 0.3 second cooldown.
			Thread.Sleep(400);
			Assert.False(PumpkinAttackEvent.instance.InCooldown());
		}

		[Fact]
		public void PumpkinSmashEndsWithTheScoreOfTheSmashedPumpkins()
		{
			// A 1.5 second run leaves time to spawn a pumpkin and click it.
			PumpkinAttackEvent.instance.data = new EventData { name = "PumpkinSmash", eventTime = 1.5f };
			events.PlayerBegunEvent(PumpkinAttackEvent.instance);
			GameObject pumpkin = null;
			for (int i = 0; i < 150 && pumpkin == null; i++)
			{
				EngineLoop.Step();
				Thread.Sleep(10);
				pumpkin = events.GetClosestPumpkin(Vector3.zero);
			}

			Input.SetMousePosition(Camera.main.WorldToScreenPoint(pumpkin.transform.position));
			// Presses and releases the left button in one frame at the pumpkin's screen point.
			// Unity's overloaded == then reports the destroyed pumpkin as null.
			Input.SetMouseButtonForFrame(0, true, true, false);
			EngineLoop.Step();
			Assert.True(pumpkin == null);

			RunUntilEnded();
			Assert.Equal(1, ended.Value.score);
			EngineLoop.Step();
			// One more frame clears the objects the event left under the manager.
			Assert.Equal(0, events.transform.childCount);
		}
	}
}
