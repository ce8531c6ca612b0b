// Stand-in for the app store's purchase service. Every purchase and restore is answered as
// unpaid; only a test may set answerPaid to have purchases succeed. Answers come at once.
using System.Collections.Generic;
using UnityEngine;

public static class Store
{
    internal static bool answerPaid;
    internal static readonly List<string> purchased = new List<string>();

    public static void Purchase(string productId, System.Action<bool> done)
    {
        bool paid = answerPaid;
        if (paid && !purchased.Contains(productId))
        {
            purchased.Add(productId);
        }
        Debug.Log("[store] purchase " + productId + ": " + (paid ? "paid" : "not paid"));
        if (done != null)
        {
            done(paid);
        }
    }

    public static void Restore(System.Action<string[]> done)
    {
        string[] owned = answerPaid ? purchased.ToArray() : new string[0];
        Debug.Log("[store] restore: " + owned.Length + " owned");
        if (done != null)
        {
            done(owned);
        }
    }
}
