/*
 * Keeps a static, in-memory table of AI player configurations keyed by lowercased name, plus a
 * parallel key list that gives each entry a position index, and stores the whole table as a JSON
 * array in a text file. readAICfgs clears both collections and rebuilds them from the file, using
 * parseAICfgs and parseAIAvatarCfgs to turn each JSON object into a TAICfgs. addAndModifyAICfgs
 * and deleteAICfgs change the table and then rewrite the whole file through saveAICfgs. Values go
 * in and come out as deepCopy results, so editing a returned TAICfgs leaves the stored entry
 * unchanged until it is passed back in.
 */
using System.Collections.Generic;
using LitJson;

using GameBase;
using GameBase.EngineImport;

/// <summary>
/// One AI player's settings: avatar parts, name, sex, grade and region id.
/// </summary>
public class TAICfgs
{
    public TAvatarType avatar = new TAvatarType();
    public string name;
    public TSex sx;
    public int grade;
    public string regionId;

    public TAICfgs()
    {

    }

    /// <summary>
    /// Resets to the defaults of female, grade 0 and region "00"; parseAICfgs calls this first, so
    /// fields absent from the JSON keep these values.
    /// </summary>
    public void clear()
    {
        this.avatar.clear();
        this.name = string.Empty;
        this.sx = TSex.sxFemale;
        this.grade = 0;
        this.regionId = "00";
    }

    /// <summary>
    /// The result has its own avatar object, filled with assign, so the copy and the source never
    /// share the same TAvatarType reference.
    /// </summary>
    public TAICfgs deepCopy()
    {
        TAICfgs result = new TAICfgs();
        result.avatar.assign(this.avatar);
        result.name = this.name;
        result.sx = this.sx;
        result.grade = this.grade;
        result.regionId = this.regionId;
        return result;
    }
}

public class AIConfigsDatasMgr
{
    /// <summary>
    /// Parsing lowercases both these names and each incoming key before handing them to JsonField,
    /// so key case in the file does not matter; writing uses these exact spellings.
    /// </summary>
    private const string PropertyDressId = "id";
    private const string PropertyRemainTime = "val_time";

    private const string PropertyName = "name";
    private const string PropertyGrade = "grade";
    private const string PropertySex = "sex";
    private const string PropertyRegionID = "regionID";

    private const string AIConfigsFileName = "AIConfigs.txt";

    /// <summary>
    /// Both collections hold the same lowercased names; the list fixes the index used by
    /// getAICfgsByIdx and deleteAICfgs, so every change must update both.
    /// </summary>
    private static Dictionary<string, TAICfgs> m_AIPlayersCfgs = new Dictionary<string, TAICfgs>();
    private static List<string> m_AIPlayersCfgsKeys = new List<string>();

