// The machine prefabs ("SlotBundles/<name>", also what a remote bundle hands out), built by one
// function from each machine's parameters: its free-spin config, bonus view and background.
using System;
using StandIns;
using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// Builds the machine prefabs from a table of seven entries and registers each under its
/// "SlotBundles/" path, with a build function that runs Build and then has Make fill the game
/// components' still-unset UI fields. Build puts the main slot view, a free-spin screen and a bonus
/// screen under one root. It then adds the background with its manager, art and looping audio, a
/// help dialog and the GameLogic. GameLogic is given the screens, and each screen with a public
/// GameLogic field is pointed back at it.
/// </summary>
static class Machines
{
    /// <summary>Name (= main config; bonus config = name + "Bonus"), free-spin config, bonus view, background manager.</summary>
    static readonly (string Name, string FreeSpin, Type Bonus, Type Background)[] All =
    {
        ("Jungle", null, typeof(PickRandomBonusView), typeof(JungleBGManager)),
        ("Mayan", "MayanFreeSpin", null, typeof(MayanBGManager)),
        ("TempleGates", "TempleGatesFreeSpin", null, typeof(TempleGatesBGManager)),
        ("TreasureRoom", "TreasureRoomFreeSpin", typeof(FindPairBonusView), typeof(TreasureRoomBGManager)),
        ("ChineseGarden", null, typeof(DealNoDealBonusView), typeof(ChineseGardenBGManager)),
        ("GreatWall", null, typeof(HiLoBonusView), typeof(GreatWallBGManager)),
        ("Himalayas", null, typeof(WheelBonusView), typeof(HimalayasBGManager)),
    };

    /// <summary>The reels' area in a slot view's Content: x, y of the top left corner, width, height.</summary>
    static readonly Vector4 ReelRect = new Vector4(-400, 240, 800, 480);

    /// <summary>
    /// Make.Asset wraps each build so that the components queued while Build runs get their unset
    /// UI fields filled right after it returns; the lambda reads the per-entry copy made on the
    /// next line.
    /// </summary>
    public static void Register()
    {
        foreach (var m in All)
        {
            var machine = m;
            Player.RegisterPrefab("SlotBundles/" + m.Name, Make.Asset(() => Build(machine.Name, machine.FreeSpin, machine.Bonus, machine.Background)));
        }
    }

