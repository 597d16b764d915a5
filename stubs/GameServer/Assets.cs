// Stand-in for the game's asset host and picture URLs (GET):
//   <any>/Games/Games                 the slots' manifest bundle
//   <any>/Games/<game>                a slot bundle; <game> is the GameName in lower case
//                                     (SlotInstantiate: .../slots/GoldenGame/prod/Assets/Android/Games/{0})
//   /Popups/Popups[.manifest]         the popups' manifest bundle (PopupsManifest hands out the .manifest URL)
//   /Popups/<popup>                   a popup bundle; <popup> is the PopupName in lower case (PopupsAddress)
//   anything else                     a 1x1 blank PNG (offer images, big icon, share and Facebook pictures)
// A bundle's body is the name of the asset it holds: the GameName or PopupName as the enum spells
// it (e.g. "Knights", "LevelUp"); the client asks for it in lower case, as Unity bundle names are.
// A manifest's body is "AssetBundleManifest" on its first line, then one "bundleName hash" line
// per bundle (lower-case names, 32 hex digits).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Changing it changes every bundle hash (a new build of the bundles).</summary>
        public int BundleVersion { get; set; } = 1;

        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        /// <summary>Every PopupName value and its name.</summary>
        public static readonly Dictionary<int, string> PopupNames = new Dictionary<int, string>
        {
            { 0, "None" }, { 1, "LevelUp" }, { 2, "OpenGame" }, { 3, "StandardOffer" }, { 4, "OneTimeOffer" },
            { 5, "SpecialOffer" }, { 6, "DailyOffer" }, { 7, "OpenGameOffer" }, { 8, "PigMoneyBox" },
            { 9, "DailyBonusStartShare" }, { 10, "DailyBonusEndShare" }, { 11, "LowMoneyLevelShare" },
            { 12, "Leaderboard" }, { 13, "Tutorial" }, { 14, "VipX2" }, { 15, "CouponPrize" }, { 16, "Gifts" },
            { 17, "RegistrationBonus" }, { 18, "MiniGame" }, { 19, "VipBomb" }, { 20, "HotPrice" },
            { 21, "SlotsUnlocked" }, { 22, "WelcomeBackBonus" }, { 23, "WheelOfFortunePopup" },
            { 24, "DownloadMobileVersions" }, { 99, "Information" }, { 51, "NoMoreMoney" }, { 52, "ConnectToFB" },
            { 53, "ContactUs" }, { 54, "RateUs" }, { 101, "SlotLoading" },
        };

        /// <summary>The popups the project has a view for: these get a URL under /Popups/, the rest "None".</summary>
        public static readonly HashSet<int> PopupViews = new HashSet<int>
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 14, 15, 17, 18, 19, 20, 22, 23, 24, 51, 52, 53, 54,
        };

        /// <summary>Slot bundles: every slot of the table and the wheel of fortune.</summary>
        public static IEnumerable<string> SlotBundles
        {
            get { return SlotConfig.All.Values.Select(s => s.Name).Concat(new[] { "WheelOfFortune" }); }
        }

        public string BundleHash(string bundle)
        {
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(bundle.ToLowerInvariant() + ":" + BundleVersion));
            return Convert.ToHexString(h, 0, 16).ToLowerInvariant();
        }

        private string Manifest(IEnumerable<string> bundles)
        {
            var sb = new StringBuilder("AssetBundleManifest\n");
            foreach (var b in bundles) sb.Append(b.ToLowerInvariant()).Append(' ').Append(BundleHash(b)).Append('\n');
            return sb.ToString();
        }

        private int ServeAsset(string path, out string type, out byte[] bytes)
        {
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string last = parts.Length > 0 ? parts[parts.Length - 1] : "";
            string folder = parts.Length > 1 ? parts[parts.Length - 2] : "";
            string text = null;
            bool bundleFolder = false;

            if (folder.Equals("Games", StringComparison.OrdinalIgnoreCase))
            {
                bundleFolder = true;
                if (last.Equals("Games", StringComparison.OrdinalIgnoreCase)) text = Manifest(SlotBundles);
                else text = SlotBundles.FirstOrDefault(n => n.Equals(last, StringComparison.OrdinalIgnoreCase));
            }
            else if (folder.Equals("Popups", StringComparison.OrdinalIgnoreCase))
            {
                bundleFolder = true;
                if (last.Equals("Popups", StringComparison.OrdinalIgnoreCase) || last.Equals("Popups.manifest", StringComparison.OrdinalIgnoreCase))
                    text = Manifest(PopupViews.Select(v => PopupNames[v]));
                else text = PopupViews.Select(v => PopupNames[v]).FirstOrDefault(n => n.Equals(last, StringComparison.OrdinalIgnoreCase));
            }

            if (text != null)
            {
                type = "application/octet-stream";
                bytes = Encoding.UTF8.GetBytes(text);
                return 200;
            }
            if (bundleFolder)
            {
                type = "text/plain";
                bytes = Encoding.UTF8.GetBytes("no such bundle");
                return 404;
            }
            type = "image/png";
            bytes = BlankPng;
            return 200;
        }
    }
}
