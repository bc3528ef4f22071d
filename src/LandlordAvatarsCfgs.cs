/*
 * Loads per-prefab avatar animation settings from the CharacterCfg text resource into one static
 * dictionary, then hands callers deep copies of them. read() runs once. It treats each INI section
 * name as a prefab name and feeds every key/value pair to parseConfigItem, which offers the pair
 * to all the parsers. Each parser accepts a pair by key prefix and stores or updates an entry
 * under getCombineKey(prefab, name). The public getters look up the named entry and fall back to
 * the prefab's matching *_default entry. If neither exists, they log Animation_Params_Error and
 * return null.
 */
using System;
using System.Collections.Generic;
using GameBase;
using GameBase.Avatar;
using UnityEngine;

/// <summary>
/// Settings for a play animation, filled field by field through parseData as config keys arrive, so
/// one instance can gather values from several keys.
/// </summary>
public class TPlayingAnimationParams : TAvatarAnimationParamsBase
{
    private const string PlayingAudioPrefix = "play_audio";
    private const string PlayingTimePrefix = "play_time";
    private const string CardCombsPrefix = "play_combs";
    private const string MagicCatchPrefix = "play_magic";
    private const string MovingSpeedPrefix = "play_moving_speed";
    private const string RotationSpeedPrefix = "play_rotation_speed";
    private const string MagicAudioPrefix = "magic_audio";

    public string magicAudio = String.Empty;		//动画附带的特效声效
    public string playingAudio = String.Empty;		//动画附带的声效
    public Vector3 playingTime = Vector3.zero;		//动画附带的原地停留时间
    public Vector3 movingSpeed = Vector3.zero;		//动画附带的平移速度
    public Vector3 rotationSpeed = Vector3.zero;	//动画附带的旋转角速度

    public bool isMagic;							//是否有魔术动效
    /// <summary>
    /// -1 has every bit set and so matches any card combination; otherwise bit n is set for each
    /// listed index n.
    /// </summary>
    public int cardCombs = -1;						//Bit：1，动画内所带牌组合
    public List<float> magicTimes = new List<float>();	//动画带魔术动效时，动画中的魔术时间

    /// <summary>
    /// Builds the bit mask from separated index tokens. Each integer from 0 to 15 sets its bit, and
    /// a token of -1 sets all bits and ends the scan. Tokens that fail to parse or fall outside
    /// that range are skipped. For tokens "0" and "3" the mask is 1 | 8 = 9; for only "abc" it
    /// stays 0 and becomes -1 below.
    /// </summary>
    private void parseCardCombs(string strData)
    {
        string[] cardCombs = strData.Split(ValueSeparators);
        // Reset to 0 so that bits from an earlier value of the same key do not carry over, and so
        // the empty check below works.
        this.cardCombs = 0;
        if (cardCombs != null && cardCombs.Length > 0)
        {
            foreach (string s in cardCombs)
            {
                int idx = -1;
                if (int.TryParse(s.Trim(), out idx))
                {
                    if (idx == -1)
                    {
                        this.cardCombs |= -1;
                        break;
                    }
                    else if ((idx >= 0) && (idx < 16))
                    {
                        this.cardCombs |= 1 << (idx & 0x1F);
                    }
                }
            }
        }
        //如果没有指定有效的牌组合，表示默认适用于任何牌型
        if (this.cardCombs == 0)
        {
            this.cardCombs = -1;
        }
    }

