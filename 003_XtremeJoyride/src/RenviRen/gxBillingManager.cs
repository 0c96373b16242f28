using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Dragonfly;
using play.billing.v3;

namespace RenviRen
{
    /// <summary>
    /// one instance over the billing service; a product index is its position in _skus
    /// </summary>
    public class gxBillingManager
    {
        private static gxBillingManager _singleton;

        // the store's products, in the order of the cash store's widgets: three cash packs, then the two
        // cash multipliers gxProfile knows (0 = x2, 1 = x3)
        private static string[] _skus = new string[]
        {
            "cash_pack_0",
            "cash_pack_1",
            "cash_pack_2",
            "cash_multiplier_0",
            "cash_multiplier_1"
        };

        /// <summary>
        /// cash per pack, indexed like the first three products; a multiplier uses index minus 3,
        /// so product 4 is x3
        /// </summary>
        private static int[] _cashAmounts = new int[] { 100000, 500000, 1500000 };
        private static float[] _multipliers = new float[] { 2f, 3f };

        private BillingService _service;
        private List<SkuDetail> _skuDetails = new List<SkuDetail>();

        public static gxBillingManager Instance
        {
            get { return _singleton; }
        }

        public static bool IsInitialized
        {
            get { return _singleton != null; }
        }

        // one entry per product, null where the store does not list it
        public List<SkuDetail> SkuDetails
        {
            get { return _skuDetails; }
        }

        /// <summary>
        /// the store listing is fetched once; unlisted products get null, so SkuDetails lines up
        /// with _skus
        /// </summary>
        private gxBillingManager()
        {
            _service = new BillingService();

            List<SkuDetail> listed = _service.GetSkuDetails(ItemType.InApp, _skus);

            for (int i = 0; i < _skus.Length; ++i)
            {
                string sku = _skus[i];
                _skuDetails.Add(listed.Find(d => d.Sku == sku));
            }
        }

        public static void Initialize()
        {
            _singleton = new gxBillingManager();

            // multipliers are kept by the store, and a cash pack paid for but not yet handed out is owed
            _singleton.restorePurchases();
        }

        // a cash multiplier is kept once bought; cash packs can be bought again and again
        public bool IsOwned(int index)
        {
            // && stops cash packs from reaching the multiplier array; index 3 checks entry 0
            return isMultiplier(index) && gxProfile.Instance.IsMultiplierPurchased[index - _cashAmounts.Length];
        }

        public void Purchase(int index)
        {
            // the user ID goes along with every purchase
            _service.LaunchPurchaseFlow(_skus[index], ItemType.InApp, xCore.UserID, onPurchaseFinished);
        }

        // The phone hands the store dialog's activity result to the billing library; this store answers
        // through LaunchPurchaseFlow's callback instead, so no activity result is billing's.
        public bool HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            return false;
        }

        private void onPurchaseFinished(int response, Purchase purchase)
        {
            if (response == BillingResponse.Ok && purchase != null)
            {
                int index = Array.IndexOf(_skus, purchase.Sku);

                if (grant(purchase))
                {
                    float price;
                    // a price that does not parse leaves 0, and 0 is logged
                    float.TryParse(_skuDetails[index].Price, NumberStyles.Currency, xCore.Culture, out price);
                    gxAnalyticsManager.Instance.LogIAP(index, price);

                    if (isMultiplier(index))
                    {
                        xCore.Toast.Show("Cash x" + _multipliers[index - _cashAmounts.Length] + " unlocked!");
                    }
                    else
                    {
                        // e.g. 1500000 shows as $1,500,000 where the culture groups digits with
                        // commas
                        xCore.Toast.Show(_cashAmounts[index].ToString("$#,###", xCore.Culture) + " added!");
                    }
                }
            }
            else if (response == BillingResponse.ItemAlreadyOwned)
            {
                // the store says it is owned, so whatever the store holds is granted again
                restorePurchases();
                xCore.Toast.Show("Already yours");
            }
            else
            {
                xCore.Toast.Show("Purchase cancelled");
            }
        }

        private void restorePurchases()
        {
            List<Purchase> purchases = _service.GetPurchases(ItemType.InApp);

            for (int i = 0; i < purchases.Count; ++i)
            {
                grant(purchases[i]);
            }
        }

        private static bool isMultiplier(int index)
        {
            return index >= _cashAmounts.Length;
        }

        // a cash pack is used up at the store before the cash is handed out, so it is handed out once
        private bool grant(Purchase purchase)
        {
            int index = Array.IndexOf(_skus, purchase.Sku);

            // products not in _skus are ignored
            if (index < 0)
            {
                return false;
            }

            // multipliers are never consumed, so every restore passes them to PurchaseMultiplier
            // again
            if (isMultiplier(index))
            {
                gxProfile.Instance.PurchaseMultiplier(index - _cashAmounts.Length, _multipliers[index - _cashAmounts.Length]);
                return true;
            }

            // a cash pack is consumed first; if that fails, no cash is handed out and the purchase
            // is still owed
            if (_service.Consume(purchase) != BillingResponse.Ok)
            {
                return false;
            }

            gxProfile.Instance.PurchaseCashPack(_cashAmounts[index]);
            return true;
        }
    }
}
