/*
 * Single-button notice whose OK click only raises OnClose; the dialog does not hide itself.
 */
using System;
using Engine;
using UnityEngine;
using Holoville.HOTween;

public class NetworkIssuesDialog : MonoBehaviour
{
    public tk2dUIItem OKButton;

    public event Action OnClose;

    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    void OKButton_OnClick()
    {
        if (OnClose != null) OnClose();
    }
}
