// Stand-in for the Rooster in-app billing library (InAppManager, PurchaseCallBack): there is no store behind it, so every
// purchase answers UNPAID (success false) and nothing is ever bought.
using System;
using UnityEngine;

namespace Rooster
{
    public class PurchaseCallBack
    {
        public bool success;
    }

    public class InAppManager
    {
        static InAppManager instance;
        public static InAppManager Instance { get { return instance ?? (instance = new InAppManager()); } }

        public void PurchaseProduct(string sku, Action<PurchaseCallBack> callback)
        {
            Debug.Log("Rooster: " + sku + " not paid");
            if (callback != null) callback(new PurchaseCallBack { success = false });
        }
    }
}
