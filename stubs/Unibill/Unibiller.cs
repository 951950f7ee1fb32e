// Stand-in for the Unibill billing plug-in: the biller is ready after Initialise and every purchase is cancelled (unpaid), answered on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using com.dummy.unity;
using Unibill.Impl;
using UnityEngine;

namespace Unibill
{
    public enum UnibillState { SUCCESS }

    public enum UnibillError
    {
        UNRETRIEVED_PRODUCT_CATALOG,
        SKU_NOT_FOUND,
        AMAZON_NOT_RECOGNIZED,
        AMAZON_SKU_UNAVAILABLE,
        AMAZON_SKUS_INVALID,
        AMAZON_ITEM_ALREADY_ENTITLED,
        ERROR_VALIDATING_RECEIPT,
        NEW_SKU_CREATED_BUT_NOT_UPLOADED_TO_STORE,
    }

    public static class Unibiller
    {
        public static event Action<UnibillState> onBillerReady;
        public static event Action<PurchasableItem> onPurchaseComplete;
        public static event Action<PurchaseFailedEvent> onPurchaseFailed;
        public static event Action<PurchasableItem> onPurchaseRefunded;
        public static event Action<bool> onTransactionsRestored;

        public static PurchasableItem[] AllPurchasableItems { get { return DummyStore.catalogue.ToArray(); } }
        /// <summary>
        /// Errors is a fixed empty array in this stub, so no problem is ever reported, unlike
        /// Unibill, where it lists the problems found while initialising.
        /// </summary>
        public static UnibillError[] Errors { get { return new UnibillError[0]; } }

        // Products given here join the store's catalogue (the game passes null).
        public static void Initialise(List<ProductDefinition> products)
        {
            foreach (ProductDefinition p in products ?? new List<ProductDefinition>()) DummyStore.Find(p.Id);
            EngineHost.Post(() => { if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS); });
        }

        public static void initiatePurchase(string productId, string developerPayload)
        {
            PurchasableItem item = DummyStore.Find(productId);
            DummyStore.purchaseRequests.Add(productId);
            EngineHost.Post(() =>
            {
                if (DummyStore.Buy(item, developerPayload))
                {
                    if (onPurchaseComplete != null) onPurchaseComplete(item);
                }
                else if (onPurchaseFailed != null) onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.UserCancelled));
            });
        }

        // Restores what was bought (nothing, while unpaid), then reports success.
        public static void restoreTransactions()
        {
            EngineHost.Post(() =>
            {
                foreach (PurchasableItem item in DummyStore.owned.ToList())
                    if (onPurchaseComplete != null) onPurchaseComplete(item);
                if (onTransactionsRestored != null) onTransactionsRestored(true);
            });
        }

        public static void clearTransactions() { DummyStore.owned.Clear(); }
    }
}

namespace Unibill.Impl
{
    public class ProductDefinition
    {
        public string Id { get; private set; }
    }

    public enum PurchaseFailureReason { UserCancelled, IndeterminateState }

    public class PurchaseFailedEvent
    {
        internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason) { PurchasedItem = item; Reason = reason; }
        public PurchasableItem PurchasedItem { get; private set; }
        public PurchaseFailureReason Reason { get; private set; }
    }
}

public class PurchasableItem
{
    internal PurchasableItem(string id)
    {
        Id = id;
        name = id.Substring(id.LastIndexOf('.') + 1);
    }

    public string Id { get; private set; }
    public string name { get; private set; }
    /// <summary>
    /// Every item has this same fixed price and currency here, whereas Unibill fills these in from
    /// the store's product data.
    /// </summary>
    public string localizedPriceString { get; internal set; } = "$0.99";
    public decimal priceInLocalCurrency { get; internal set; } = 0.99m;
    public string isoCurrencySymbol { get; internal set; } = "USD";
    // The receipt of the last purchase (only a paid purchase has one).
    public string receipt { get; internal set; } = "";
}
