/*
 * Serializable multiplier settings for a building: whether a multiplier is used, its value, the
 * step and costs for raising it, and how many have been bought. The copy constructor copies every
 * field.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MultiClass
{
    public bool UseMulti;
    public float Multi;

    public float MultiIncreaseAmount;
    public int MultiBaseCost;
    public int MultiAmount;
    public int MultiCurrCost;
    public MultiClass()
    {

    }

    public MultiClass(MultiClass fromVals)
    {
        UseMulti = fromVals.UseMulti;
        Multi = fromVals.Multi;
        MultiIncreaseAmount = fromVals.MultiIncreaseAmount;
        MultiBaseCost = fromVals.MultiBaseCost;
        MultiAmount = fromVals.MultiAmount;
        MultiCurrCost = fromVals.MultiCurrCost;
    }


}