    /// <summary>
    /// Writes the part for one category as a nested object holding its combined id and remaining
    /// time.
    /// </summary>
    static void writeAvatarItemProperty(string category, TAICfgs cfgs, JsonWriter writer)
    {//写入指定的部件属性到json
        writer.WritePropertyName(category);
        writer.WriteObjectStart();
        TAvatarItem item = cfgs.avatar.getAvatarItemByCategory(category);
        JsonField.writeString(writer, PropertyDressId, item.combineId);
        JsonField.writeInt64(writer, PropertyRemainTime, item.remainTime);
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Expects an object to start at the next token; if it does not, nothing is stored and that
    /// category keeps its cleared value.
    /// </summary>
    static void parseAIAvatarCfgs(JsonReader reader, TAICfgs cfgs, string category)
    {
        if (reader.Read() && reader.Token == JsonToken.ObjectStart)
        {
            TAvatarItem item = new TAvatarItem();
            item.clear();

            while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
            {
                if (reader.Token == JsonToken.PropertyName)
                {
                    string propName = ((string)reader.Value).ToLower();

                    JsonField.readString(reader, propName, PropertyDressId.ToLower(), ref item.combineId, item.combineId);
                    // Runs after every property, not only after the id, so the item is re-derived
                    // from whatever combineId holds at that point.
                    TAvatarDefinitions.parseCombineAvatarKey(item.combineId, ref item);
                }
            }
            cfgs.avatar.setAvatarItemByCategory(category, item);
        }
    }

    /// <summary>
    /// Reads properties until a token that is not a property name, normally the object's end. The
    /// four avatar categories go to the nested parser; any other key is offered to each field
    /// reader, and only the matching one takes the value.
    /// </summary>
    static void parseAICfgs(TAICfgs cfgs, JsonReader reader)
    {
        cfgs.clear();
        while (reader.Read() && reader.Token == JsonToken.PropertyName)
        {
            string keyString = (string)reader.Value;
            if (string.IsNullOrEmpty(keyString))
            {
                continue;
            }
            keyString = keyString.ToLower();
            switch (keyString)
            {
                case "eye":
                case "skin":
                case "cloth":
                case "hair":
                    parseAIAvatarCfgs(reader, cfgs, keyString);
                    continue;
            }

            JsonField.readString(reader, keyString, PropertyName.ToLower(), ref cfgs.name, cfgs.name);
            JsonField.readInt(reader, keyString, PropertyGrade.ToLower(), ref cfgs.grade, cfgs.grade);
            int tmpSex = 0;
            // sx changes only when readInt returns true, so an object without a sex property stays
            // female.
            if (JsonField.readInt(reader, keyString, PropertySex.ToLower(), ref tmpSex, tmpSex) == true)
            {
                cfgs.sx = GameBaseFuncs.intToSex(tmpSex);
            }
            JsonField.readString(reader, keyString, PropertyRegionID.ToLower(), ref cfgs.regionId, cfgs.regionId);
        }
    }

    /// <summary>
    /// Removes the entry at curIdx from both collections and saves. Entries after it shift down, so
    /// newIdx stays curIdx while something now occupies it. With 3 entries, deleting index 1 gives
    /// newIdx 1, and deleting index 2 gives -1. An out-of-range index changes nothing and gives -1.
    /// </summary>
    public static void deleteAICfgs(int curIdx, out int newIdx)
    {
        newIdx = -1;
        if (curIdx >= 0 && curIdx < m_AIPlayersCfgsKeys.Count)
        {
            m_AIPlayersCfgs.Remove(m_AIPlayersCfgsKeys[curIdx]);
            m_AIPlayersCfgsKeys.RemoveAt(curIdx);
            saveAICfgs();
            if (curIdx < m_AIPlayersCfgsKeys.Count)
            {
                newIdx = curIdx;
            }
        }
    }

    /// <summary>
    /// Inserts or replaces by lowercased name, so names differing only in case share one entry,
    /// which keeps its original index. An empty name stores and saves nothing and returns -1.
    /// </summary>
    public static int addAndModifyAICfgs(TAICfgs cfgs)
    {
        int result = -1;
        if (cfgs.name != string.Empty)
        {
            string keyName = cfgs.name.ToLower();
            if (m_AIPlayersCfgs.ContainsKey(keyName) == false)
            {
                m_AIPlayersCfgsKeys.Add(keyName);
            }
            result = m_AIPlayersCfgsKeys.IndexOf(keyName);
            m_AIPlayersCfgs[keyName] = cfgs.deepCopy();
            saveAICfgs();
        }
        return result;
    }

    public static int getAICfgsCount()
    {
        return m_AIPlayersCfgs.Count;
    }

    /// <summary>
    /// On success the out value is a copy; an index out of range yields null and false.
    /// </summary>
    public static bool getAICfgsByIdx(int idx, out TAICfgs cfgs)
    {
        cfgs = null;
        if (idx >= 0 && idx < m_AIPlayersCfgsKeys.Count)
        {
            TAICfgs originCfgs = m_AIPlayersCfgs[m_AIPlayersCfgsKeys[idx]];
            cfgs = originCfgs.deepCopy();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Writes every entry as an object holding its name, sex as an int, grade and region, then one
    /// nested object per mesh category. A failed write is only logged.
    /// </summary>
    public static void saveAICfgs()
    {
        JsonWriter writer = new JsonWriter();
        writer.WriteArrayStart();
        // Iterates the dictionary rather than the key list, so file order is not guaranteed to
        // match index order; after the next readAICfgs, indices follow file order.
        foreach (object jsonObj in m_AIPlayersCfgs.Values)
        {
            TAICfgs cfgs = (TAICfgs)jsonObj;
            writer.WriteObjectStart();
            JsonField.writeString(writer, PropertyName, cfgs.name);
            JsonField.writeInt(writer, PropertySex, (int)cfgs.sx);
            JsonField.writeInt(writer, PropertyGrade, cfgs.grade);
            JsonField.writeString(writer, PropertyRegionID, cfgs.regionId);

            foreach (string category in TAvatarDefinitions.MeshCategories)
            {
                writeAvatarItemProperty(category, cfgs, writer);
            }
            writer.WriteObjectEnd();
        }
        writer.WriteArrayEnd();
        string errorMsg = string.Empty;
        if (TextFile.writeFile(UnityImport.getValidFileName(AIConfigsFileName), writer.ToString(), false, out errorMsg) == false)
        {
            TextLog.writeLine(TLogType.ltError, errorMsg);
        }
    }

    /// <summary>
    /// A read failure is only logged; the tables are still cleared and parsing runs on whatever
    /// text came back. Objects with an empty name are skipped, and for duplicate names the later
    /// object's data wins while the index stays with the first.
    /// </summary>
    public static void readAICfgs()
    {
        string jsonText = string.Empty;
        string errorMsg;
        if (TextFile.readFile(UnityImport.getValidFileName(AIConfigsFileName), out jsonText, out errorMsg) == false)
        {
            TextLog.writeLine(TLogType.ltError, errorMsg);
        }
        m_AIPlayersCfgs.Clear();
        m_AIPlayersCfgsKeys.Clear();

        JsonReader reader = new JsonReader(jsonText);
        if (reader.Read() && reader.Token == JsonToken.ArrayStart)
        {
            // Reads every token to the end; parseAICfgs consumes each object's properties, and
            // each top-level ObjectStart begins a new entry.
            while (reader.Read())
            {
                if (reader.Token == JsonToken.ObjectStart)
                {
                    TAICfgs cfgs = new TAICfgs();
                    parseAICfgs(cfgs, reader);
                    if (cfgs.name != string.Empty)
                    {
                        string keyName = cfgs.name.ToLower();
                        if (m_AIPlayersCfgs.ContainsKey(keyName) == false)
                        {
                            m_AIPlayersCfgsKeys.Add(keyName);
                        }
                        m_AIPlayersCfgs[keyName] = cfgs;
                    }
                }
            }
        }
    }
}