    /// <summary>
    /// Returns the machine root: MainSlot, FreeSpinSlot, Bonus, Background, BackgroundParts,
    /// HelpDialog and PaylinesButton are its children, and GameLogic sits on the root itself.
    /// </summary>
    static GameObject Build(string name, string freeSpin, Type bonus, Type background)
    {
        // the slot views come first: their Starts (config, state machine) run before GameLogic.Start
        GameObject root = Make.Obj(name);
        SlotMachineView main = Slot(root, "MainSlot", name, "Normal");
        // with no free spins or no bonus the screen is a bare one that is never shown
        ScreenBehavior free = freeSpin != null ? Slot(root, "FreeSpinSlot", freeSpin, "FreeSpin") : Screen(root, "FreeSpinSlot", "FreeSpin");
        ScreenBehavior bonusView = bonus != null ? Bonus(root, bonus, name + "Bonus") : Screen(root, "Bonus", "Bonus");

        GameObject bg = Make.Obj("Background", root);
        bg.AddComponent<tk2dSprite>();
        bg.AddComponent<MeshRenderer>();
        GameObject parts = Make.Obj("BackgroundParts", root);
        // The manager sits on Background, but with parts as holder its unset UI fields become
        // children of BackgroundParts. Those are filled only after the build ends, so the fields
        // set by hand below are skipped by that fill.
        Component manager = Make.Add(bg, background, parts);
        // Set by reflection because the manager type is only known as a Type, so every background
        // type in the table needs a public startingScale field.
        background.GetField("startingScale").SetValue(manager, Vector3.one);
        // the art the manager shows and hides: a sprite named after its field, hidden at first; its music loops
        foreach (System.Reflection.FieldInfo field in background.GetFields())
        {
            // These GameObject fields become inactive sprites under BackgroundParts, each showing
            // the sprite named after its field; any other GameObject field stays null here and
            // later becomes a plain active child from Make's fill.
            if (field.FieldType == typeof(GameObject) && (field.Name.EndsWith("Transition") || field.Name == "NightSparkles")) field.SetValue(manager, Art(parts, field.Name, false));
            // Because the field is set now, Make's later fill leaves it alone instead of adding a
            // source without looping.
            if (field.FieldType == typeof(AudioSource)) field.SetValue(manager, Music(parts, field.Name));
        }
        if (manager is TempleGatesBGManager)
        {
            // A hidden object on the root with three buttons, Option0 to Option2, moved to z -20
            // in front of the modal background.
            TempleGatesFreespinTransition pick = Make.Child<TempleGatesFreespinTransition>(root, "FreeSpinTransition", false);
            pick.OptionButtons = Make.Many<tk2dUIItem>(pick.gameObject, "Option", 3);
            ((TempleGatesBGManager)manager).FreeSpinTransition = pick;
            Scenes.InFront(pick.gameObject);
        }
        else if (manager is TreasureRoomBGManager)
        {
            // Both TreasureRoom backgrounds are active sprites on the root; NonBonusBG holds one
            // entry and ChildrenPos one zero vector.
            TreasureRoomBGManager treasure = (TreasureRoomBGManager)manager;
            treasure.BonusBG = Art(root, "BonusBG", true);
            treasure.NonBonusBG = new[] { Art(root, "RoomBG", true) };
            treasure.ChildrenPos = new Vector3[1];
        }
        else if (manager is HimalayasBGManager)
        {
            // this manager loads no music: its prefab brings it (the far-east loops, as GreatWall's)
            HimalayasBGManager himalayas = (HimalayasBGManager)manager;
            // These sources exist only because the field loop above made them, so this block has
            // to stay after it; the bonus and free-spin music share one clip.
            himalayas.SlotMusic.clip = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_Ambience_Loop") as AudioClip;
            himalayas.BonusMusic.clip = himalayas.FreeSpinMusic.clip = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_TranquilMusic_Loop") as AudioClip;
        }

        HelpDialog help = Make.Child<HelpDialog>(root, "HelpDialog");
        // Added after the three screens already on the root; the help and paylines buttons call
        // this instance's methods.
        GameLogic game = Make.Add<GameLogic>(root);
        Make.Button(help.gameObject, "HelpCloseButton", game.UIHelpClosed);
        Make.Button(root, "PaylinesButton", game.ShowAllPaylines);
        game.MainSlot = main;
        game.FreeSpinSlot = free;
        game.Bonus = bonusView;
        game.Background = bg;
        game.HelpDialog = help;
        Scenes.InFront(help.gameObject);
        // A prefab rather than a live child: a DoubleOrNothingView whose Card child holds four
        // suit sprites, Suit0 to Suit3.
        game.DoubleOrNothingPrefab = Make.Prefab<DoubleOrNothingView>("DoubleOrNothing", d =>
        {
            d.ScreenType = "DoubleOrNothing";
            d.Card = Card(d.gameObject, "Card");
        });
        // The prefab is listed with the live screens, so the loop below also sets the prefab's
        // GameLogic field, if it has one, to this machine's GameLogic.
        game.Screens = new[] { main, free, bonusView, game.DoubleOrNothingPrefab };
        foreach (ScreenBehavior screen in game.Screens)
        {
            // Looked up on each screen's runtime type; bare screens and others without a public
            // GameLogic field are skipped, while WheelBonusView has one.
            System.Reflection.FieldInfo field = screen.GetType().GetField("GameLogic");
            if (field != null) field.SetValue(screen, game);
        }
        return root;
    }

    static GameObject Art(GameObject parent, string name, bool active)
    {
        tk2dSprite sprite = Make.Child<tk2dSprite>(parent, name, active);
        sprite.SetSprite(name);
        return sprite.gameObject;
    }

    static AudioSource Music(GameObject parent, string name)
    {
        AudioSource music = Make.Child<AudioSource>(parent, name);
        music.loop = true;
        return music;
    }

    static ScreenBehavior Screen(GameObject root, string name, string type)
    {
        ScreenBehavior screen = Make.Child<ScreenBehavior>(root, name);
        screen.ScreenType = type;
        return screen;
    }

