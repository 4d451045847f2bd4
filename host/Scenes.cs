// The scenes the game loads, built from its own components: PreLobby (first, with the persistent UI
// root), LobbyLoader, Lobby1 and Lobby2 (a map card per machine of the bundle config), Slot.
using System.Collections.Generic;
using System.Linq;
using Engine;
using StandIns;
using UnityEngine;

/// <summary>
/// Registers five scenes, each wrapped by Make.Scene so the game components' still-unset UI fields
/// are filled once the scene's objects exist. PreLobby builds the persistent UI root: a camera
/// carrying the HUD, the machine dialogs and the big-win banner, plus the dialogs the lobby also
/// uses, placed on the root. Lobby builds either lobby from the user's last bundle config, with one
/// map card and two map buttons per machine. InFront moves dialogs to z -20, in front of the modal
/// backgrounds at z -18.38, and one lazily built doober prefab is shared by the emitters.
/// </summary>
static class Scenes
{
    /// <summary>Machines per lobby: the first this many of the bundle config on Lobby1, the rest on Lobby2.</summary>
    const int FirstLobbyCards = 4;

    public static void Register()
    {
        Player.RegisterScene("PreLobby", Make.Scene(PreLobby));
        // LobbyLoader and Slot get one component each; that component's unset UI fields come from
        // Make's fill.
        Player.RegisterScene("LobbyLoader", Make.Scene(() => Make.Child<LobbyLoaderLogic>(null, "LobbyLoader")));
        Player.RegisterScene("Lobby1", Make.Scene(() => Lobby(1)));
        Player.RegisterScene("Lobby2", Make.Scene(() => Lobby(2)));
        Player.RegisterScene("Slot", Make.Scene(() => Make.Child<SlotLoader>(null, "SlotLoader")));
    }

