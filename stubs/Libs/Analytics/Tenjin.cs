// Stand-in for the Tenjin attribution SDK (Tenjin, BaseTenjin), an analytics service: each call it
// receives is printed and recorded as a string in BaseTenjin.Events.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    /// <summary>One instance per API key.</summary>
    public static BaseTenjin getInstance(string apiKey)
    {
        BaseTenjin instance;
        if (!instances.TryGetValue(apiKey, out instance))
        {
            instance = new BaseTenjin();
            instances[apiKey] = instance;
        }
        return instance;
    }
}

public class BaseTenjin
{
    /// <summary>Stand-in record: "optIn:..", "connect", "event:..", "transaction:.." in order.</summary>
    public static readonly List<string> Events = new List<string>();

    public void OptInParams(List<string> parameters)
    {
        Record("optIn:" + string.Join(",", parameters));
    }

    public void Connect()
    {
        Record("connect");
    }

    public void SendEvent(string eventName)
    {
        Record("event:" + eventName);
    }

    public void SendEvent(string eventName, string eventValue)
    {
        Record("event:" + eventName + ":" + eventValue);
    }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Record("transaction:" + productId + ":" + currencyCode + ":" + quantity + ":" + unitPrice.ToString(CultureInfo.InvariantCulture)
               + (receipt != null ? ":receipt" : "") + (signature != null ? ":signed" : ""));
    }

    private static void Record(string text)
    {
        Debug.Log("Tenjin: " + text);
        Events.Add(text);
    }
}
