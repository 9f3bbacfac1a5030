/*
 * Serializable record of one give's type, used amount and remaining drain countdown, filled from a
 * GiveClass by GrabGivesData.
 */
using System;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using UnityEngine;



[System.Serializable]
public class GivesSave
{
    public Building.GiveType Type;
    public int UsedAmount;
    public float DrainCountDown;

    public GivesSave()
    {

    }

    public void GrabGivesData(GiveClass fromGives)
    {
        Type = fromGives.Type;
        UsedAmount = fromGives.UsedAmount;
        DrainCountDown = fromGives.DrainTimeCountdown;
    }
}
