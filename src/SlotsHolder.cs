/*
 * Maps each slot game to one of seven loading-screen styles and loads that style's background and
 * fill sprites from Resources. The file name is the style's numeric value, so a game mapped to
 * Fire loads "SlotLoading/Backgrounds/5" and "SlotLoading/Fills/5". The map is filled once in the
 * static constructor, and several games share a style.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SlotsHolder
{
    public static Sprite GetLoadingBackground(GameName name)
    {
        // The byte cast puts the number, not the style name, into the path. A game missing from
        // the map makes the indexer throw KeyNotFoundException.
        return Resources.Load<Sprite>("SlotLoading/Backgrounds/" + (byte)_loadingBackground[name]);
    }

    public static Sprite GetLoadingFill(GameName name)
    {
        return Resources.Load<Sprite>("SlotLoading/Fills/" + (byte)_loadingBackground[name]);
    }

    /// <summary>
    /// These values are the asset file names in both folders, so adding a style needs sprites under
    /// the same number.
    /// </summary>
    enum LoadingBackgroundName : byte
    {
        Green = 1,
        GoldenStars = 2,
        PurpleStars = 3,
        Flover = 4,
        Fire = 5,
        Rainbow = 6,
        PinkStars = 7
    }

    /// <summary>
    /// Readonly only fixes the reference. The static constructor fills it before either getter can
    /// read it.
    /// </summary>
    private static readonly Dictionary<GameName, LoadingBackgroundName> _loadingBackground;

    static SlotsHolder()
    {
        _loadingBackground = new Dictionary<GameName, LoadingBackgroundName>();

        // Add throws on a repeated key, so each game can appear only once in this list.
        _loadingBackground.Add(GameName.Cats, LoadingBackgroundName.Green);
        _loadingBackground.Add(GameName.Disco80s, LoadingBackgroundName.GoldenStars);
        _loadingBackground.Add(GameName.FrozenQueen, LoadingBackgroundName.PurpleStars);
        _loadingBackground.Add(GameName.Knights, LoadingBackgroundName.GoldenStars);
        _loadingBackground.Add(GameName.Malibu, LoadingBackgroundName.Flover);
        _loadingBackground.Add(GameName.Maya, LoadingBackgroundName.Fire);
        _loadingBackground.Add(GameName.NightRiders, LoadingBackgroundName.Fire);
        _loadingBackground.Add(GameName.Pirates, LoadingBackgroundName.Rainbow);
        _loadingBackground.Add(GameName.Rapunzel, LoadingBackgroundName.PinkStars);
        _loadingBackground.Add(GameName.Sakura, LoadingBackgroundName.Green);
        _loadingBackground.Add(GameName.Vampires, LoadingBackgroundName.GoldenStars);
        _loadingBackground.Add(GameName.WheelOfFortune, LoadingBackgroundName.PurpleStars);
        _loadingBackground.Add(GameName.WildWest, LoadingBackgroundName.Fire);
        _loadingBackground.Add(GameName.Elves, LoadingBackgroundName.Green);
        _loadingBackground.Add(GameName.Dragons, LoadingBackgroundName.Fire);
        _loadingBackground.Add(GameName.Farm, LoadingBackgroundName.Green);
        _loadingBackground.Add(GameName.Chicago, LoadingBackgroundName.Fire);
        _loadingBackground.Add(GameName.Aquarium, LoadingBackgroundName.Rainbow);
        _loadingBackground.Add(GameName.ChocolateFactory, LoadingBackgroundName.PinkStars);
        _loadingBackground.Add(GameName.FunnyPets, LoadingBackgroundName.Green);
        _loadingBackground.Add(GameName.CreepyHalloween, LoadingBackgroundName.Fire);

    }
}
