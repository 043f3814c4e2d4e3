using UnityEngine;
using JsonFx.Json;

/// <summary>
/// App name, bundle and store settings, read from Resources "PlatformSettings".
/// </summary>
public class PlatformContext
{
    public enum StoreType { Google, GoogleStore }

    public string appDisplayName;
    public string bundleIdentifier;
    public string bundleVersion;
    public StoreType storeType;

    public static PlatformContext Load()
    {
        return Read<PlatformContext>("PlatformSettings");
    }

    // Reads a JSON text asset into public fields; enums are written by name.
    internal static T Read<T>(string name)
    {
        return JsonReader.Deserialize<T>(Resources.Load<TextAsset>(name).text);
    }
}
