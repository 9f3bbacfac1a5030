/*
 * Makes a chicken's bio by picking a random base building that qualifies as a favourite. That
 * building's interaction type becomes the favourite, and the bio text joins the chicken's name
 * with one of the building's bio lines.
 */
using System;
using UnityEngine;

public static class ChickenAssigner {

	public static ChickenBio AssignFavouriteObject(ChickenAI ai, string name) {

        int index = UnityEngine.Random.Range(0, GameController.instance.BaseBuildings.Length);

        // Rerolls the index until the building is not in the Production category and its
        // interaction type is neither None nor Nest.
        while (GameController.instance.BaseBuildings[index].Category == BuildingCategory.Production  ||
            GameController.instance.BaseBuildings[index].aiHelperTyper == AIInteractionEnum.None || GameController.instance.BaseBuildings[index].aiHelperTyper == AIInteractionEnum.Nest)
        {
            index = UnityEngine.Random.Range(0, GameController.instance.BaseBuildings.Length);
        }
        Building building = GameController.instance.BaseBuildings[index];
        AIInteractionEnum faveOBJ = building.aiHelperTyper;

        ChickenBio bio = new ChickenBio();

        // The text is the name, a single space, and then one line chosen at random from the chosen
        // building's chickenBios array.
        string chickenBio = string.Format ("{0} {1}", name, building.chickenBios [UnityEngine.Random.Range (0, building.chickenBios.Length)]);

		bio.InitBio (name, chickenBio, faveOBJ);

		return bio;

	}
}

[System.Serializable]
public class ChickenBio {

	public string chickenName = string.Empty;
	public string bio = string.Empty;
	public AIInteractionEnum favType;

	public ChickenBio() {
		
	}

	public void InitBio(string name, string _bio, AIInteractionEnum faveOBJ) {

		chickenName = name;

		bio = _bio;

		favType = faveOBJ;
	}
}
