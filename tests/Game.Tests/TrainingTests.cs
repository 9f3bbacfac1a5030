using System;
using System.IO;
using System.Xml.Serialization;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class TrainingTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		void WriteFarmSave(long cash, params string[] names)
		{
			UserData data = new UserData();
			data.iUser.currentCashData = cash;
			data.iUser.currentWeather = 1;
			data.iUser.currentForecast = WeatherProperties.Forecast.Raining;
			data.iUser.chickenData = new ChickenSave[20];
			for (int i = 0; i < data.iUser.chickenData.Length; i++)
			{
				data.iUser.chickenData[i] = new ChickenSave { ID = -1 };
				if (i < names.Length)
				{
					data.iUser.chickenData[i].GrabChickenData(new Chicken(names[i], i, 0, Chicken.ChickenRarity.Normal, 1, 1, 0, 1f) { isAssigned = true });
				}
			}
			using (StreamWriter file = new StreamWriter(play.DataPath + "\\SaveData" + Environment.UserName + ".xml"))
			{
				new XmlSerializer(typeof(UserData)).Serialize(file, data);
			}
			PlayerPrefs.SetInt("LastSave", 1);
			PlayerPrefs.SetInt("CurrentSave", 2);
		}

		[Fact]
		public void Scratch()
		{
			StringWriter err = new StringWriter();
			Console.SetError(err);
			WriteFarmSave(20000, "Henny", "Penny", "Clucky");
			SceneManager.LoadScene(Scenes.TrainingCenterScene);
			play.Frames(3);
			string log = play.Do("screen");
			foreach (string cmd in File.ReadAllLines("/tmp/training-scratch/cmds"))
			{
				log += "> " + cmd + "\n" + play.Do(cmd);
			}
			File.WriteAllText("/tmp/training-scratch/out", log);
			File.WriteAllText("/tmp/training-scratch/err", err.ToString());
		}
	}
}
