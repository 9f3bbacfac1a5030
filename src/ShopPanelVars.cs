using System;
using UnityEngine.UI;

/// <summary>
/// The shop's panels, the one open now and the item panel.
/// </summary>
[Serializable]
public class ShopPanelVars
{
    public enum ShopPanelType { Main, Production, Fun, Decoration, Path, Item }

    public ShopPanelAssociation[] ShopPanels;
    public ShopPanelAssociation CurrentShopPanel;
    public Button itemPanel;
}
