/*
 * Holds one chicken's data and the UI widgets of its menu entry, and on selection passes this
 * holder to the ChickenMenu found in its parents.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChickenUIInfoHolder : MonoBehaviour
{
    public Chicken myChickenInfo;

    public Image ChickenImage;
    public Image CoopImage;

    public TextMeshProUGUI NameField;
    public TextMeshProUGUI RarityField;
    public TextMeshProUGUI CoopIDField;

    public int myImageIndex = -1;

    public void OnChookSelected()
    {
        GetComponentInParent<ChickenMenu>().ChickenSelected(this);
    }
}
