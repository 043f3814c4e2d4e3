// Stand-in for the ACRA crash-report plugin's Java side (records the GUID and each report asked for)
using UnityEngine;

[JavaClass("com.privelio.unityarca.acraext")]
public class ACRAPlugin
{
    static string guid;

    public static void setGUID(string id)
    {
        guid = id;
        Debug.Log("ACRA GUID set: " + id);
    }

    public static void errorReport(string id)
    {
        if (guid == null)
            Debug.LogWarning("ACRA error report for " + id + " without a GUID set");
        else
            Debug.Log("ACRA error report for GUID " + guid + (id == guid ? "" : " (asked for " + id + ")"));
    }
}