    static SlotMachineView Slot(GameObject root, string name, string config, string type)
    {
        SlotMachineView view = Make.Child<SlotMachineView>(root, name);
        view.SlotConfigName = config;
        view.ScreenType = type;
        view.ReelRect = ReelRect;
        view.Content = Make.Obj("Content", view.gameObject);
        // a drag that starts on the reels (layer 8) spins them
        GameObject reels = Make.Obj("ReelArea", view.Content);
        // The centre of the reel rectangle: x = -400 + 800 / 2 = 0 and y = 240 - 480 / 2 = 0, so
        // the drag area sits on the Content origin and covers 800 by 480.
        reels.transform.localPosition = new Vector3(ReelRect.x + ReelRect.z / 2, ReelRect.y - ReelRect.w / 2, 0);
        DragArea(reels, new Vector3(ReelRect.z, ReelRect.w, 1));
        // a reel is touched by a touch on it or by pressing it (its UI item)
        view.ReelPrefab = Make.Prefab(() => { GameObject reel = Make.Obj("Reel"); reel.AddComponent<tk2dUIItem>().OnDown += reel.AddComponent<ReelView>().Touched; return reel; });
        view.DooberSpawnerPrefab = Make.Prefab(() =>
        {
            GameObject spawner = Make.Obj("DooberSpawner");
            spawner.AddComponent<DooberEmitter>().DooberPrefab = Scenes.Doober;
            return spawner;
        });
        view.HighlightEffect = Make.Prefab(() =>
        {
            GameObject highlight = Make.Obj("Highlight");
            highlight.AddComponent<tk2dSlicedSprite>();
            highlight.AddComponent<Highlight>();
            return highlight;
        });
        view.PaylineRenderer = Make.Prefab(() => { GameObject line = Make.Obj("Payline"); line.AddComponent<Trail>(); return line; });
        view.SwapAnimationDoober = Make.Prefab<SwapAnimationDoober>("SwapDoober", d => d.gameObject.AddComponent<tk2dSprite>());
        view.SymbolBGEffectPrefab = Make.Prefab<SymbolBGEffect>("SymbolBGEffect", e => e.gameObject.AddComponent<tk2dSprite>());
        view.SyncHiddenPrefab = Make.Prefab<JiuhuaSyncHiddenAnimation>("SyncHidden").gameObject;
        view.AnimationLibrary = view.gameObject.AddComponent<tk2dSpriteAnimation>();
        return view;
    }

    static void DragArea(GameObject go, Vector3 size)
    {
        // The collider is centred on the object with the given size.
        Player.SetLayer(go, 8);
        Player.SetCollider(go.AddComponent<Collider>(), Vector3.zero, size);
    }

    static PlayingCard Card(GameObject parent, string name)
    {
        PlayingCard card = Make.Child<PlayingCard>(parent, name);
        card.Suits = Make.Many<tk2dSprite>(card.gameObject, "Suit", 4);
        return card;
    }

    static ScreenBehavior Bonus(GameObject root, Type kind, string config)
    {
        // Added through Make.Add, so the view's fields not set here are filled after the build.
        ScreenBehavior view = (ScreenBehavior)Make.Add(Make.Obj("Bonus", root), kind);
        GameObject go = view.gameObject;
        view.ScreenType = "Bonus";
        // config is the machine name plus "Bonus": for Himalayas, WheelBonusView's Start loads
        // "BonusConfigs/HimalayasBonus", or that path with "_b" appended in experiment groups 1
        // and 3. Every bonus type in the table needs a public ConfigName field.
        kind.GetField("ConfigName").SetValue(view, config);
        if (view is PickRandomBonusView)
        {
            PickRandomBonusView pick = (PickRandomBonusView)view;
            pick.Items = Make.Many<tk2dUIItem>(go, "Item", 12);
            pick.ResultPrefab = Make.Prefab(() =>
            {
                GameObject result = Make.Obj("Result");
                Make.Child<tk2dSprite>(result, "Sprite");
                Make.Child<tk2dTextMesh>(result, "Text");
                return result;
            });
        }
        else if (view is HiLoBonusView)
        {
            HiLoBonusView hilo = (HiLoBonusView)view;
            hilo.RewardAmounts = new GameObject[8];
            for (int i = 0; i < hilo.RewardAmounts.Length; i++)
            {
                hilo.RewardAmounts[i] = Make.Child<tk2dSprite>(go, "Reward" + i).gameObject;
                Make.Child<tk2dTextMesh>(hilo.RewardAmounts[i], "Text");
            }
            // The card is built with no parent inside the prefab build, so it becomes the prefab's
            // root, and the field takes its PlayingCard.
            hilo.CardPrefab = Make.Prefab(() => Card(null, "Card").gameObject).GetComponent<PlayingCard>();
        }
        else if (view is FindPairBonusView)
        {
            ((FindPairBonusView)view).Cards = Make.Many<tk2dUIItem>(go, "Card", 12);
        }
        else if (view is WheelBonusView)
        {
            WheelBonusView wheel = (WheelBonusView)view;
            wheel.Spinner = Make.Child<WheelSpinner>(go, "Spinner");
            wheel.Spinner.NumberPrefab = Make.Prefab<tk2dTextMesh>("Number");
            DragArea(wheel.Spinner.gameObject, new Vector3(800, 800, 1));
            wheel.StepPrefab = Make.Prefab<WheelBonusStep>("Step", s => s.gameObject.AddComponent<tk2dSlicedSprite>().SetSprite("Step"));
            // This overrides the class default spacing of 80: step i sits at (-300, -300 + 50 i),
            // so step 0 is at y -300 and step 4 at y -100.
            wheel.FirstStepPosition = new Vector3(-300, -300, 0);
            wheel.StepOffset = new Vector3(0, 50, 0);
        }
        return view;
    }
}
