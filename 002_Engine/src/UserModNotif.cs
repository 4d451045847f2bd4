using System;
using UnityEngine;

/// <summary>
/// The notice LobbyLogic shows over ModalBG when a server fix (UserMod) has changed the account.
/// LobbyLogic fills Text and activates this object.
/// </summary>
public class UserModNotif : MonoBehaviour
{
    public tk2dTextMesh Text;
    public tk2dUIItem OKButton;

    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    /// <summary>
    /// Showing the notice also raised LobbyLogic.ReloadLobby, which put the game state back to
    /// InitLoadingGameState. Loading LobbyLoader builds the lobby afresh, so it shows the changed
    /// data and moves the state on to LobbyGameState again.
    /// </summary>
    void OKButton_OnClick()
    {
        gameObject.SetActive(false);
        Application.LoadLevel("LobbyLoader");
    }
}
