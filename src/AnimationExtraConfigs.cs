/*
 * Maps an animation id, made from a prefab name and a clip name, to the list of play types that
 * animation supports. It reads the map once from JSON through a lazily created singleton. The JSON
 * comes from a writable local file when one exists, otherwise from a bundled Resources text asset.
 * A change that really alters the map, or a new version, rewrites the whole local file, so later
 * runs read the local copy.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using GameBase;
using GameBase.EngineImport;
using LitJson;

/// <summary>
/// 动画额外的配置项结构体单元
/// </summary>
public class TAnimationCfgItem
{
    /// <summary>
    /// id命名规则是：
    /// 父对象prefab的名字_动画剪辑名称，中间有下划线的连接
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// Type strings are matched by exact, case-sensitive value. The AnimationType values are the
    /// ones this code names.
    /// </summary>
    public List<string> supportedTypes = new List<string>();
    public void clear()
    {
        id = string.Empty;
        supportedTypes.Clear();
    }
    /// <summary>
    /// 判断此id的此动画是否支持某个类型的动画，比如准备动画、胜利动画等等
    /// </summary>
    public bool isExist(string clipType)
    {
        return this.supportedTypes.IndexOf(clipType) >= 0;
    }

    /// <summary>
    /// An item with an empty id is dropped on load.
    /// </summary>
    public bool isValid
    {
        get { return !string.IsNullOrEmpty(this.id); }
    }
}

/// <summary>
/// 动画额外的配置项信息
/// 为啥写动画额外的配置项信息呢？因为一个角色的动画并不知道此动画有多少种播放场景。
/// 比如胜利动画，在机器人时播放，或者在免费玩的玩家自己胜利是播放。根据不同的场景，动作幅值表现形式还不一样。
/// 所以需要在动画这块另外搞一个配置，去管理此动画在哪种状态下进行播放
/// Json格式的.txt
/// </summary>
public class AnimationExtraConfigs
{
    /// <summary>
    /// 机器人状态允许播放的动画，或者某动画支持机器人提示时，则播放
    /// 机器人是在第三人称的场景下播放，而第一人称与第三人称的场景是不一样的，所以把隐含意思直接标明为第三人称机器人
    /// </summary>
    public const string csAnimationRobot = "robot";
    /// <summary>
    /// 免费玩的提示
    /// </summary>
    public const string csAnimationFree = "free";
    /// <summary>
    /// 促销的提示
    /// </summary>
    public const string csAnimationSale = "sale";

    #region 序列化Json
    const string KeyVersion = "version";
    const string KeyAnimations = "animations";
    const string KeySupportedType = "types";
    const string KeyAnimationId = "id";

    const string LocalConfigFileName = "AnimationConfigs.txt";
    const string ResourcesFileName = "AnimationConfigs";
    #endregion

    /// <summary>
    /// Only instance() creates the object, and the private constructor loads the map at that
    /// moment.
    /// </summary>
    private static AnimationExtraConfigs g_AnimationConfigs = null;
    private AnimationExtraConfigs()
    {
        Read();
    }

    /// <summary>
    /// 全局动画支持类型序列
    /// </summary>
    public static readonly string[] AnimationType = new string[] { csAnimationRobot, csAnimationFree, csAnimationSale };

    private Dictionary<string, TAnimationCfgItem> m_CfgMap = new Dictionary<string, TAnimationCfgItem>();
    /// <summary>
    /// Stays at 1.0 only when no JSON text was found. Once parsing starts, it is reset to 0 before
    /// the version key is read.
    /// </summary>
    private float m_Version = 1.0f;

    /// <summary>
    /// Called with the reader just before the animations array. It consumes tokens up to and
    /// including the array's end, so the outer property loop can continue with the next key.
    /// </summary>
    private void readAnimationExtraConfigs(JsonReader jsonReader)
    {
        while (jsonReader.Read() && jsonReader.Token != JsonToken.ArrayEnd)
        {
            if (jsonReader.Token == JsonToken.ObjectStart)
            {
                var tempAnimationSetting = new TAnimationCfgItem();
                // Reads property names until a token that is not one, normally the object's end,
                // closes this item.
                while (jsonReader.Read()
                    && jsonReader.Token == JsonToken.PropertyName
                    && jsonReader.Value != null)
                {
                    string theProperty = (string)jsonReader.Value;
                    switch (theProperty)
                    {
                        case KeyAnimationId:
                            {
                                JsonField.readString(jsonReader, theProperty, KeyAnimationId, ref tempAnimationSetting.id, tempAnimationSetting.id);
                            }
                            break;
                        case KeySupportedType:
                            {
                                // The types value must be an array. Its contents replace, not
                                // extend, any types already gathered for this item.
                                if (jsonReader.Read()
                                    && jsonReader.Token == JsonToken.ArrayStart)
                                {
                                    tempAnimationSetting.supportedTypes.Clear();
                                    while (jsonReader.Read()
                                        && (jsonReader.Token != JsonToken.ArrayEnd)
                                        && jsonReader.Value != null)
                                    {
                                        tempAnimationSetting.supportedTypes.Add((string)jsonReader.Value);
                                    }
                                }
                            }
                            break;
                    }
                }
                // When ids repeat, the later object overwrites the earlier one in the map.
                if (tempAnimationSetting.isValid)
                {
                    this.m_CfgMap[tempAnimationSetting.id] = tempAnimationSetting;
                }
            }
        }
    }

    private void writeAnimationCfgItem(JsonWriter jsonWriter, TAnimationCfgItem item)
    {
        jsonWriter.WriteObjectStart();
        JsonField.writeString(jsonWriter, KeyAnimationId, item.id);
        jsonWriter.WritePropertyName(KeySupportedType);
        jsonWriter.WriteArrayStart();
        foreach (var t in item.supportedTypes)
        {
            jsonWriter.Write(t);
        }
        jsonWriter.WriteArrayEnd();
        jsonWriter.WriteObjectEnd();
    }

    /// <summary>
    /// The map is cleared first, so a read that finds no text leaves it empty rather than stale.
    /// </summary>
    private void Read()
    {
        this.m_CfgMap.Clear();

        string data = string.Empty;
        string errInfo;
        string validFileName = UnityImport.getValidFileName(LocalConfigFileName);
        if (File.Exists(validFileName))
        {
            // On a read failure the error is only logged; data stays empty, and parsing then does
            // nothing.
            if (!TextFile.readFile(validFileName, out data, out errInfo))
            {
                TextLog.writeLine(TLogType.ltError, errInfo);
            }
        }
        else
        {
            TextAsset textAsset = Resources.Load(ResourcesFileName) as TextAsset;
            data = textAsset.text;
        }
        // The return value is ignored, so empty input leaves an empty map and the version
        // unchanged.
        this.parseJsonData(data);
    }

    private bool parseJsonData(string strJson)
    {
        if (!string.IsNullOrEmpty(strJson))
        {
            // With this reset, a file without a version key loads as version 0, and the setter
            // will accept any positive value.
            this.m_Version = 0;
            JsonReader jsonReader = new JsonReader(strJson);
            if (jsonReader.Read() && jsonReader.Token == JsonToken.ObjectStart)
            {
                while (jsonReader.Read()
                    && jsonReader.Token == JsonToken.PropertyName
                    && jsonReader.Value != null)
                {
                    string theProperty = (string)jsonReader.Value;
                    switch (theProperty)
                    {
                        case KeyVersion:
                            {
                                JsonField.readFloat(jsonReader, theProperty, KeyVersion, ref m_Version, m_Version);
                            }
                            break;
                        case KeyAnimations:
                            readAnimationExtraConfigs(jsonReader);
                            break;
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one type to an id, creating the entry if needed. Adding a type that is already present
    /// changes nothing and skips the save.
    /// </summary>
    private void addAnimationSupportedType(string prefabName, string clipName, string clipType)
    {
        var id = formatAnimationId(prefabName, clipName);
        bool _isChanged = false;
        if (this.m_CfgMap.ContainsKey(id))
        {
            if (!this.m_CfgMap[id].isExist(clipType))
            {
                this.m_CfgMap[id].supportedTypes.Add(clipType);
                _isChanged = true;
            }
        }
        else
        {
            _isChanged = true;
            this.m_CfgMap[id] = new TAnimationCfgItem();
            this.m_CfgMap[id].id = id;
            this.m_CfgMap[id].supportedTypes.Add(clipType);
        }
        if (_isChanged)
        {
            this.save();
        }
    }

    private bool deleteAnimationSupportedType(string prefabName, string clipName, string clipType)
    {
        var id = formatAnimationId(prefabName, clipName);
        // Saves only when a type was removed. The entry stays in the map even when its list
        // becomes empty, so it is still written out.
        if (this.m_CfgMap.ContainsKey(id) && this.m_CfgMap[id].supportedTypes.Remove(clipType))
        {
            this.save();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Joins with an underscore: prefab "Hero" and clip "Win" give "Hero_Win".
    /// </summary>
    public static string formatAnimationId(string prefabName, string clipName)
    {
        return string.Format("{0}_{1}", prefabName, clipName);
    }

    public void setAnimationSupportedType(string prefabName, string clipName, string clipType, bool isSupported)
    {
        if (isSupported)
        {
            addAnimationSupportedType(prefabName, clipName, clipType);
        }
        else
        {
            deleteAnimationSupportedType(prefabName, clipName, clipType);
        }
    }

    public bool getAnimationIsSupported(string prefabName, string clipName, string clipType)
    {
        var id = formatAnimationId(prefabName, clipName);
        return this.m_CfgMap.ContainsKey(id) && this.m_CfgMap[id].isExist(clipType);
    }

    public void save()
    {
        JsonWriter writer = new JsonWriter();
        {
            writer.WriteObjectStart();
            // The version is written as a string with two decimals (1.0 becomes "1.00"), while
            // reading goes through JsonField.readFloat.
            JsonField.writeString(writer, KeyVersion, this.m_Version.ToString("F2"));
            writer.WritePropertyName(KeyAnimations);
            writer.WriteArrayStart();
            // Items are written in dictionary enumeration order, with each item's types in list
            // order.
            foreach (var item in this.m_CfgMap)
            {
                writeAnimationCfgItem(writer, item.Value);
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
        }
        string errorInfo;
        string validFileName = UnityImport.getValidFileName(LocalConfigFileName);
        if (!TextFile.writeFile(validFileName, writer.ToString(), false, out errorInfo))
        {
            TextLog.writeLine(TLogType.ltError, errorInfo);
        }
    }

    public float version
    {
        get { return this.m_Version; }
        set
        {
            // Zero, negative or unchanged values are ignored without saving. Any other value is
            // stored and the whole file is rewritten.
            if (this.m_Version != value && value > 0)
            {
                this.m_Version = value;
                this.save();
            }
        }
    }

    /// <summary>
    /// Not guarded by a lock, so the first call is expected to happen on one thread.
    /// </summary>
    public static AnimationExtraConfigs instance()
    {
        if (g_AnimationConfigs == null)
        {
            g_AnimationConfigs = new AnimationExtraConfigs();
        }
        return g_AnimationConfigs;
    }
}
