/*
 * Keeps price, product and platform-data tables per platform in a static map, which is loaded from
 * and saved to text through an ISerializer. Load must run before GetForPlatform or SetCurrent,
 * since both read PlatformsPrices. A platform with no entry falls back to the Android entry or to
 * a new empty instance, and that choice is stored under the requested platform.
 */
using System.Collections.Generic;
using UniversalLib.Messages;

namespace UniversalLib
{
    public class IngamePrices
    {
        public static Dictionary<RpcMessage.Platform, IngamePrices> PlatformsPrices;
        public static IngamePrices Current { get; private set; }
        public Dictionary<IngameCurrencyPurchase, Price> Prices;
        public Dictionary<IngameCurrencyPurchase, Product> Products;
        public Dictionary<string, PlatformSpecificData> PlatformSpecificDatas;

        public static IngamePrices GetForPlatform(RpcMessage.Platform platform)
        {
            IngamePrices info;
            if (!PlatformsPrices.TryGetValue(platform, out info))
                if (!PlatformsPrices.TryGetValue(RpcMessage.Platform.Android, out info))
                    info = new IngamePrices();
            // Storing the fallback means later lookups and Save see the platform with the same
            // object as Android, or the new empty one.
            PlatformsPrices[platform] = info;
            return info;
        }

        public static void SetCurrent(RpcMessage.Platform platform)
        {
            Current = GetForPlatform(platform);
        }

        public static void Load(string json, ISerializer serializer)
        {
            PlatformsPrices = serializer.DeserializeText<Dictionary<RpcMessage.Platform, IngamePrices>>(json);
        }

        public static string Save(ISerializer serializer)
        {
            return serializer.SerializeText(PlatformsPrices);
        }
    }
}
