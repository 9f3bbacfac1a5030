/*
 * Inspector-editable list of chicken actions, each limited to a rarity and flagged as forced or
 * locking.
 */
using System;
using UnityEngine;

[Serializable]
public class ChickenAction {
    public ActionVariables variables;
    public Chicken.ChickenRarity rarityThatCanPerfrom;
    public bool forceAction;
    public bool lockToAction;

    public ChickenAction() {}
}

public class Actions : MonoBehaviour {

	[SerializeField]
    public ChickenAction[] myActions;
}
