using System;
using UnityEngine;

/// <summary>
/// One shop panel: which panel type it is and what it shows (navigation, building buttons or the
/// item panel).
/// </summary>
[Serializable]
public class ShopPanelAssociation
{
    public enum UIShopType { Navigation, BuildingButton, ItemPanel }

    public ShopPanelVars.ShopPanelType panelType;
    public UIShopType type;
    public GameObject panel;
}
