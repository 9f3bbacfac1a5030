/*
 * Runs an idle counter. Every quarter second, Update adds Income to Number and refreshes all text.
 * Each Upgrades entry is an income source with its own owned count, cost and multiplier.
 * BuyUpgrade and UpgradeUpgrade spend Number when it covers the cost and recompute that entry's
 * contribution, then UpdateIncome sums every contribution into Income. Start must run first to
 * seed costs, multipliers and the first entry's income.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NumberController : MonoBehaviour
{
    //Main numbers
    public TextMeshProUGUI NumberText;
    public TextMeshProUGUI IncomeText;
    float Number;
    float Income;
    int NumberToDisplay;

    /// <summary>
    /// Needs at least one entry with all four labels assigned, because Start reads element 0 and
    /// UpdateAllText writes every label.
    /// </summary>
    public UpgradeStruct[] Upgrades;

    /// <summary>
    /// This is a struct, so every change is written through Upgrades[i] and never through a local
    /// copy.
    /// </summary>
    [System.Serializable]
    public struct UpgradeStruct
    {
        public TextMeshProUGUI CostText;
        public TextMeshProUGUI UpgradeCostText;
        public TextMeshProUGUI AmountOwnedText;
        public TextMeshProUGUI UpgradeAmountOwnedText;
        public float BaseUpgradeCost;
        public float IncomeIncrease;
        public float CurrentIncomeAddition;
        public float UpgradeAmount;
        public float CurrentUpgradeCost;
        public float CurrentMultiplier;
        public float MultiplierIncrease;
        public float UpgradeUpgradeCost;
        public float UpgradeUpgradeAmount;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Lets the counter keep ticking in the editor while the window is unfocused.
        if(Application.isEditor)
        Application.runInBackground = true;

        // The first entry starts owned once, so base income equals its IncomeIncrease. The other
        // entries start with zero owned and zero income.
        Upgrades[0].CurrentIncomeAddition = Upgrades[0].IncomeIncrease;
        Income = Upgrades[0].CurrentIncomeAddition;
        Upgrades[0].UpgradeAmount = 1;

        for (int i = 0; i < Upgrades.Length; i++)
        {
            Upgrades[i].CurrentMultiplier = 1;
            Upgrades[i].CurrentUpgradeCost = Upgrades[i].BaseUpgradeCost;
            // The multiplier purchase starts at five times the base cost; for example, base 10
            // gives 50.
            Upgrades[i].UpgradeUpgradeCost = Upgrades[i].BaseUpgradeCost * 5;

        }

        UpdateAllText();

    }

    /// <summary>
    /// Accumulates frame time. Once it reaches 0.25 seconds, one full Income is added and the timer
    /// resets to zero, giving roughly four ticks a second.
    /// </summary>
    float tickTimer = 0;
    // Update is called once per frame
    void Update()
    {
        //And this adds a number based off of the tick speed
        if (tickTimer < 0.25f)
        {
            tickTimer += Time.deltaTime;
        }
        else
        {
            UpdateNumber();
            tickTimer = 0;
        }
    }


    //This adds our income to our number
    void UpdateNumber()
    {
        Number += Income;
        UpdateAllText();
    }



    public void UpdateIncome()
    {
        Income = 0;
        for (int i = 0; i < Upgrades.Length; i++)
            {
            // Each contribution is rounded to two decimals before summing; for example, 0.333 plus
            // 0.333 gives 0.66.
            Income += (float)System.Math.Round(Upgrades[i].CurrentIncomeAddition, 2);
        }
    }

    void UpdateAllText()
    {
        //Also rounding the text cause it looks better
        NumberText.text = System.Math.Round(Number, 2).ToString();
        IncomeText.text = (Income).ToString();
        for (int i = 0; i < Upgrades.Length; i++)
        {

        
            Upgrades[i].CostText.text = Upgrades[i].CurrentUpgradeCost.ToString();
            Upgrades[i].UpgradeCostText.text = Upgrades[i].UpgradeUpgradeCost.ToString();
            Upgrades[i].AmountOwnedText.text = Upgrades[i].UpgradeAmount.ToString();
            Upgrades[i].UpgradeAmountOwnedText.text = Upgrades[i].UpgradeUpgradeAmount.ToString();
        }
    }



    public void BuyUpgrade(int Upgrade)
    {
        //Are they cool enough for it
        if (Number >= Upgrades[Upgrade].CurrentUpgradeCost)
        {
            //Upgrading
            Upgrades[Upgrade].UpgradeAmount = Upgrades[Upgrade].UpgradeAmount + 1;
            // An entry's income is IncomeIncrease times owned count times multiplier; for example,
            // 2 × 3 × 1.5 = 9.
            Upgrades[Upgrade].CurrentIncomeAddition = Upgrades[Upgrade].IncomeIncrease * Upgrades[Upgrade].UpgradeAmount * Upgrades[Upgrade].CurrentMultiplier;

            //Subtracting the cost
            Number -= Upgrades[Upgrade].CurrentUpgradeCost;

            //Increasing the cost of the cost of it
            Upgrades[Upgrade].CurrentUpgradeCost = Upgrades[Upgrade].BaseUpgradeCost * (1.15f * (Upgrades[Upgrade].UpgradeAmount));
            // The next cost is base × 1.15 × new owned count, rounded to a whole number; for
            // example, base 10 with 2 owned gives 23.
            Upgrades[Upgrade].CurrentUpgradeCost = Mathf.RoundToInt(Upgrades[Upgrade].CurrentUpgradeCost);
            UpdateAllText();
        }
        // Runs even when the purchase is refused, so Income is always rebuilt from every entry.
        UpdateIncome();

    }


    public void UpgradeUpgrade(int Upgrade)
    {
        //Are they cool enough for it
        if (Number >= Upgrades[Upgrade].UpgradeUpgradeCost)
        {
            //Upgrading
            Upgrades[Upgrade].UpgradeUpgradeAmount = Upgrades[Upgrade].UpgradeUpgradeAmount + 1;
            Upgrades[Upgrade].CurrentMultiplier = Upgrades[Upgrade].CurrentMultiplier+ Upgrades[Upgrade].MultiplierIncrease;

            //Subtracting the cost
            Number -= Upgrades[Upgrade].UpgradeUpgradeCost;

            //Increasing the cost of the cost of it
            Upgrades[Upgrade].UpgradeUpgradeCost = Upgrades[Upgrade].UpgradeUpgradeCost * (2 * Upgrades[Upgrade].UpgradeUpgradeAmount);
            // The next cost is the current cost times twice the new count. For example, 50 becomes
            // 100 after the first purchase, then 100 × 4 = 400 after the second.
            Upgrades[Upgrade].UpgradeUpgradeCost = Mathf.RoundToInt(Upgrades[Upgrade].UpgradeUpgradeCost);

            // Recomputing here applies the raised multiplier to units already owned, not only to
            // future purchases.
            Upgrades[Upgrade].CurrentIncomeAddition = Upgrades[Upgrade].IncomeIncrease * Upgrades[Upgrade].UpgradeAmount * Upgrades[Upgrade].CurrentMultiplier;
        }
        UpdateIncome();
    }

}