    /// <summary>
    /// Marks the animation as having a magic effect even when no token parses, and replaces the
    /// list with every token that parses as a float. The invariant culture is used, so "0.5" reads
    /// as one half whatever the device locale.
    /// </summary>
    private void parseMagics(string strData)
    {
        string[] magicTimes = strData.Split(ValueSeparators);
        this.isMagic = true;
        this.magicTimes.Clear();
        if ((magicTimes != null) && magicTimes.Length > 0)
        {
            foreach (string s in magicTimes)
            {
                float magicTime = 0.0f;
                if (float.TryParse(s.Trim(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out magicTime))
                {
                    this.magicTimes.Add(magicTime);
                }
            }
        }
    }

    /// <summary>
    /// Runs the base clear first, then restores the same defaults the field initializers give:
    /// empty strings, zero vectors, no magic, cardCombs -1 and an empty time list.
    /// </summary>
    public override void clear()
    {
        base.clear();
        playingAudio = string.Empty;
        magicAudio = string.Empty;
        playingTime = Vector3.zero;
        movingSpeed = Vector3.zero;
        rotationSpeed = Vector3.zero;

        isMagic = false;
        cardCombs = -1;
        magicTimes.Clear();
    }

    public override void assign(TAvatarAnimationParamsBase src)
    {
        // The reference check matters because clear() below would otherwise wipe the source before
        // its fields are copied.
        if (!object.ReferenceEquals(src, this))
        {
            clear();
            if (src != null)
            {
                // A source of another params type contributes only its name; every other field
                // keeps the value clear() gave it.
                name = src.name;
                if (src is TPlayingAnimationParams)
                {
                    TPlayingAnimationParams p = (TPlayingAnimationParams)src;
                    playingTime = p.playingTime;
                    playingAudio = p.playingAudio;
                    magicAudio = p.magicAudio;
                    movingSpeed = p.movingSpeed;
                    rotationSpeed = p.rotationSpeed;
                    isMagic = p.isMagic;
                    cardCombs = p.cardCombs;
                    // Elements go into this object's own list, so the copy and the source do not
                    // share magicTimes.
                    magicTimes.AddRange(p.magicTimes);
                }
            }
        }
    }

    /// <summary>
    /// Used by readGenericParams so callers get an object they can change without altering the
    /// cached entry.
    /// </summary>
    public override TAvatarAnimationParamsBase deepCopy()
    {
        TPlayingAnimationParams result = new TPlayingAnimationParams();
        result.assign(this);
        return result;
    }

    /// <summary>
    /// Routes one config value to the field named by the category part of the key; categories not
    /// listed here are ignored. Vector values go through GameImport.strDataToVector3 with the same
    /// separators.
    /// </summary>
    public void parseData(string category, string strData)
    {
        switch (category)
        {
            case PlayingAudioPrefix:
                playingAudio = strData;
                break;
            case PlayingTimePrefix:
                playingTime = GameImport.strDataToVector3(strData, ValueSeparators);
                break;
            case CardCombsPrefix:
                parseCardCombs(strData);
                break;
            case MagicCatchPrefix:
                parseMagics(strData);
                break;
            case MagicAudioPrefix:
                magicAudio = strData;
                break;
            case MovingSpeedPrefix:
                movingSpeed = GameImport.strDataToVector3(strData, ValueSeparators);
                break;
            case RotationSpeedPrefix:
                rotationSpeed = GameImport.strDataToVector3(strData, ValueSeparators);
                break;
        }
    }
}

public class LandlordAvatarsCfgs
{
    /// <summary>
    /// Splits play and pass keys into a field category and an animation name, e.g. "play_time-x"
    /// gives category "play_time" and name "x".
    /// </summary>
    private const string KeySeparator = "-";
    private const string AvatarAnimationsCfgFile = "CharacterCfg";
    private const string OffsetFlag = "offset";

    #region 动画参数名
    /// <summary>
    /// Fallback names looked up under the same prefab when the requested animation has no entry, so
    /// each prefab section needs its own default entries for the fallback to work.
    /// </summary>
    private const string Ant_Play_Default = "play_default";
    private const string Ant_Pass_Default = "pass_default";
    private const string Ant_Double_Default = "double_default";
    private const string Ant_Discard_Won_Default = "discardwon_default";
    private const string Ant_Discard_Lose_Default = "discardlose_default";
    private const string Ant_Pose_To_Play_Default = "posetoplay_default";
    private const string Ant_Catch_Base_Cards_Default = "catchbasecards_default";

    public const string Ant_LookAtCards = "lookAtCards";
    public const string Ant_Play = "play";
    public const string Ant_Pass = "pass";
    public const string Ant_Double = "double";
    public const string Ant_PoseToPlay = "poseToPlay";
    public const string Ant_CatchBaseCards = "catchBaseCards";
    public const string Ant_EndPose = "endPose";
    public const string Ant_TurnLeft = "turnLeft";
    public const string Ant_TurnRight = "turnRight";
    public const string Ant_Win = "win";
    public const string Ant_Lose = "lose";
    public const string Ant_DiscardWonSecond = "discardWon";
    public const string Ant_DiscardWonFirst = "discardFirst";
    public const string Ant_DiscardLose = "discardLose";

