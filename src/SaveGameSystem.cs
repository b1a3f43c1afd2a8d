/*
 * Saves SaveGame objects, one file per name under the persistent data path. The file holds the
 * object's type and all its public fields and properties, so LoadGame gives back an object of the
 * type that was saved; a file that cannot be read back loads as null.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class SaveGameSystem
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static void SaveGame(SaveGame saveGame, string name)
    {
        JsonObject file = new JsonObject();
        file["type"] = saveGame.GetType().AssemblyQualifiedName;
        file["data"] = JsonSerializer.SerializeToNode(saveGame, saveGame.GetType(), options);

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GetPath(name), file.ToJsonString());
    }

    public static SaveGame LoadGame(string name)
    {
        try
        {
            JsonNode file = JsonNode.Parse(File.ReadAllText(GetPath(name)));
            Type type = Type.GetType((string)file["type"], true);
            return (SaveGame)file["data"].Deserialize(type, options);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Unable to load save " + name + " : " + e.Message);
            return null;
        }
    }

    public static bool DoesSaveGameExist(string name)
    {
        return File.Exists(GetPath(name));
    }

    private static string GetPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".sav");
    }
}
