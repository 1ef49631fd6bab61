/*
 * Writes and reads the GameSaveData object to one binary file in Unity's persistent data folder
 * using BinaryFormatter. Save overwrites the file on each call. Load returns a new GameSaveData
 * when the file is absent or reading throws, so callers get an object instead of an exception.
 * Errors are only logged.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public static class SaveLoadFile
{
    /// <summary>
    /// Filename starts with a slash, so it can be joined straight onto the persistent data path.
    /// </summary>
    private static string FullPath => Application.persistentDataPath + Filename;
    private const string Filename = "/MortalSin.sav";

    private static BinaryFormatter binaryFormatter;
    /// <summary>
    /// A static field shared by Save and Load, so each catch block can close whichever stream was
    /// opened last.
    /// </summary>
    private static FileStream fileStream;

    public static void Save(GameSaveData gameSaveData)
    {
        try
        {
            if (binaryFormatter == null)
            {
                binaryFormatter = new BinaryFormatter();
            }
            // FileMode.Create truncates an existing file before writing.
            fileStream = new FileStream(FullPath, FileMode.Create);
            binaryFormatter.Serialize(fileStream, gameSaveData);
            fileStream.Close();
        }
        catch (Exception e)
        {
            Debug.LogError($"Save file save exception: {e}");
            fileStream?.Close();
        }
    }

    public static GameSaveData Load()
    {
        if (!File.Exists(FullPath))
        {

            return new GameSaveData();
        }

        try
        {
            var formatter = new BinaryFormatter();
            fileStream = new FileStream(FullPath, FileMode.Open);
            // Simple style resolves types by assembly name alone, ignoring version, so files
            // written under another assembly version can still be matched.
            formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            object data = formatter.Deserialize(fileStream);
            fileStream.Close();
            // If the stored object is not a GameSaveData, the cast yields null rather than
            // throwing.
            return data as GameSaveData;
        }
        catch (Exception e)
        {
            Debug.LogError($"Save file load exception: {e} -- Creating new save file.");
            fileStream?.Close();
            return new GameSaveData();
        }
    }

}