    static void PreLobby()
    {
        Make.Child<PreLobbyLogic>(null, "PreLobby");
        GameObject root = Make.Obj("UI");
        Make.Add<PersistObject>(root);

        // the machine's HUD hangs under the UI camera, which the lobby switches off
        GameObject cam = Make.Obj("Camera", root);
        // With the camera as holder, UILogic's unset UI fields become children of the camera
        // object, not of the root.
        UILogic ui = Make.Add<UILogic>(root, cam);
        ui.Camera = Make.Add<Camera>(cam);
        Make.Add<tk2dCamera>(cam);
        ui.FlipCamera = Make.Child<Camera>(root, "FlipCamera");
        ui.ModalBG = ModalBG(cam);

        GameObject slotUI = Make.Obj("SlotUI", cam);
        ui.SlotUI = new[] { slotUI };
        tk2dUIItem spin = Make.Child<tk2dUIItem>(slotUI, "SpinButton");
        spin.OnDown += ui.UISpin_Down;
        spin.OnUp += ui.UISpin_Up;
        // Make.Add gave the spin button a sprite of its own and a "Label" text mesh, and these two
        // fields take them.
        ui.SpinButtonArt = spin.GetComponent<tk2dSprite>();
        ui.SpinButtonText = spin.GetComponentInChildren<tk2dTextMesh>();
        Make.Button(slotUI, "BetUpButton", ui.UIAddBet);
        Make.Button(slotUI, "BetDownButton", ui.UISubBet);
        Make.Button(slotUI, "MenuButton", ui.UIMenu);
        ui.BetDisplay = Make.Child<tk2dTextMesh>(slotUI, "BetDisplay");
        ui.NotifDisplay = Make.Child<tk2dTextMesh>(slotUI, "NotifDisplay");
        ui.QuestButton = Make.Child<tk2dUIItem>(slotUI, "QuestButton");
        ui.DoubleOrNothingButton = Make.Child<tk2dUIItem>(slotUI, "DoubleOrNothingButton");
        ui.WatchToEarnButton = Make.Child<tk2dUIItem>(slotUI, "WatchToEarnButton", false);
        ui.MoreGamesButton = Make.Child<tk2dUIItem>(slotUI, "MoreGamesButton");
        Make.Add<MoreGamesButton>(ui.MoreGamesButton.gameObject);

        // Plain inactive objects rather than components, each holding only the children named
        // here.
        ui.TransitionDialog = Make.Obj("TransitionDialog", cam, false);
        Make.Button(ui.TransitionDialog, "TransitionButton", ui.UITransitionConfirm);
        ui.FreeSpinSummaryDialog = Make.Obj("FreeSpinSummaryDialog", cam, false);
        Make.Child<tk2dTextMesh>(ui.FreeSpinSummaryDialog, "Text");
        ui.BetReminderDialog = Make.Obj("BetReminderDialog", cam, false);
        ui.BetReminderAmount = Make.Child<tk2dTextMesh>(ui.BetReminderDialog, "BetReminderAmount");
        ui.LevelUpDialog = Make.Child<LevelUpDialog>(cam, "LevelUpDialog", false);
        ui.MenuDialog = Make.Child<MenuDialog>(cam, "MenuDialog", false);
        ui.OutOfCreditsDialog = Make.Child<OutOfCreditsDialog>(cam, "OutOfCreditsDialog", false);
        ui.BigWin = Make.Child<BigWin>(cam, "BigWin", false);
        // the banner's words show sprites named after them (art blank); the explosion is a prefab
        foreach (System.Reflection.FieldInfo word in typeof(BigWin).GetFields())
        {
            if (word.FieldType == typeof(tk2dSprite))
            {
                tk2dSprite sprite = Make.Child<tk2dSprite>(ui.BigWin.gameObject, word.Name);
                sprite.SetSprite("bigwin_" + word.Name.ToLowerInvariant());
                word.SetValue(ui.BigWin, sprite);
            }
        }
        ui.BigWin.BigWinExplosion = Make.Prefab(() => Make.Obj("BigWinExplosion"));
        ui.LevelUI = Make.Child<LevelUI>(cam, "LevelUI");
        // One expression makes Diamonds under LevelUI, stores it in LevelUI.Diamonds and uses it
        // as the target the spin doobers fly to.
        ui.SpinDooberEmitter = Emitter(cam, "SpinDooberEmitter", ui.LevelUI.Diamonds = Make.Obj("Diamonds", ui.LevelUI.gameObject));

        // dialogs the lobby opens too: on the root, which stays active
        ui.PurchaseDialog = Make.Child<PurchaseDialog>(root, "PurchaseDialog");
        // Set by hand, so Make's fill finds Content already set and adds no second one; the rows,
        // notice and buttons go under it and stay hidden while it is inactive.
        ui.PurchaseDialog.Content = Make.Obj("Content", ui.PurchaseDialog.gameObject, false);
        ui.PurchaseDialog.Rows = new PurchaseButton[6];
        for (int i = 0; i < ui.PurchaseDialog.Rows.Length; i++)
        {
            ui.PurchaseDialog.Rows[i] = Make.Child<PurchaseButton>(ui.PurchaseDialog.Content, "Row" + i);
            // Each row gets a UI item, which through Make.Add also brings a sprite and a Label
            // text mesh.
            Make.Add<tk2dUIItem>(ui.PurchaseDialog.Rows[i].gameObject);
        }
        ui.PurchaseDialog.FailedNotice = Make.Obj("FailedNotice", ui.PurchaseDialog.Content);
        ui.PurchaseDialog.SupportButton = Make.Child<tk2dUIItem>(ui.PurchaseDialog.FailedNotice, "SupportButton");
        ui.PurchaseDialog.BuyButton = Make.Child<tk2dUIItem>(ui.PurchaseDialog.Content, "BuyButton");
        ui.PurchaseDialog.CloseButton = Make.Child<tk2dUIItem>(ui.PurchaseDialog.Content, "CloseButton");
        ui.QuestDialog = Make.Child<QuestDialog>(root, "QuestDialog");
        ui.QuestDialog.RowPrefab = Make.Prefab(() =>
        {
            GameObject row = Make.Obj("QuestRow");
            Make.Many<tk2dTextMesh>(row, "Text", 3);
            return row;
        });
        ui.QuestCompleteDialog = Make.Child<QuestCompleteDialog>(root, "QuestCompleteDialog");
        ui.RateAppFlow = Make.Child<RateAppFlow>(root, "RateAppFlow");
        ui.WatchToEarnDialog = Make.Child<WatchToEarnDialog>(root, "WatchToEarnDialog");
        ui.RedeemedCreditsDialog = Make.Child<RedeemedCreditsDialog>(root, "RedeemedCreditsDialog");
        ui.GiftDialog = Make.Child<GiftDialog>(root, "GiftDialog", false);

        // the Tango SDK answers the object by its name
        TangoManager tango = Make.Child<TangoManager>(root, "TangoManager");
        tango.GiftDialog = ui.GiftDialog;
        tango.TangoAuthDialog = Make.Child<TangoAuthDialog>(root, "TangoAuthDialog", false);
        tango.MFSDialog = Make.Child<MFSDialog>(root, "MFSDialog", false);
        // Each MFSRow prefab carries a UI item beside its MFSRow component.
        tango.MFSDialog.RowPrefab = Make.Prefab<MFSRow>("MFSRow", row => Make.Add<tk2dUIItem>(row.gameObject));
        // Every dialog built here goes to z -20, in front of the modal background.
        InFront(ui.TransitionDialog, ui.FreeSpinSummaryDialog, ui.BetReminderDialog, ui.LevelUpDialog.gameObject, ui.MenuDialog.gameObject,
            ui.OutOfCreditsDialog.gameObject, ui.PurchaseDialog.gameObject, ui.QuestDialog.gameObject, ui.QuestCompleteDialog.gameObject,
            ui.RateAppFlow.gameObject, ui.WatchToEarnDialog.gameObject, ui.RedeemedCreditsDialog.gameObject, ui.GiftDialog.gameObject,
            tango.TangoAuthDialog.gameObject, tango.MFSDialog.gameObject);
    }

