// Stand-in for UnityEngine.AssetBundle, AssetBundleRequest, AssetBundleManifest, Hash128 and Caching
// (Unity's asset bundle module). A downloaded bundle is plain text: its first line names the
// one asset it holds, which the start registered with AssetBundle.RegisterAsset(name, asset).
// The manifest bundle ("AssetBundleManifest") has this body, which the server stand-in produces:
//   AssetBundleManifest
//   <bundleName> <hash as 32 hex digits>
//   <bundleName> <hash as 32 hex digits>
//   ...
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Object> _registered =
            new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        private string _assetName;
        private string[] _lines;

        // Makes `asset` the content of every downloaded bundle whose body names it.
        public static void RegisterAsset(string name, Object asset)
        {
            _registered[name] = asset;
        }

        static AssetBundle()
        {
            EngineHost.Resetting += () => _registered.Clear();
        }

        internal static AssetBundle FromText(string body)
        {
            string[] lines = body.Replace("\r", string.Empty).Split('\n');
            var bundle = new AssetBundle();
            bundle._assetName = lines[0].Trim();
            bundle._lines = lines;
            bundle.name = bundle._assetName;
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (_destroyed || !Holds(name)) return null;
            Object asset;
            if (_assetName == "AssetBundleManifest" && !_registered.ContainsKey(_assetName))
            {
                asset = AssetBundleManifest.Parse(_lines);
            }
            else if (!_registered.TryGetValue(_assetName, out asset))
            {
                Debug.LogWarning("AssetBundle stand-in: no asset registered as '" + _assetName + "'");
                return null;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name)
        {
            Object asset = LoadAsset(name);
            return new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset });
        }

        // Like Unity, the unloaded bundle then compares equal to null. Registered assets are shared by
        // every download, so Unload(true) leaves them alive.
        public void Unload(bool unloadAllLoadedObjects)
        {
            _destroyed = true;
        }

        // Unity accepts the short name or an asset path, in any case.
        private bool Holds(string name)
        {
            if (name == null) return false;
            string shortName = System.IO.Path.GetFileNameWithoutExtension(name);
            return string.Equals(name, _assetName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(shortName, _assetName, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, Hash128> _hashes = new Dictionary<string, Hash128>();

        internal static AssetBundleManifest Parse(string[] lines)
        {
            var manifest = new AssetBundleManifest();
            manifest.name = "AssetBundleManifest";
            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2)
                {
                    manifest._hashes[parts[0]] = Hash128.Parse(parts[1]);
                }
            }
            return manifest;
        }

        // An unknown bundle gives the zero hash, as Unity does.
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 hash;
            return assetBundleName != null && _hashes.TryGetValue(assetBundleName, out hash) ? hash : new Hash128();
        }

        public string[] GetAllAssetBundles()
        {
            return new List<string>(_hashes.Keys).ToArray();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object _asset;
        private readonly Object[] _allAssets;

        // Done when made: the asset is already in memory.
        internal AssetBundleRequest(Object asset, Object[] allAssets)
        {
            _asset = asset;
            _allAssets = allAssets;
            SetDone();
        }

        public Object asset
        {
            get { return _asset; }
        }

        public Object[] allAssets
        {
            get { return _allAssets; }
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly ulong _high;
        private readonly ulong _low;

        public Hash128(ulong high, ulong low)
        {
            _high = high;
            _low = low;
        }

        // Up to 32 hex digits; shorter strings are read as the leading digits, the rest zero.
        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? string.Empty).Trim().PadRight(32, '0');
            ulong high, low;
            if (hex.Length != 32
                || !ulong.TryParse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out high)
                || !ulong.TryParse(hex.Substring(16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out low))
            {
                return new Hash128();
            }
            return new Hash128(high, low);
        }

        public override string ToString()
        {
            return _high.ToString("x16") + _low.ToString("x16");
        }

        public bool Equals(Hash128 other)
        {
            return _high == other._high && _low == other._low;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 && Equals((Hash128)obj);
        }

        public override int GetHashCode()
        {
            return (_high ^ _low).GetHashCode();
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }
    }

    // In memory: LoadFromCacheOrDownload keeps each url+version body it downloaded.
    public static class Caching
    {
        private static readonly Dictionary<string, byte[]> _cache = new Dictionary<string, byte[]>();

        static Caching()
        {
            EngineHost.Resetting += () => ClearCache();
        }

        public static bool ready
        {
            get { return true; }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            lock (_cache) return _cache.ContainsKey(Key(url, hash.ToString()));
        }

        public static bool ClearCache()
        {
            lock (_cache) _cache.Clear();
            return true;
        }

        internal static string Key(string url, string version)
        {
            return url + "#" + version;
        }

        internal static bool TryGet(string key, out byte[] body)
        {
            lock (_cache) return _cache.TryGetValue(key, out body);
        }

        internal static void Store(string key, byte[] body)
        {
            lock (_cache) _cache[key] = body;
        }
    }
}
