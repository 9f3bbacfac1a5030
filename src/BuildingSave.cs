/*
 * Captures a building's saveable state in a serializable snapshot. GrabBuildingData copies
 * identity, name, level and multiplier count from a Building, then fills one GivesSave per entry
 * of its Gives array.
 */
using System;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using UnityEngine;


[System.Serializable]
public class BuildingSave
{

    public int BaseBuildingID;
    public int ID;
    public string Name;
    public int Level;
    public int MultiAmount;
    public GivesSave[] Gives;

    public Vector3Class Position;
    public Vector3Class Rotation;
    public BuildingSave()
    {

    }
    public void GrabBuildingData(Building fromBuilding)
    {
        BaseBuildingID = fromBuilding.BaseBuildingID;
        ID = fromBuilding.ID;
        Name = fromBuilding.PublicFacingName;
        Level = fromBuilding.CurrLevel;
        // With no multiplier, MultiAmount keeps whatever it held before, which is zero for a fresh
        // snapshot.
        if (fromBuilding.Multiplier != null)
        {
            MultiAmount = fromBuilding.Multiplier.MultiAmount;
        }
        if (Gives == null)
        {
            Gives = new GivesSave[fromBuilding.Gives.Length];
        }
        // A length change replaces the whole array. When the lengths match, the existing GivesSave
        // objects are reused and overwritten in place.
        if (Gives.Length != fromBuilding.Gives.Length)
        {
            Gives = new GivesSave[fromBuilding.Gives.Length];
        }
        for (int i = 0; i < Gives.Length; i++)
        {
            if (Gives[i] == null)
            {
                Gives[i] = new GivesSave();
            }
            Gives[i].GrabGivesData(fromBuilding.Gives[i]);

        }

        Position = fromBuilding.buildingPosition;
        Rotation = fromBuilding.buildingRotation;
    }

    
}