    /// <summary>A modal background: a collider over the screen that takes the touches behind it, hidden
    /// until shown; at the depth UILogic gives its own under a dialog. The camera looks along +z: the
    /// HUD, the lobby and the machine (z 0) are behind it, the dialogs (InFront) in front.</summary>
    static GameObject ModalBG(GameObject parent)
    {
        GameObject bg = Make.Obj("ModalBG", parent, false);
        bg.transform.localPosition = new Vector3(0, 0, -18.38f);
        // The collider spans the screen's width and height with zero depth.
        Player.SetCollider(bg.AddComponent<Collider>(), Vector3.zero, new Vector3(Screen.width, Screen.height, 0));
        return bg;
    }

    /// <summary>Places dialogs in front of the modal background.</summary>
    public static void InFront(params GameObject[] dialogs)
    {
        foreach (GameObject dialog in dialogs)
        {
            // The whole local position is replaced, so a dialog also loses any x and y offset.
            dialog.transform.localPosition = new Vector3(0, 0, -20);
        }
    }

    static DooberEmitter Emitter(GameObject parent, string name, GameObject target)
    {
        DooberEmitter emitter = Make.Child<DooberEmitter>(parent, name);
        emitter.Target = target;
        emitter.DooberPrefab = Doober;
        return emitter;
    }

    static GameObject doober;

    /// <summary>The flying coin or diamond (art blank).</summary>
    public static GameObject Doober
    {
        // Built on first use and kept in a static field, so every emitter and spawner in every
        // scene and machine shares the same prefab.
        get { return doober ?? (doober = Make.Prefab(() => Make.Obj("Doober"))); }
    }

