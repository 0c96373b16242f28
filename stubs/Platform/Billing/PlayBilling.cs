// Stand-in for the play.billing.v3 library (Google Play in-app billing, version 3). This device has a store
// that lists every product it is asked about but takes no payment: every purchase ends cancelled, unless a
// test's own call makes the store pay. What the store holds (paid, not yet consumed) lasts for the process.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace play.billing.v3
{
    public static class BillingResponse
    {
        public const int Ok = 0;
        public const int UserCanceled = 1;
        public const int ItemAlreadyOwned = 7;
        public const int ItemNotOwned = 8;
    }

    public static class ItemType
    {
        public const string InApp = "inapp";
    }

    // A product as the store lists it; json holds productId, type, price, title and description.
    public class SkuDetail
    {
        public string ItemType;
        public string Sku;
        public string Type;
        public string Price;
        public string Title;
        public string Description;
        public string Json;

        public SkuDetail(string itemType, string json)
        {
            ItemType = itemType;
            Json = json;
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                Sku = root.GetProperty("productId").GetString();
                Type = root.GetProperty("type").GetString();
                Price = root.GetProperty("price").GetString();
                Title = root.GetProperty("title").GetString();
                Description = root.GetProperty("description").GetString();
            }
        }
    }

    public class Purchase
    {
        public string ItemType;
        public string OrderId;
        public string Sku;
        public long PurchaseTime;
        public string DeveloperPayload;
        public string Token;

        internal Purchase()
        {
        }
    }

    public class BillingService
    {
        private static readonly List<Purchase> _owned = new List<Purchase>();
        private static int _orderCount;

        // Only a test sets it: the store then takes payment.
        internal static bool PaysPurchases { get; set; }

        // The store's listing of the products asked for; it has no price list, so no price is given.
        public List<SkuDetail> GetSkuDetails(string itemType, IEnumerable<string> skus)
        {
            List<SkuDetail> details = new List<SkuDetail>();
            foreach (string sku in skus)
            {
                string json = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "productId", sku },
                    { "type", itemType },
                    { "price", "n/a" },
                    { "title", sku },
                    { "description", "Not for sale on this device" }
                });
                details.Add(new SkuDetail(itemType, json));
            }
            return details;
        }

        // The purchases of this type the store holds for the device (paid, not consumed).
        public List<Purchase> GetPurchases(string itemType)
        {
            lock (_owned)
            {
                return _owned.FindAll(p => p.ItemType == itemType);
            }
        }

        // The store's purchase dialog; it answers with a BillingResponse code and, when paid, the purchase.
        public void LaunchPurchaseFlow(string sku, string itemType, string developerPayload,
            Action<int, Purchase> onPurchaseFinished)
        {
            int response;
            Purchase purchase = null;
            lock (_owned)
            {
                if (_owned.Exists(p => p.Sku == sku))
                {
                    response = BillingResponse.ItemAlreadyOwned;
                }
                else if (!PaysPurchases)
                {
                    response = BillingResponse.UserCanceled;
                }
                else
                {
                    _orderCount++;
                    purchase = new Purchase
                    {
                        ItemType = itemType,
                        OrderId = "order." + _orderCount,
                        Sku = sku,
                        PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                        DeveloperPayload = developerPayload,
                        Token = Guid.NewGuid().ToString("N")
                    };
                    _owned.Add(purchase);
                    response = BillingResponse.Ok;
                }
            }

            Console.WriteLine("Play store: buy " + sku + ": " + (purchase != null ? "paid, " + purchase.OrderId
                : response == BillingResponse.ItemAlreadyOwned ? "already owned" : "cancelled, no payment on this device"));
            onPurchaseFinished(response, purchase);
        }

        // Uses up a paid purchase (a consumable such as cash) so that it can be bought again.
        public int Consume(Purchase purchase)
        {
            lock (_owned)
            {
                return _owned.Remove(purchase) ? BillingResponse.Ok : BillingResponse.ItemNotOwned;
            }
        }
    }
}
