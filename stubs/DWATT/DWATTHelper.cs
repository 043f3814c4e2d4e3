// Stand-in for the DWATT analytics plugin (each event is recorded with Debug.Log)
using UnityEngine;

public static class DWATTHelper
{
    public static void logEvent(string category, string action, string label)
    {
        Debug.Log("DWATT event " + category + " " + action + " " + label);
    }

    public static void logItemBuy(string itemId, int count, int total, string where)
    {
        LogItem("buy", itemId, count, total, where);
    }

    public static void logItemEarn(string itemId, int count, int total, string where)
    {
        LogItem("earn", itemId, count, total, where);
    }

    public static void logItemUse(string itemId, int count, int total, string where)
    {
        LogItem("use", itemId, count, total, where);
    }

    static void LogItem(string kind, string itemId, int count, int total, string where)
    {
        Debug.Log("DWATT item " + kind + " " + itemId + " " + count + " total " + total + " at " + where);
    }
}
