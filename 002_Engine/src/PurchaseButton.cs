/*
 * One row of a purchase list. Setup fills in the amount texts and the starting selection; a click
 * reports the row's ID through OnSelected. The Selected property swaps the bar and checkbox
 * sprites and the cost color.
 */
using System;
using Engine;
using UnityEngine;
using Holoville.HOTween;

public class PurchaseButton : MonoBehaviour
{
    public tk2dSprite Bar;
    public tk2dSprite Checkbox;
    public tk2dTextMesh Base;
    public tk2dTextMesh Percentage;
    public tk2dTextMesh Final;
    public tk2dTextMesh Cost;

    public event Action<string> OnSelected;

    public string ID;

    private bool selected;

    void Start()
    {
        this.GetComponent<tk2dUIItem>().OnClick += PurchaseButton_OnClick;
    }

    void PurchaseButton_OnClick()
    {
        if (OnSelected != null) OnSelected(ID);
    }

    public bool Selected
    {
        get
        {
            return selected;
        }

        // Every set restyles the row, even when the value does not change; a click only raises
        // OnSelected, so the owner has to set this.
        set
        {
            selected = value;
            if (value)
            {
                Bar.SetSprite("buy_bar_select");
                Checkbox.SetSprite("buy_check_yes");
                Cost.color = new Color(0.015f, 0.275f, 0.024f);
            }
            else
            {
                Bar.SetSprite("buy_bar_unselect");
                Checkbox.SetSprite("buy_check_no");
                Cost.color = new Color(0.43f, 0.184f, 0.03f);
            }
        }
    }

    public void Setup(string id, float baseAmount, float percent, float final, float cost, bool startSelected)
    {
        Base.text = Util.CreditFormat(baseAmount, decimalFormat: Util.DecimalFormat.NoDecimals);
        // Percent is shown without decimals, so 25 reads as 25% FREE.
        Percentage.text = Util.CreditFormat(percent, decimalFormat: Util.DecimalFormat.NoDecimals) + "% FREE";
        Final.text = Util.CreditFormat(final, decimalFormat: Util.DecimalFormat.NoDecimals);
        // Cost arrives in hundredths, so 499 becomes 4.99 before it is formatted with decimals.
        Cost.text = "$" + Util.CreditFormat(cost / 100.0, decimalFormat: Util.DecimalFormat.ShowDecimals);
        Base.Commit();
        Percentage.Commit();
        Final.Commit();
        Cost.Commit();
        ID = id;
        // Set through the property so the sprites and cost color match the starting state.
        Selected = startSelected;
    }
}
