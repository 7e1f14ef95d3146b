using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Writes the player's save state (GC.current: the run in progress and what lasts between runs)
/// as JSON under Application.persistentDataPath, and reads it back.
/// </summary>
public static class SaveManager
{
    static string strPath { get { return Path.Combine(Application.persistentDataPath, "PlayerData.json"); } }

    static JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldResolver(),
        Converters = { new StringEnumConverter(), new ObscuredConverter() },
        Formatting = Formatting.Indented,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
    };

    public static void PlayerDataSave()
    {
        Write(GC.current);
    }

    /// <summary>
    /// Writes the settings (GC.option) into the save, leaving the run saved there as it was: a
    /// setting changed in the middle of a day does not save the day.
    /// </summary>
    public static void OptionSave()
    {
        CC.PlayerData data = File.Exists(strPath) ? Read() : new CC.PlayerData();
        data.option = GC.option;
        Write(data);
    }

    static void Write(CC.PlayerData data)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(strPath, JsonConvert.SerializeObject(data, settings));
    }

    static CC.PlayerData Read()
    {
        return JsonConvert.DeserializeObject<CC.PlayerData>(File.ReadAllText(strPath), settings);
    }

    /// <summary>
    /// Reads the save state into GC.current; false when there is none. A run read back starts
    /// as a fresh entry of the defence page, which reopens the card it was on.
    /// </summary>
    public static bool PlayerDataLoad()
    {
        if (!File.Exists(strPath)) return false;
        GC.current = Read();
        GC.bLoadDefence = false;
        GC.bNewGame = false;
        return true;
    }

    /// <summary>
    /// True when a run in progress is saved (the title's Continue).
    /// </summary>
    public static bool isSavedRun
    {
        get { return File.Exists(strPath) && Read().isPlaying; }
    }

    // The data classes are saved by their fields; their read-only properties (copy, fValue1...)
    // are worked out again from them.
    class FieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
        }
    }

    class ObscuredConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredFloat) || objectType == typeof(ObscuredLong);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt) writer.WriteValue((int)(ObscuredInt)value);
            else if (value is ObscuredLong) writer.WriteValue((long)(ObscuredLong)value);
            else writer.WriteValue((float)(ObscuredFloat)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(reader.Value);
            if (objectType == typeof(ObscuredLong)) return (ObscuredLong)Convert.ToInt64(reader.Value);
            return (ObscuredFloat)Convert.ToSingle(reader.Value);
        }
    }
}
