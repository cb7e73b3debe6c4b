/*
 * Writes a DataState to a file and reads it back with BinaryFormatter. Loading goes through a
 * binder that accepts only the save types, so a file that names any other type fails to load
 * instead of building it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SerializatorBinary
{
    public static void SaveBinary(DataState state, string dataPath)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // FileMode.Create truncates an existing file, so each save replaces the previous one
        // completely.
        using (FileStream stream = new FileStream(dataPath, FileMode.Create))
        {
            formatter.Serialize(stream, state);
        }
    }

    public static DataState LoadBinary(string dataPath)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveTypesBinder();
        // FileMode.Open throws if the file does not exist, so callers must handle a missing save.
        using (FileStream stream = new FileStream(dataPath, FileMode.Open))
        {
            return (DataState)formatter.Deserialize(stream);
        }
    }

    private sealed class SaveTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            // Only these four types are accepted; any other type throws, which stops the whole
            // load.
            if (type == typeof(DataState) || type == typeof(SaveData) ||
                type == typeof(List<SaveData>) || type == typeof(SaveData[]))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }
}
