// Stand-in for the Android device side of AndroidHub (UnityEngine's AndroidJavaClass and
// AndroidJavaObject over the game's activity: billing and analytics; not rebuilt). Billing answers
// unpaid: only a test's own call puts a SKU in Paid. Answers go by SendMessage to the scene object
// "AndroidHub", as UnitySendMessage does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>SKUs a test's own call has paid for: buying one of them succeeds.</summary>
        public static readonly HashSet<string> Paid = new HashSet<string>();
        /// <summary>SKUs the store account owns; billing reports them at start.</summary>
        public static readonly HashSet<string> Owned = new HashSet<string>();
        bool analytics;

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "InitFlurry":
                    analytics = true;
                    break;
                case "LogEvent":
                    if (analytics)
                        Console.WriteLine("[event] " + args[0]);
                    break;
                case "InitBill":
                    Send("BillUtilSuccess", "ok");
                    Send("CheckPurchaseDone", string.Join(":", Owned));
                    break;
                case "TryBuy":
                    string sku = (string)args[0];
                    Console.WriteLine("[billing] " + (Paid.Contains(sku) ? "bought " : "unpaid ") + sku);
                    if (!Paid.Contains(sku))
                    {
                        Send("BillUtilPurchaseError", "unpaid " + sku);
                        break;
                    }
                    Owned.Add(sku);
                    Send("BuyDone", sku);
                    break;
            }
        }

        static void Send(string method, string message)
        {
            GameObject.Find("AndroidHub").SendMessage(method, message);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T();
        }
    }
}
