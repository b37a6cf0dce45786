using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Gamelogic.Grids2;
using UnityEngine;

/// <summary>
/// File work for M_DataManager: the user record and the game data each live in a JSON file under
/// Application.persistentDataPath. A missing file reads as a new record.
/// </summary>
public static class M_SaveAndLoad
{
    private const string USER_FILE = "dbUser.json";
    private const string DATA_FILE = "dbData.json";

    private static JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        Converters = { new GridPoint2Converter() }
    };

    /// <summary>
    /// Writes the user record that M_DataManager holds now.
    /// </summary>
    public static void Save()
    {
        Write(USER_FILE, M_DataManager.Instance.dbUser);
    }

    public static void SaveData(DBData dbData)
    {
        Write(DATA_FILE, dbData);
    }

    public static DBUser LoadUser()
    {
        return Read<DBUser>(USER_FILE);
    }

    public static DBData LoadData()
    {
        return Read<DBData>(DATA_FILE);
    }

    private static void Write<T>(string fileName, T record)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), JsonSerializer.Serialize(record, options));
    }

    private static T Read<T>(string fileName) where T : new()
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path))
        {
            Debug.Log("No saved " + fileName + ": new record");
            return new T();
        }
        Debug.Log("Loaded saved " + fileName);
        return JsonSerializer.Deserialize<T>(File.ReadAllText(path), options);
    }

    /// <summary>
    /// A cell is kept as [X, Y].
    /// </summary>
    private class GridPoint2Converter : JsonConverter<GridPoint2>
    {
        public override GridPoint2 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            int[] point = JsonSerializer.Deserialize<int[]>(ref reader);
            return new GridPoint2(point[0], point[1]);
        }

        public override void Write(Utf8JsonWriter writer, GridPoint2 value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, new[] { value.X, value.Y });
        }
    }
}
