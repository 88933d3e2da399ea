// Stand-in for the OpenIAB store plug-in (README): it keeps the SKU mapping and nothing more; no
// purchase is ever made or granted here.
using System.Collections.Generic;

namespace OnePF
{
    public static class OpenIAB
    {
        internal static readonly Dictionary<string, string> skus = new Dictionary<string, string>();
        public static void mapSku(string sku, string storeName, string storeSku) => skus[storeName + "/" + sku] = storeSku;
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }
}
