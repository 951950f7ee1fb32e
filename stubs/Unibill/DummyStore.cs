// Stand-in for Unibill's store behind the biller: the catalogue of the game's products, and the answer to a purchase (unpaid unless test code says paid).
using System.Collections.Generic;
using System.Linq;

namespace com.dummy.unity
{
    public static class DummyStore
    {
        // The game asks for "com.calrevios.sdb2." + a product name in lower case.
        public const string prefix = "com.calrevios.sdb2.";
        static readonly string[] products =
        {
            "spinner", "scratchers",
            "ball_hippie", "ball_laser", "ball_nouveau", "ball_penta", "ball_thunder", "ball_volley", "ball_war", "ball_ziggurat",
            "ball_australia", "ball_brazil", "ball_canada", "ball_china", "ball_france", "ball_germany", "ball_uk", "ball_usa",
            "ball_saudiarabia", "ball_demarcus1", "ball_demarcus2", "ball_demarcus3", "ball_corey1", "ball_corey2", "ball_corey3",
            "ball_iman1", "ball_iman2", "ball_iman3",
        };

        public static readonly List<PurchasableItem> catalogue = products.Select(p => new PurchasableItem(prefix + p)).ToList();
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