    // AvatarAnimations的下标
    public enum TAVATARANIMATION
    {
        IDLE = 0,
    }

    /// <summary>
    /// Indexed by TAVATARANIMATION; the entry at IDLE (0) is "idle".
    /// </summary>
    public static readonly string[] AvatarAnimations =
                {
		    "idle",					//静止状态
		    Ant_LookAtCards,		//查看底牌
		    Ant_Play,				//该出牌时
		    Ant_Pass,				//该Pass时
		    Ant_Double,				//该加倍时
		    "startPose", 			//开始结算时的默认姿势（比Win和Lose的动画短一些）
		    Ant_PoseToPlay,			//结束结算时的动作
		    Ant_CatchBaseCards,		//抓取底牌
		    Ant_EndPose,			//抢到地主最后的姿势动画
		    Ant_TurnLeft,			//结算时头转向左方
		    Ant_TurnRight,			//结算时头转向右方
		    Ant_Win,				//获胜时的庆祝动画（地主先出完牌）
		    Ant_Lose,				//失败时的动画（玩家后出完牌且未成为地主）	
		    Ant_DiscardWonSecond,	//非地主最后出牌
		    Ant_DiscardWonFirst,	//非地主第一个出牌且最后出完
		    Ant_DiscardLose			//地主最后出牌
        };
    #endregion

    /// <summary>
    /// Set as soon as loading starts, so the resource is read at most once per run, even when it is
    /// missing or yields no entries.
    /// </summary>
    private static bool g_IsCfgsReaded = false;

    /// <summary>
    /// Keyed by getCombineKey, e.g. prefab "Girl" and name "Play_Time" give "girl/play_time".
    /// Values are TPlayingAnimationParams, TPassAnimationParams or TGenericAnimationParams,
    /// depending on which parser created them.
    /// </summary>
    private static Dictionary<string, TAvatarAnimationParamsBase> m_AnimationsDct =
        new Dictionary<string, TAvatarAnimationParamsBase>();

    #region ref animation
    /// <summary>
    /// Returns the entry for this prefab and animation, creating a cleared one on first use, so
    /// later keys with the same name update the same object.
    /// </summary>
    private static TPlayingAnimationParams getRefPlayingParams(string prefabName, string animationName)
    {
        string combKey = getCombineKey(prefabName, animationName);
        if (!m_AnimationsDct.ContainsKey(combKey))
        {
            TPlayingAnimationParams newAnimation = new TPlayingAnimationParams();
            newAnimation.clear();
            newAnimation.name = animationName;
            m_AnimationsDct[combKey] = newAnimation;
        }
        return (TPlayingAnimationParams)(m_AnimationsDct[combKey]);
    }

    /// <summary>
    /// Same get-or-create as getRefPlayingParams, but for pass animation entries.
    /// </summary>
    private static TPassAnimationParams getRefFoldParams(string prefabName, string animationName)
    {
        string combKey = getCombineKey(prefabName, animationName);
        if (!m_AnimationsDct.ContainsKey(combKey))
        {
            TPassAnimationParams newAnimation = new TPassAnimationParams();
            newAnimation.clear();
            newAnimation.name = animationName;
            m_AnimationsDct[combKey] = newAnimation;
        }
        return (TPassAnimationParams)(m_AnimationsDct[combKey]);
    }
    #endregion

    #region parse animation
    /// <summary>
    /// Accepts a key that starts with paramsCategory and stores its value on a generic entry keyed
    /// by the whole key. Unlike play and pass keys there is no category part, and the entry's name
    /// is the combined key. Returns whether the key was accepted.
    /// </summary>
    private static bool parseGenericParams(string paramsCategory, string prefabName, string key, string strData)
    {
        if (key.StartsWith(paramsCategory, StringComparison.CurrentCultureIgnoreCase))
        {
            key = getCombineKey(prefabName, key);
            if (!m_AnimationsDct.ContainsKey(key))
            {
                TGenericAnimationParams newParams = new TGenericAnimationParams();
                newParams.clear();
                newParams.name = key;
                m_AnimationsDct[key] = newParams;
            }
            ((TGenericAnimationParams)(m_AnimationsDct[key])).parseData(strData);
            return true;
        }
        return false;
    }

