/*
 * Static cache of sprites loaded from Resources. It holds the current slot's symbols and tile
 * backgrounds, keyed by sprite name, plus a cache of textures that is never cleared.
 * GetSymbolsFromResources must run before the symbol and background getters, because it sets the
 * slot name used to build keys such as "Cats_3". Switching to the lobby view clears both slot
 * dictionaries and unloads unused assets. The prefab helpers load from "Prefabs/" and can
 * instantiate the result under a parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ResourcesHolder
{
    private static GameName _slotName;
    private static Dictionary<string, Sprite> _symbolsNew = new Dictionary<string, Sprite>();
    private static Dictionary<string, Sprite> _backgrounds = new Dictionary<string, Sprite>();
    private static Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

    static ResourcesHolder()
    {
        // The static constructor runs on first use of the class, so this handler is attached once.
        HeaderController.OnSetLobbyView += UnloadSlotsResources;
    }
    private static void UnloadSlotsResources()
    {
        _symbolsNew.Clear();
        _backgrounds.Clear();
        Resources.UnloadUnusedAssets();
    }
    public static void GetSymbolsFromResources(GameName name)
    {
        Resources.UnloadUnusedAssets();
        _slotName = name;

        Sprite[] symbols = Resources.LoadAll<Sprite>("Symbols/" + Enum.GetName(typeof(GameName), name));
        _symbolsNew.Clear();

        for (int i = 0; i < symbols.Length; i++)
        {
            // Sprites are keyed by asset name, and a repeated name in the folder makes Add throw.
            _symbolsNew.Add(symbols[i].name, symbols[i]);
        }

        GetBackgroundsFromResources(name);
    }

    public static Sprite GetRandomSymbol(Action<int> callback = null)
    {
        // The upper bound is exclusive, so with 5 symbols the index is 0 to 4. The callback
        // receives that index before the lookup.
        int random = UnityEngine.Random.Range(0, _symbolsNew.Count);
        if (callback != null)
            callback(random);

        // Formatting an enum writes its name, so slot Cats with index 3 looks up "Cats_3".
        return _symbolsNew[string.Format("{0}_{1}", _slotName, (random))];
    }
    public static Sprite GetCurrentSymbol(int index)
    {
        return _symbolsNew[string.Format("{0}_{1}", _slotName, index)];
    }
    private static void GetBackgroundsFromResources(GameName name)
    {
        Sprite[] backs = Resources.LoadAll<Sprite>("TilesBg/" + Enum.GetName(typeof(GameName), name));
        _backgrounds.Clear();
        for (int i = 0; i < backs.Length; i++)
        {
            _backgrounds.Add(backs[i].name, backs[i]);
        }
    }
    public static Sprite GetCurrentBackground(int index)
    {
        // Returns null when no backgrounds are loaded. An index with no sprite falls back to the
        // "_0" background.
        if (_backgrounds.Count == 0)
        {
            return null;
        }
        else
        {
            if (_backgrounds.ContainsKey(string.Format("{0}_{1}", _slotName, index)))
            {
                return _backgrounds[string.Format("{0}_{1}", _slotName, index)];
            }
            else
            {
                return _backgrounds[string.Format("{0}_{1}", _slotName, 0)];
            }
        }
    }

    static Sprite GetIconFromResources(string name, bool isCommingSoon)
    {
        if (isCommingSoon)
            return Resources.Load<Sprite>("SlotsIcons/CommingSoon/" + name);
        else
            return Resources.Load<Sprite>("SlotsIcons/Default/" + name);
    }

    public static Sprite GetCurrentIcon(string slotName, bool isCommingSoon = false)
    {
        return GetIconFromResources(slotName, isCommingSoon);
    }
    public static Sprite GetCurrentIcon(GameName slotName, bool isCommingSoon = false)
    {
        return GetIconFromResources(Enum.GetName(typeof(GameName), slotName), isCommingSoon);
    }

    public static GameObject GetPrefab(string name)
    {
        return Resources.Load<GameObject>("Prefabs/" + name);
    }
    public static GameObject GetPrefabWithObject(string name)
    {
        return GameObject.Instantiate(GetPrefab(name));
    }

    public static GameObject GetPrefabWithObject(string name, Transform parent)
    {
        GameObject instance = GameObject.Instantiate(GetPrefab(name));
        // With worldPositionStays false, the prefab keeps its local position, rotation and scale
        // under the parent.
        instance.transform.SetParent(parent, false);
        return instance;
    }
    public static Sprite GetSprite(string name)
    {
        // Each name is loaded once and then served from the cache. A null result from
        // Resources.Load is cached too.
        if (!_sprites.ContainsKey(name))
            _sprites.Add(name, Resources.Load<Sprite>("Textures/" + name));
        return _sprites[name];
    }
}
