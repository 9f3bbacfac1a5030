using System;
using Cinemachine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The farm's camera, world taps, shop, building, construction mode, upgrades, expansion and drones.</summary>
	public class BuildTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		T Get<T>(string path) where T : Component
		{
			return play.Find(path).GetComponent<T>();
		}

		void NewFarm()
		{
			play.Do("click Canvas/NewGameButton");
			play.Frames(5);
		}

		void FinishTutorial()
		{
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Canvas/TutorialPopup");
			}
		}

		[Fact]
		public void TouchPansZoomsAndTurnsTheCameraOnceUnlocked()
		{
			NewFarm();
			Transform holder = play.Find("CameraHolder").transform;
			play.Do("drag 960 540 760 540");
			Assert.Equal(Vector3.zero, holder.localPosition);

			FinishTutorial();
			play.Do("drag 960 540 760 540");
			Assert.True(holder.localPosition.x > 0.5f && holder.localPosition.z < -0.5f, holder.localPosition.ToString());
			play.Do("pinch 960 540 100 500");
			Assert.True(Get<Camera>("Main Camera").orthographicSize < 6f);
			play.Do("tap 960 540");
			play.Do("drag 960 540 1060 540");
			Assert.NotEqual(0f, holder.eulerAngles.y);
		}
	}
}
