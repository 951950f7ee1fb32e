// Stand-in for Unibill's store behind the biller: the catalogue of the game's products (read from its inventory file), and the answer to a purchase (unpaid unless test code says paid).
using System.Collections.Generic;
using System.Linq;

namespace com.dummy.unity
{
    public static class DummyStore
    {
        // The game's products: the ids listed in its inventory file (Resources/unibillInventory).
        public static readonly List<PurchasableItem> catalogue =
            ((List<object>)SeldeVik.MiniJSON.Json.Deserialize(((UnityEngine.TextAsset)UnityEngine.Resources.Load("unibillInventory")).text))
            .Select(id => new PurchasableItem((string)id)).ToList();
        // The product ids asked for, in order.
        public static readonly List<string> purchaseRequests = new List<string>();
        internal static readonly List<PurchasableItem> owned = new List<PurchasableItem>();
        // Only the test assembly can set this (InternalsVisibleTo): purchases then succeed with a receipt.
        internal static bool paid;
        static int orders;

        // The catalogue item with this id; an unknown id joins the catalogue.
        internal static PurchasableItem Find(string id)
        {
            PurchasableItem item = catalogue.FirstOrDefault(i => i.Id == id);
            if (item == null) catalogue.Add(item = new PurchasableItem(id));
            return item;
        }

        internal static bool Buy(PurchasableItem item, string payload)
        {
            if (!paid) return false;
            orders++;
            item.receipt = SeldeVik.MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "orderId", "local-order-" + orders },
                { "productId", item.Id },
                { "purchaseToken", "local-purchase-token-" + orders },
                { "developerPayload", payload },
            });
            owned.Add(item);
            return true;
        }
    }
}