    private static bool parseFoldParams(string prefabName, string key, string strData)
    {
        if (key.StartsWith(Ant_Pass, StringComparison.CurrentCultureIgnoreCase))
        {
            // Keys without the separator, or with nothing before or after it, are rejected and the
            // method returns false.
            int idx = key.IndexOf(KeySeparator);
            if (idx >= 0)
            {
                string foldCategory = key.Substring(0, idx);
                // Takes everything after the first separator, so "pass_x-a-b" gives the name
                // "a-b".
                string foldName = key.Substring(idx + 1, key.Length - idx - 1);
                if (!string.IsNullOrEmpty(foldCategory) && !string.IsNullOrEmpty(foldName))
                {
                    TPassAnimationParams p = getRefFoldParams(prefabName, foldName);
                    p.parseData(foldCategory, strData);
                    return true;
                }
            }
        }
        return false;
    }

    private static bool parsePlayingParams(string prefabName, string key, string strData)
    {
        if (key.StartsWith(Ant_Play, StringComparison.CurrentCultureIgnoreCase))
        {
            int idx = key.IndexOf(KeySeparator);
            if (idx >= 0)
            {
                string playingCategory = key.Substring(0, idx);
                string playingName = key.Substring(idx + 1, key.Length - idx - 1);
                if (!string.IsNullOrEmpty(playingCategory) && !string.IsNullOrEmpty(playingName))
                {
                    TPlayingAnimationParams p = getRefPlayingParams(prefabName, playingName);
                    p.parseData(playingCategory, strData);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Skips pairs with an empty key or value. Otherwise it lower-cases and trims the key, trims
    /// the value, and offers the pair to every parser without checking their return values.
    /// </summary>
    private static void parseConfigItem(string prefabName, string key, string strData)
    {
        if (!(String.IsNullOrEmpty(key) || String.IsNullOrEmpty(strData)))
        {
            key = key.ToLower().Trim();
            strData = strData.Trim();
            parsePlayingParams(prefabName, key, strData);
            parseFoldParams(prefabName, key, strData);
            parseGenericParams(Ant_Double, prefabName, key, strData);
            parseGenericParams(Ant_PoseToPlay, prefabName, key, strData);
            parseGenericParams(Ant_CatchBaseCards, prefabName, key, strData);
            parseGenericParams(Ant_DiscardLose, prefabName, key, strData);
            parseGenericParams(Ant_DiscardWonSecond, prefabName, key, strData);
            parseGenericParams(OffsetFlag, prefabName, key, strData);
        }
    }

    /// <summary>
    /// Parses the resource text as INI. Sections with no name or no key/value map are skipped, and
    /// section names are lower-cased and trimmed.
    /// </summary>
    private static void read()
    {
        if (!g_IsCfgsReaded)
        {
            g_IsCfgsReaded = true;
            TextAsset iniFile = (TextAsset)Resources.Load(AvatarAnimationsCfgFile, typeof(TextAsset));
            if (iniFile != null)
            {
                IniFile ini = new IniFile(String.Empty);
                ini.parseText(iniFile.text);
                for (int sectionIdx = 0; sectionIdx < ini.sectionCount; ++sectionIdx)
                {
                    string sectionName = ini.getSectionNameByIdx(sectionIdx);
                    Dictionary<string, string> sectionKeyValues = ini.getSection(sectionName);
                    if (sectionKeyValues == null || string.IsNullOrEmpty(sectionName))
                        continue;
                    sectionName = sectionName.ToLower().Trim();
                    foreach (KeyValuePair<string, string> kvp in sectionKeyValues)
                    {
                        parseConfigItem(sectionName, kvp.Key, kvp.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Triggers the one-time load, then returns a deep copy of the entry for the prefab's name and
    /// paramsName. Returns null when the prefab is null, the name is empty or no entry exists.
    /// </summary>
    private static TAvatarAnimationParamsBase readGenericParams(GameObject prefab, string paramsName)
    {
        if (prefab != null && !string.IsNullOrEmpty(paramsName))
        {
            read();
            string combKey = getCombineKey(prefab.name, paramsName);
            if (m_AnimationsDct.ContainsKey(combKey))
            {
                return m_AnimationsDct[combKey].deepCopy();
            }
        }
        return null;
    }

    /// <summary>
    /// Joins the parts as "prefab/key" and lower-cases the whole result, so lookups do not depend
    /// on the case the prefab or caller uses.
    /// </summary>
    private static string getCombineKey(string prefabName, string key)
    {
        return String.Format("{0}/{1}", prefabName, key).ToLower();
    }
    #endregion

    /// <summary>
    /// Tries paramsName first, then defaultParamsName when that is non-empty; an empty default
    /// turns the fallback off.
    /// </summary>
    private static TGenericAnimationParams getGenericParams(GameObject prefab, string paramsName, string defaultParamsName)
    {
        TAvatarAnimationParamsBase result = readGenericParams(prefab, paramsName);
        if ((result == null) && !string.IsNullOrEmpty(defaultParamsName))
        {
            result = readGenericParams(prefab, defaultParamsName);
        }
        if (result != null)
        {
            return ((TGenericAnimationParams)result);
        }
        else
        {
            TextLog.writeLineWithParams(TLogType.ltError, Messages.Animation_Params_Error, new object[] { prefab.name, paramsName });
            return null;
        }
    }

    /// <summary>
    /// Same lookup as getGenericParams with Ant_Pass_Default as the fallback, returning the entry
    /// as TPassAnimationParams.
    /// </summary>
    public static TPassAnimationParams getFoldParams(GameObject prefab, string animationName)
    {
        TAvatarAnimationParamsBase result = readGenericParams(prefab, animationName);
        if (result == null)
        {
            result = readGenericParams(prefab, Ant_Pass_Default);
        }
        if (result != null)
        {
            return ((TPassAnimationParams)result);
        }
        else
        {
            TextLog.writeLineWithParams(TLogType.ltError, Messages.Animation_Params_Error, new object[] { prefab.name, animationName });
            return null;
        }
    }

    /// <summary>
    /// This getter and the four after it differ only in the default name they fall back to.
    /// </summary>
    public static TGenericAnimationParams getDoubleParams(GameObject prefab, string animationName)
    {
        return getGenericParams(prefab, animationName, Ant_Double_Default);
    }

    public static TGenericAnimationParams getPoseToPlayParams(GameObject prefab, string animationName)
    {
        return getGenericParams(prefab, animationName, Ant_Pose_To_Play_Default);
    }

    public static TGenericAnimationParams getCatchBaseCardsParams(GameObject prefab, string animationName)
    {
        return getGenericParams(prefab, animationName, Ant_Catch_Base_Cards_Default);
    }

    public static TGenericAnimationParams getDiscardWonParams(GameObject prefab, string animationName)
    {
        return getGenericParams(prefab, animationName, Ant_Discard_Won_Default);
    }

    public static TGenericAnimationParams getDiscardLoseParams(GameObject prefab, string animationName)
    {
        return getGenericParams(prefab, animationName, Ant_Discard_Lose_Default);
    }

    /// <summary>
    /// Indexed by the integer value of the seat type, so that value must be 0, 1 or 2 for these
    /// arrays.
    /// </summary>
    private static readonly string[] RotationOffsetFlags =
    {
        "offset_rotation_bottom",
        "offset_rotation_left",
        "offset_rotation_right"
    };

    private static readonly string[] PositionOffsetFlags =
    {
        "offset_position_bottom",
        "offset_position_left",
        "offset_position_right"
    };

    /// <summary>
    /// Passes an empty default, so a missing offset entry is logged and gives null with no
    /// fallback.
    /// </summary>
    public static TGenericAnimationParams getPositionOffsetParams(GameObject prefab, TSeatType st)
    {
        return getGenericParams(prefab, PositionOffsetFlags[(int)st], String.Empty);
    }

    public static TGenericAnimationParams getRotationOffsetParams(GameObject prefab, TSeatType st)
    {
        return getGenericParams(prefab, RotationOffsetFlags[(int)st], String.Empty);
    }

    /// <summary>
    /// Like getFoldParams, but with Ant_Play_Default as the fallback and the result typed as
    /// TPlayingAnimationParams.
    /// </summary>
    public static TPlayingAnimationParams getPlayingParams(GameObject prefab, string animationName)
    {
        TAvatarAnimationParamsBase result = readGenericParams(prefab, animationName);
        if (result == null)
        {
            result = readGenericParams(prefab, Ant_Play_Default);
        }
        if (result != null)
        {
            return ((TPlayingAnimationParams)result);
        }
        else
        {
            TextLog.writeLineWithParams(TLogType.ltError, Messages.Animation_Params_Error, new object[] { prefab.name, animationName });
            return null;
        }
    }
}