    static void Lobby(int number)
    {
        GameObject root = Make.Obj("Lobby");
        // The named field is left out of Make's fill: Lobby1 keeps LastLobbyButton null and Lobby2
        // keeps NextLobbyButton null.
        LobbyLogic lobby = Make.Add<LobbyLogic>(root, null, number == 1 ? "LastLobbyButton" : "NextLobbyButton");
        lobby.ModalBG = ModalBG(root);
        lobby.LevelUI = Make.Child<LobbyLevelUI>(root, "LevelUI");
        lobby.CrossPromoSprite = Make.Child<tk2dUIItem>(root, "CrossPromoSprite", false);
        lobby.EarnButton = Make.Child<tk2dUIItem>(root, "EarnButton");
        lobby.EarnButtonSprite = lobby.EarnButton.GetComponent<tk2dSprite>();
        lobby.EarnButtonNotif = Make.Child<NotifJewel>(root, "OffersNotif");
        lobby.EarnButtonNotif.DateTimeKey = "OffersNotif";
        lobby.CreditsText = Make.Child<tk2dTextMesh>(root, "CreditsText");
        lobby.CoinEmitter = Emitter(root, "CoinEmitter", lobby.CreditsText.gameObject);
        lobby.FlyupTextPrefab = Flyup();
        lobby.NetworkIssuesDialog = Make.Child<NetworkIssuesDialog>(root, "NetworkIssuesDialog", false);
        lobby.ModNotif = Make.Child<UserModNotif>(root, "UserModNotif", false);
        // Parentless, so it sits at the scene's top level instead of under Lobby.
        lobby.LoadTarget = Make.Child<LoadTarget>(null, "LoadTarget");
        // Not kept in a variable; it is found again with GetComponentInChildren when the dialogs
        // are placed in front.
        Make.Child<CollectBonusDialog>(root, "CollectBonusDialog");
        FBViralDialog facebook = Make.Child<FBViralDialog>(root, "FBViralDialog");
        facebook.FlyupTextPrefab = lobby.FlyupTextPrefab;
        Make.Button(root, "FacebookButton", facebook.Open);

        List<BundleDescription> bundles = UserManager.Instance.User.LastBundleConfig.Bundles;
        // With six bundles Lobby1 gets the first four and Lobby2 the last two; with three, Lobby2
        // gets none and its card and button arrays are empty.
        bundles = number == 1 ? bundles.Take(FirstLobbyCards).ToList() : bundles.Skip(FirstLobbyCards).ToList();
        int count = bundles.Count;
        lobby.Cards = new MapCard[count];
        MapManager map = Make.Child<MapManager>(root, "Map");
        map.MapButtons = new MapButton[count];
        map.ActionButtons = new MapButton[count];
        // The map is given no live slot machines.
        map.SlotMachines = new SlotMachineView[0];
        for (int i = 0; i < count; i++)
        {
            BundleDescription bundle = bundles[i];
            // The card object and its MachineName both take the bundle's name; the pin is named
            // "<name>Pin" under the map, and the sign "<name>Sign" under that pin.
            MapCard card = lobby.Cards[i] = Make.Child<MapCard>(root, bundle.Name);
            card.MachineName = bundle.Name;
            card.LoadType = bundle.LoadType;
            card.PlayButton = Make.Child<tk2dUIItem>(card.gameObject, "PlayButton");
            card.PlayButtonSprite = card.PlayButton.GetComponent<tk2dSprite>();
            card.PlayButton.gameObject.AddComponent<tk2dSpriteAnimator>();
            map.MapButtons[i] = MapPin(map.gameObject, bundle.Name + "Pin");
            map.ActionButtons[i] = MapPin(map.MapButtons[i].gameObject, bundle.Name + "Sign");
        }
        InFront(lobby.NetworkIssuesDialog.gameObject, lobby.ModNotif.gameObject, root.GetComponentInChildren<CollectBonusDialog>().gameObject,
            facebook.gameObject);
    }

    static MapButton MapPin(GameObject parent, string name)
    {
        MapButton button = Make.Child<MapButton>(parent, name);
        // A click on the pin's UI item calls the map button's own RaiseClicked.
        Make.Add<tk2dUIItem>(button.gameObject).OnClick += button.RaiseClicked;
        return button;
    }

    static FlyupText Flyup()
    {
        // The fly-up text prefab is a FlyupText with a "Text" text mesh child.
        return Make.Prefab<FlyupText>("FlyupText", f => Make.Child<tk2dTextMesh>(f.gameObject, "Text"));
    }
}
