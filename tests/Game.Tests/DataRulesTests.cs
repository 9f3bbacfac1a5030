/*
 * Unit tests for the game's plain data classes, run against the test engine loop instead of a live
 * scene. The constructor and Dispose both reset EngineLoop, so each test starts with a fresh clock
 * and Time.time. Seconds advances time in whole frames. BaseCoop and Placed build the building
 * used in the first three tests. Those tests cover levelling, drains and a save round trip. The
 * egg, chicken, racer and alert tests each build their object inline and drive it through its
 * timers or counters.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules the game's data classes carry: buildings, eggs, chickens, racers and alerts.</summary>
	public class DataRulesTests : IDisposable
	{
		public DataRulesTests()
		{
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		/// <summary>
		/// Steps whole frames of EngineLoop.FrameTime until the total reaches the request. Time can
		/// therefore run up to one frame past it, which is why the timing asserts leave a margin of
		/// about a tenth of a second.
		/// </summary>
		static void Seconds(float seconds)
		{
			for (float t = 0; t < seconds; t += EngineLoop.FrameTime)
			{
				EngineLoop.Step();
			}
		}

		// A three-level coop: space grows every level, food (which drains) only to level 2, happiness comes at the top.
		static Building BaseCoop()
		{
			return new Building
			{
				Name = "Coop", ID = 4, BaseCost = 100, CostIncreaser = 0.5f, MaxLevel = 3, LevelBaseCost = 50, LevelCostIncreaser = 2,
				Gives = new[]
				{
					new GiveClass { Type = Building.GiveType.Space, GiveAmount = 10, LevelAmount = 5 },
					new GiveClass { Type = Building.GiveType.Food, GiveAmount = 20, LevelAmount = 10, MaxLevel = 2, DoesDrain = true, DrainTime = 1 }
				},
				GiveMaxLevelBonus = true,
				MaxLevelBonus = new GiveClass { Type = Building.GiveType.Happiness, GiveAmount = 7 },
				Multiplier = new MultiClass { UseMulti = true, Multi = 1, MultiIncreaseAmount = 0.5f, MultiBaseCost = 40 }
			};
		}

		/// <summary>
		/// Copies the base building with SetToDefault and then gives the copy its own ID and
		/// display name. FromSaveGivesTheSavedBuildingBack checks exactly those values after
		/// loading.
		/// </summary>
		static Building Placed(Building baseBuilding)
		{
			Building placed = new Building();
			placed.SetToDefault(baseBuilding);
			placed.ID = 2;
			placed.PublicFacingName = "Coop (2)";
			return placed;
		}

		[Fact]
		public void BuildingLevelsRaiseGivesAndCostsUpToTheirCaps()
		{
			Building coop = BaseCoop();
			Building placed = Placed(coop);
			// A new copy starts at level 1 with a level cost of 100. LevelUp does not recompute
			// that cost, so CalcLevelCost is called after it below.
			Assert.Equal(100, placed.LevelCurrCost);

			placed.LevelUp();
			placed.CalcLevelCost();
			// Worked example: Space is 10 at level 1 plus 5 per level, giving 15 at level 2 and 20
			// at level 3. Food is 20 plus 10, giving 30, and stays 30 at level 3 because its
			// MaxLevel is 2.
			Assert.Equal(15, placed.GiveAmountOf(Building.GiveType.Space));
			Assert.Equal(30, placed.GiveAmountOf(Building.GiveType.Food));
			Assert.False(placed.DoesGive(Building.GiveType.Happiness));
			Assert.Equal(200, placed.LevelCurrCost);

			placed.LevelUp();
			placed.LevelUp();
			Assert.Equal(3, placed.CurrLevel);
			Assert.True(placed.AtMaxLevel);
			Assert.Equal(20, placed.GiveAmountOf(Building.GiveType.Space));
			Assert.Equal(30, placed.GiveAmountOf(Building.GiveType.Food));
			Assert.Equal(7, placed.GiveAmountOf(Building.GiveType.Happiness));
			// The base template keeps its own values, so levelling the copy leaves the template at
			// 10.
			Assert.Equal(10, coop.GiveAmountOf(Building.GiveType.Space));

			placed.IncreaseMulti();
			Assert.Equal(1.5f, placed.Multiplier.Multi);
			Assert.Equal(80, placed.Multiplier.MultiCurrCost);
			Assert.Equal(1f, coop.Multiplier.Multi);

			// With Amount 0 the base cost is 100. With Amount 2 it rises to 200.
			coop.CalcBaseCurrCost();
			Assert.Equal(100, coop.CurrCost);
			coop.Amount = 2;
			coop.CalcBaseCurrCost();
			Assert.Equal(200, coop.CurrCost);
		}

		[Fact]
		public void DrainsTakeOneUnitAnIntervalUntilEmptyAndRefillFills()
		{
			Building placed = Placed(BaseCoop());
			placed.StartDrains();
			// StartDrains fills the draining Food give to its full 20.
			Assert.Equal(20, placed.UsedAmountOf(Building.GiveType.Food));

			Seconds(0.5f);
			placed.UpdateDrains();
			Assert.Equal(20, placed.UsedAmountOf(Building.GiveType.Food));
			Seconds(0.6f);
			placed.UpdateDrains();
			// A second UpdateDrains in the same frame takes nothing more, so only one unit goes
			// per elapsed DrainTime of 1 second.
			placed.UpdateDrains();
			Assert.Equal(19, placed.UsedAmountOf(Building.GiveType.Food));

			placed.Gives[1].UsedAmount = 1;
			Seconds(1.1f);
			placed.UpdateDrains();
			Seconds(1.1f);
			placed.UpdateDrains();
			// Once the give reaches 0, further intervals leave it at 0 rather than going below it.
			Assert.True(placed.CompletelyDrained());
			Assert.Equal(0, placed.UsedAmountOf(Building.GiveType.Food));

			placed.RefillUsedAmount(Building.GiveType.Food);
			Assert.Equal(20, placed.UsedAmountOf(Building.GiveType.Food));
			// Refilling also restarts the interval, so half a second later nothing has drained
			// yet.
			Seconds(0.5f);
			placed.UpdateDrains();
			Assert.Equal(20, placed.UsedAmountOf(Building.GiveType.Food));
		}

		[Fact]
		public void FromSaveGivesTheSavedBuildingBack()
		{
			Building coop = BaseCoop();
			Building placed = Placed(coop);
			placed.StartDrains();
			placed.LevelUp();
			placed.LevelUp();
			placed.CalcLevelCost();
			placed.IncreaseMulti();
			placed.Gives[1].UsedAmount = 13;
			placed.buildingPosition = new Vector3Class { x = 3, z = -2 };
			Seconds(0.4f);
			placed.UpdateDrains();

			BuildingSave save = new BuildingSave();
			save.GrabBuildingData(placed);
			// Resetting the engine moves Time.time back, so the loaded drain has to rebuild
			// NextDrainTime from the saved countdown rather than from the old clock.
			EngineLoop.Reset();
			Building loaded = new Building();
			loaded.FromSave(save, coop);

			Assert.Equal(2, loaded.ID);
			Assert.Equal(4, loaded.BaseBuildingID);
			Assert.Equal("Coop (2)", loaded.PublicFacingName);
			Assert.Equal(3, loaded.CurrLevel);
			Assert.Equal(placed.LevelCurrCost, loaded.LevelCurrCost);
			Assert.Equal(placed.Gives.Length, loaded.Gives.Length);
			for (int i = 0; i < placed.Gives.Length; i++)
			{
				Assert.Equal(placed.Gives[i].Type, loaded.Gives[i].Type);
				Assert.Equal(placed.Gives[i].GiveAmount, loaded.Gives[i].GiveAmount);
				Assert.Equal(placed.Gives[i].UsedAmount, loaded.Gives[i].UsedAmount);
			}
			Assert.Equal(1, loaded.Multiplier.MultiAmount);
			Assert.Equal(1.5f, loaded.Multiplier.Multi);
			Assert.Equal(80, loaded.Multiplier.MultiCurrCost);
			Assert.Equal(3f, loaded.buildingPosition.x);
			// The drain goes on from the time left at the save.
			Assert.Equal(placed.Gives[1].DrainTimeCountdown, loaded.Gives[1].NextDrainTime - Time.time, 3);
		}

		[Fact]
		public void EggHatchesOnTimeAndAnIncubatorUpgradeKeepsItsProgress()
		{
			Egg baseEgg = new Egg { EggRarity = Chicken.ChickenRarity.Rare, BaseHatchTime = 2, HatchTimePerChicken = 1 };
			Egg egg = new Egg();
			egg.SetToDefault(baseEgg);
			Assert.True(egg.IsActive);
			Assert.False(egg.Hatched);

			// With these arguments the hatch time comes out at 2 seconds.
			egg.CalculateHatchTime(2, 2);
			Assert.Equal(2f, egg.HatchTime);
			Seconds(1f);
			egg.UpdateHatchTimer();
			Assert.False(egg.Hatched);

			// Half way through, the incubator gets twice as fast: half of the new, shorter time is left.
			egg.UpdateCalculatedHatchTime(2, 4);
			Assert.Equal(1f, egg.HatchTime);
			Assert.Equal(0.5f, egg.RemainingHatchTime(), 1);
			Seconds(0.4f);
			egg.UpdateHatchTimer();
			Assert.False(egg.Hatched);
			Seconds(0.2f);
			egg.UpdateHatchTimer();
			Assert.True(egg.Hatched);
		}

		[Fact]
		public void ChickenLaysWhenItsTimerRunsOutAndResumesASavedCountdown()
		{
			Chicken chicken = new Chicken("Henny", 0, 1, Chicken.ChickenRarity.Normal, 1, 1, 0, 1);
			chicken.CalculateLayTime(1);
			Seconds(0.5f);
			chicken.UpdateLayTime();
			Assert.False(chicken.LayedEgg);
			Assert.Equal(0.5f, chicken.EggLayCountdown, 1);
			Seconds(0.6f);
			chicken.UpdateLayTime();
			Assert.True(chicken.LayedEgg);

			chicken.LayedEgg = false;
			chicken.EggLayCountdown = 0.3f;
			// LoadLayTime resumes from the stored EggLayCountdown of 0.3 instead of a full lay
			// time. The egg comes after 0.4 seconds but not after 0.2.
			chicken.LoadLayTime(1);
			Seconds(0.2f);
			chicken.UpdateLayTime();
			Assert.False(chicken.LayedEgg);
			Seconds(0.2f);
			chicken.UpdateLayTime();
			Assert.True(chicken.LayedEgg);
		}

		[Fact]
		public void RacerXPLevelsAStatAndStopsAtTheCap()
		{
			ChickenRacer racer = new ChickenRacer();
			racer.AssignToChicken(5, 0);
			// Reaching level 2 from a new racer costs 60 XP.
			Assert.Equal(60u, racer.HowMuchXPNeededForLevels(racer.Running, 2));

			// The 50 XP lifts only the Running stat, to level 2, leaving 30 XP toward the 40
			// needed for the next level. Jumping stays at 1.
			racer.UpdateXP(ChickenRacer.Stat.Running, 50);
			Assert.Equal(2, racer.Running.Level);
			Assert.Equal(30u, racer.Running.CurrentXP);
			Assert.Equal(40u, racer.Running.NeededXP);
			Assert.Equal(1, racer.Jumping.Level);

			// Surplus XP is capped: at MaxLevel, CurrentXP equals NeededXP and HowManyLevels
			// reports no further levels.
			racer.UpdateXP(ChickenRacer.Stat.Running, 1000000);
			Assert.Equal(ChickenRacer.MaxLevel, racer.Running.Level);
			Assert.Equal(racer.Running.NeededXP, racer.Running.CurrentXP);
			uint leftOver;
			Assert.Equal(0, racer.HowManyLevels(racer.Running, 500, out leftOver));
		}

		[Fact]
		public void DismissingAnAlertRunsItsEvent()
		{
			Alert alert = new Alert();
			int paid = 0;
			alert.DismissEvent.AddListener(() => paid++);
			alert.ActivateAlert();
			Assert.True(alert.AlertActive);

			// Deactivating runs the DismissEvent listeners once.
			alert.DeactivateAlert();
			Assert.False(alert.AlertActive);
			Assert.Equal(1, paid);
		}
	}
}
