// Stand-in for Prime31's MiniJSON (jsonEncode and string.arrayListFromJson; hands on to System.Text.Json)
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
    /// <summary>
    /// Null when the object cannot be written.
    /// </summary>
    public static string jsonEncode(object json)
    {
        try
        {
            return JsonSerializer.Serialize(json);
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Null for empty or invalid input or a value that is not an array. Objects come back as
    /// Hashtable, arrays as ArrayList, numbers as double.
    /// </summary>
    public static ArrayList arrayListFromJson(this string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return Decode(doc.RootElement) as ArrayList;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Decode(JsonElement e)
    {
        switch (e.ValueKind)
        {
        case JsonValueKind.Array:
            ArrayList list = new ArrayList();
            foreach (JsonElement item in e.EnumerateArray())
                list.Add(Decode(item));
            return list;
        case JsonValueKind.Object:
            Hashtable table = new Hashtable();
            foreach (JsonProperty p in e.EnumerateObject())
                table[p.Name] = Decode(p.Value);
            return table;
        case JsonValueKind.String: return e.GetString();
        case JsonValueKind.Number: return e.GetDouble();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        default: return null;
        }
    }
}
