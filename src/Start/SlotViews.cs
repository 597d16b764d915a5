/*
 * The slot views: one per GameName that has an engine, registered as the asset of the bundle the
 * server serves under Games/ (the bundle's body is the GameName): five reels of tiles, the engine's
 * popups, sounds, a WinLine and the bonus screen it instantiates; in the web program also the
 * game's own interface. The wheel of fortune, the tile prefabs ("Prefabs/FakeTile") and the mobile
 * slot interface ("Prefabs/MobileSlotInterface", blank in the web program), and each slot's blank
 * symbol sprites.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the slot, tile, interface and wheel prefabs and registers them under the paths and asset
/// names where they are looked up. RegisterItems resets the two slot caches and makes the tile
/// prefabs, both interface prefabs, every listed game's blank symbol sprites and the wheel.
/// RegisterSlots then picks the mobile or web variant, builds each slot at most once per variant,
/// and points every game's asset and Prefabs/MobileSlotInterface at that variant, so it must follow
/// RegisterItems. Slot fills in an engine of the type named after the game, using reflection for
/// the fields that only some engines declare.
/// </summary>
internal static class SlotViews
{
    /// <summary>
    /// Five reels of three visible rows. Symbols is the number of sprites made per game, so the 18
    /// listed games get 270 sprites, numbered _0 to _14 for each game.
    /// </summary>
    private const int Reels = 5, Rows = 3, Symbols = 15;

    /// <summary>
    /// Each name must match a type called that name plus "Engine", which Slot loads by that string;
    /// the wheel of fortune is registered separately.
    /// </summary>
    private static readonly GameName[] Games =
    {
        GameName.Knights, GameName.Cats, GameName.Pirates, GameName.FrozenQueen, GameName.NightRiders,
        GameName.Malibu, GameName.Rapunzel, GameName.Maya, GameName.Dragons, GameName.Farm, GameName.WildWest,
        GameName.Vampires, GameName.Disco80s, GameName.Sakura, GameName.Elves, GameName.Chicago,
        GameName.ChocolateFactory, GameName.CreepyHalloween,
    };

    // The popups an engine shows through PopupPanel, and what each holds.
    private static readonly string[][] Popups =
    {
        new[] { "BigWinPopup", "BigWinCoins", "BigWinDoubleBtn", "BigWinWatchAddsBtn", "BigWinCollectBtn", "BigWinShareTgl" },
        new[] { "FreeSpinStartPopup", "FreeSpinStartText", "FreeSpinStartBtn" },
        new[] { "FreeSpinsWonPopup", "FreeSpinsWonText", "FreeSpinShareTgl", "FreeSpinColectBtn" },
        new[] { "JackpotPopup", "JackpotPopupText", "JackpotPopupBtn", "JackpotShareTgl" },
        new[] { "LeftToolbarPopup", "LeftToolbarDescription", "LeftShareToggle", "LeftCollectBtn" },
        new[] { "RightToolbarPopup", "RightToolbarDescription", "RightShareToggle", "RightCollectBtn" },
        new[] { "ToolbarPopup", "ToolbarDescription", "ShareToggle", "CollectBtn" },
        new[] { "BonusPopup" },
    };

    /// <summary>
    /// One tile prefab serves every slot as its TilePrefab. The two interface prefabs share the
    /// name MobileSlotInterface, and only one of them is registered at a time.
    /// </summary>
    private static GameObject _tile, _mobileInterface, _noInterface;
    private static Dictionary<GameName, GameObject> _mobile, _web;

    public static void RegisterItems()
    {
        // Fresh caches on each RegisterItems: slots built before are dropped, and the next
        // RegisterSlots builds them again.
        _mobile = new Dictionary<GameName, GameObject>();
        _web = new Dictionary<GameName, GameObject>();
        _tile = Tile("Tile");
        Resources.Register("Prefabs/FakeTile", Tile("FakeTile"));
        _mobileInterface = V.Prefab<MobileSlotInterface>("MobileSlotInterface", Interface);
        _noInterface = V.Prefab("MobileSlotInterface", root => { });
        foreach (GameName game in Games)
        {
            for (int i = 0; i < Symbols; i++)
            {
                // Each symbol is a blank 100 by 100 texture with a centred pivot. For Cats and i =
                // 14, the name is Cats_14 and the path is Symbols/Cats/Cats_14.
                Sprite symbol = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
                symbol.name = game + "_" + i;
                Resources.Register("Symbols/" + game + "/" + symbol.name, symbol);
            }
        }
        AssetBundle.RegisterAsset(GameName.WheelOfFortune.ToString(), V.Prefab<WoFController>("WheelOfFortune", Wheel));
    }

    // The slots as the mobile program's bundles hold them, or with the game's own interface (web);
    // each variant is built once.
    public static void RegisterSlots(bool web)
    {
        Dictionary<GameName, GameObject> built = web ? _web : _mobile;
        // SlotInstantiate adds "Prefabs/MobileSlotInterface" to every slot: the web program's is blank.
        Resources.Register("Prefabs/MobileSlotInterface", web ? _noInterface : _mobileInterface);
        foreach (GameName game in Games)
        {
            // A slot is built the first time its variant is requested. Since C# 5, each foreach
            // pass has its own game variable, so every lambda builds its own game.
            if (!built.ContainsKey(game)) built[game] = V.Prefab(game.ToString(), root => Slot(root, game, web));
            // Registered on every call, cached or not, so a call with the other flag repoints each
            // game's asset at that variant.
            AssetBundle.RegisterAsset(game.ToString(), built[game]);
        }
    }

    private static GameObject Tile(string name)
    {
        return V.Prefab<Tile>(name, tile => tile.gameObject.AddComponent<Animator>());
    }

    /// <summary>
    /// Serves both as the mobile interface's builder and for the web slot's view. The AUTO branch
    /// runs only when the view is a WebSlotInterface or a subclass of it.
    /// </summary>
    private static void Interface(SlotInterface view)
    {
        view.SpinBtn = V.Add<Button>("SpinBtn", view);
        V.Add<Text>("Text", view.SpinBtn).text = "SPIN";
        V.Fill(view.gameObject);
        V.Under(view.InterfacePanel, view.SpinBtn, view.BetText, view.AddBetBtn, view.RemoveBetBtn, view.WinText, view.ShowPayTableBtn);
        if (view is WebSlotInterface web)
        {
            V.Add<Text>("Text", web.AutoSpinBtn).text = "AUTO";
            V.Under(web.AutoSpinPanel, web.AddAutoSpinsBtn, web.RemoveAutoSpinsBtn, web.AutoSpinsCount, web.AutoSpinBtn);
            // The count panel starts open: WebSlotInterface.Start looks up the AUTO label under it.
            V.Off(web.WinAddPanel);
        }
    }

    private static void Slot(GameObject root, GameName game, bool web)
    {
        V.Add<Camera>("SlotCamera", root).tag = "MainCamera";
        root.AddComponent<Canvas>();
        // The engine type is found by name, so GameName.Cats gives CatsEngine. Type.GetType with a
        // bare name searches the calling assembly and mscorlib, and the cast throws if the type
        // found is not a SlotsEngine.
        SlotsEngine engine = (SlotsEngine)root.AddComponent(Type.GetType(game + "Engine"));
        engine.GameId = game;
        // Only Knights and Cats fall line by line, which is the case SlotElements.elements serves.
        engine.MovementType = game == GameName.Knights || game == GameName.Cats ? MoveType.OneLineFall : MoveType.Default;
        engine.ColomnsCount = Reels;
        engine.RowsCount = Rows;
        engine.TilesInLine = Rows + 3;
        // Reels of 200-point tiles: at the script's default speed a spin would take some 14 seconds.
        engine.RotateSpeed = 4000f;
        engine.TilePrefab = _tile;
        engine.SpinAudioClips = new[] { V.Sound("Spin") };
        engine.Slots = V.Many<ScrollRect>("Reel", root, Reels);
        foreach (ScrollRect reel in engine.Slots)
        {
            // A 200 by 600 reel shows three 200-point tiles, one per row; TilesInLine above gives
            // each strip Rows + 3 = 6 tiles.
            V.Size(reel, 200f, 600f);
            reel.content = (RectTransform)V.Add<GridLayoutGroup>("Content", reel).transform;
        }
        WinLine lines = V.Add<WinLine>("WinLine", root);
        lines.Lines = Blanks("Line", lines, 20);
        // Every public GameObject[] field of the concrete engine gets five inactive blanks named
        // after that field, so a field F gets F_0 to F_4, one per reel.
        foreach (FieldInfo f in engine.GetType().GetFields())
        {
            if (f.FieldType == typeof(GameObject[])) f.SetValue(engine, Blanks(f.Name, engine, Reels));
        }
        // Going through reflection lets engines with no BonusPrefab field skip it; Bonus returns
        // null for games that have no bonus screen.
        Set(engine, "BonusPrefab", Bonus(game));
        PayTable table = V.Add<PayTable>("PayTablePanel", root);
        engine.PayTablePanel = table.gameObject;
        table.PayTablePanel = table.gameObject;
        table.Pages = Blanks("Page", table, 3);
        if (web)
        {
            // A type named after the game plus "Interface" is used when one exists; otherwise the
            // plain WebSlotInterface is used.
            SlotInterface view = (SlotInterface)V.Go("Interface", root).AddComponent(Type.GetType(game + "Interface") ?? typeof(WebSlotInterface));
            Interface(view);
            table.Interface = view.gameObject;
        }
        V.Fill(root);

        V.Clips(engine.BigWinCoins.gameObject.AddComponent<Animation>(), "ShowWinLable", "HideWinLable");
        // Only engines whose JackpotPopupText field holds a Text get the jackpot label's clips.
        if (Get(engine, "JackpotPopupText") is Text jackpot) V.Clips(jackpot.gameObject.AddComponent<Animation>(), "ShowWinLable", "HideWinLable");
        foreach (string[] popup in Popups)
        {
            // A table entry is skipped when the engine has no public field of its first name, or
            // when that field holds no GameObject. The entry's other names go to V.Under even when
            // their lookup gives null.
            if (!(Get(engine, popup[0]) is GameObject panel)) continue;
            for (int i = 1; i < popup.Length; i++) V.Under(panel, Get(engine, popup[i]));
            V.Under(engine.PopupPanel, panel);
            V.Off(panel);
        }
        V.Off(engine.PopupPanel, table);
    }

    // The bonus screen a slot instantiates (its own root): the pick of five, the card duel or the pumpkins.
    private static GameObject Bonus(GameName game)
    {
        if (game != GameName.Knights && game != GameName.Pirates && game != GameName.NightRiders && game != GameName.WildWest
            && game != GameName.Chicago && game != GameName.CreepyHalloween) return null;
        return V.Prefab(game + "Bonus", root =>
        {
            V.Add<Camera>("BonusCamera", root).tag = "MainCamera";
            BonusBase bonus;
            if (game == GameName.CreepyHalloween)
            {
                bonus = root.AddComponent<CreepyHalloweenBonus>();
                // The pumpkin game gets empty choice and coin arrays. Its five pumpkin items are
                // created, but no field here keeps them.
                bonus.ChoicesBtn = new Button[0];
                bonus.Coins = new Text[0];
                V.Many<CreepyHalloweenBonusItem>("Pumpkin", root, 5);
            }
            else
            {
                bonus = game == GameName.Chicago ? root.AddComponent<ChicagoBonus>() : root.AddComponent<BonusBase>();
                bonus.ChoicesBtn = V.Many<Button>("Choice", root, 5);
                bonus.Coins = new Text[5];
                // Coins[i] is the text made under ChoicesBtn[i], so index i pairs a choice button
                // with its coins.
                for (int i = 0; i < 5; i++) bonus.Coins[i] = V.Add<Text>("Coins", bonus.ChoicesBtn[i]);
            }
            // True for the Chicago screen, whose ChicagoBonus is added above.
            if (bonus is ChicagoBonus cards)
            {
                cards.CardsAnim = V.Clips(V.Add<Animation>("CardsAnim", root), "ShowCards", "HideCards");
                cards.CardsSprites = new Sprite[52];
                for (int i = 0; i < 52; i++) cards.CardsSprites[i] = Sprite.Create(new Texture2D(10, 10), new Rect(0f, 0f, 10f, 10f), Vector2.zero);
                cards.Dialogs = new ChicagoBonus.Dialog[4];
                for (int i = 0; i < 4; i++)
                {
                    GameObject window = V.Go("Dialog_" + i, root);
                    cards.Dialogs[i] = new ChicagoBonus.Dialog { Window = window, Text = V.Add<Text>("Text", window) };
                    window.SetActive(false);
                }
            }
            V.Fill(root);
            V.Under(bonus.BonusWinPopup, bonus.BonusWinCoins, bonus.CollectBtn, bonus.ShareTgl);
            V.Off(bonus.BonusWinPopup);
        });
    }

    private static void Wheel(WoFController wheel)
    {
        V.Add<Camera>("WheelCamera", wheel).tag = "MainCamera";
        wheel.Wheel = (RectTransform)V.Go("Wheel", wheel).transform;
        wheel.Cells = V.Many<WoFCell>("Cell", wheel.Wheel, 20);
        WoFCellType[] types = { WoFCellType._50, WoFCellType._75, WoFCellType._100, WoFCellType._150, WoFCellType._250, WoFCellType._1000 };
        // The twenty cells cycle through six values by i % 6. Cells 0, 6, 12 and 18 get _50; cells
        // 1, 7, 13 and 19 get _75; each of the other four values gets three cells.
        for (int i = 0; i < 20; i++) wheel.Cells[i].Type = types[i % types.Length];
        wheel.TutorialPages = Blanks("TutorialPage", wheel, 2);
        // Nothing in the code hides a tutorial page after the first: the editor wired its close button.
        foreach (GameObject page in wheel.TutorialPages) V.Wire(V.Add<Button>("CloseBtn", page).onClick, page, "SetActive", false);
        V.Add<WoFCollision>("Pin", wheel).gameObject.AddComponent<BoxCollider2D>();
        V.Fill(wheel.gameObject);
        V.Clips(wheel.JackpotCoins.gameObject.AddComponent<Animation>(), "ShowWinLable", "HideWinLable");
        V.Under(wheel.StartPopup, wheel.PlayBtn, wheel.TutorialBtn);
        V.Under(wheel.LosePopup, wheel.TryAgainBtn, wheel.LobbyBtn);
        V.Under(wheel.CollectPopup, wheel.CollectAndExitBtn, wheel.WonCoins, wheel.ShareToggle);
        V.Under(wheel.JackpotPopup, wheel.JackpotCoins, wheel.JackpotCollect, wheel.JackpotToggle);
        V.Off(wheel.StartPopup, wheel.LosePopup, wheel.CollectPopup, wheel.JackpotPopup, wheel.OkBtn);
        wheel.CollectBtn.interactable = false;
    }

    // count inactive blank objects (wilds, bullets, lines, pages).
    private static GameObject[] Blanks(string name, Object parent, int count)
    {
        GameObject[] items = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = V.Go(name + "_" + i, parent);
            items[i].SetActive(false);
        }
        return items;
    }

    private static Object Get(object view, string field)
    {
        // GetField(string) finds only public fields. A name with no such field, a null value, or a
        // value that is not a UnityEngine.Object all give null.
        FieldInfo f = view.GetType().GetField(field);
        return f == null ? null : f.GetValue(view) as Object;
    }

    private static void Set(object view, string field, object value)
    {
        // A name with no public field is ignored; a value of the wrong type makes SetValue throw
        // ArgumentException.
        FieldInfo f = view.GetType().GetField(field);
        if (f != null) f.SetValue(view, value);
    }
}
