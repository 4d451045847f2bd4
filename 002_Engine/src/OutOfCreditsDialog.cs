/*
 * Two-button prompt that forwards Buy and Close clicks as events, firing the close_out_of_credits
 * ad hook before OnClose. Neither handler hides the dialog itself.
 */
using System;
using Engine;
using UnityEngine;
using Holoville.HOTween;

public class OutOfCreditsDialog : MonoBehaviour
{
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;

    public event Action OnBuy;
    public event Action OnClose;

    void Start()
    {
        BuyButton.OnClick += BuyButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
    }

    void CloseButton_OnClick()
    {
		// Call the ad hook
		AdManager.Instance.TriggerAdHook("close_out_of_credits");

        if (OnClose != null) OnClose();
    }

    void BuyButton_OnClick()
    {
        if (OnBuy != null) OnBuy();
    }
}
