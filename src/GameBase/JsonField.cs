/*
 * Helps hand-written LitJson parsing. A caller looping over property names passes each name to
 * several read* calls in turn, and only the call whose fieldName matches consumes the value that
 * follows. readValue does the match and the read, skipping nested objects or arrays whole so the
 * reader ends up past the value. readConverted then turns the raw token into the target type using
 * the invariant culture, and the write* helpers emit a property name followed by its value.
 */
using System;
using System.Globalization;
using LitJson;

namespace GameBase
{
    // 读写 json 的单个字段。
    // read*：当前属性名 propName 等于 fieldName 时读出下一个值存入 value（值不合适时用 defaultValue），返回 true；
    // 不是这个字段时不读，返回 false。
    public class JsonField
    {
        /// <summary>
        /// The name match is ordinal and case-sensitive. A nested object or array is skipped and
        /// yields null, which the callers turn into defaultValue; running out of input returns
        /// false.
        /// </summary>
        private static bool readValue(JsonReader reader, string propName, string fieldName, out object value)
        {
            value = null;
            if (null == reader || !string.Equals(propName, fieldName))
            {
                return false;
            }
            if (!reader.Read())
            {
                return false;
            }
            switch (reader.Token)
            {
                case JsonToken.ObjectStart:
                case JsonToken.ArrayStart:
                    skipValue(reader);
                    break;
                default:
                    value = reader.Value;
                    break;
            }
            return true;
        }

        // 跳过当前的对象或数组。
        private static void skipValue(JsonReader reader)
        {
            // Starts at 1 because the opening token has already been read. For [1,{}], '{' raises
            // the depth to 2, '}' lowers it to 1, and ']' lowers it to 0, which ends the loop with
            // the reader on the closing token.
            int depth = 1;
            while (depth > 0 && reader.Read())
            {
                if (reader.Token == JsonToken.ObjectStart || reader.Token == JsonToken.ArrayStart)
                {
                    depth++;
                }
                else if (reader.Token == JsonToken.ObjectEnd || reader.Token == JsonToken.ArrayEnd)
                {
                    depth--;
                }
            }
        }

        public static bool readString(JsonReader reader, string propName, string fieldName, ref string value, string defaultValue)
        {
            object obj;
            if (!readValue(reader, propName, fieldName, out obj))
            {
                return false;
            }
            // A JSON null gives defaultValue; numbers are turned into text with the invariant
            // culture, so 1.5 becomes '1.5' whatever the machine's locale.
            value = (null != obj) ? Convert.ToString(obj, CultureInfo.InvariantCulture) : defaultValue;
            return true;
        }

        public static bool readInt(JsonReader reader, string propName, string fieldName, ref int value, int defaultValue)
        {
            // Doubles are rounded to the nearest even integer, so 2.5 gives 2; a string like
            // '1.00' cannot be parsed as an int and gives defaultValue.
            return readConverted(reader, propName, fieldName, ref value, defaultValue, Convert.ToInt32);
        }

        // 也接受字符串形式的数（如 "1.00"）。
        public static bool readFloat(JsonReader reader, string propName, string fieldName, ref float value, float defaultValue)
        {
            return readConverted(reader, propName, fieldName, ref value, defaultValue, Convert.ToSingle);
        }

        // 读出的值转换失败或为空时用 defaultValue。
        private static bool readConverted<T>(JsonReader reader, string propName, string fieldName, ref T value, T defaultValue, Func<object, IFormatProvider, T> convert)
        {
            object obj;
            if (!readValue(reader, propName, fieldName, out obj))
            {
                return false;
            }
            // Setting defaultValue first covers a null token. The catch covers format, cast and
            // overflow failures, such as 3000000000 read into an int.
            value = defaultValue;
            try
            {
                if (null != obj)
                {
                    value = convert(obj, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                value = defaultValue;
            }
            return true;
        }

        public static void writeString(JsonWriter writer, string fieldName, string value)
        {
            // The writer must be inside an object here, since a property name is written before
            // the value.
            writer.WritePropertyName(fieldName);
            writer.Write(value);
        }

        public static void writeInt(JsonWriter writer, string fieldName, int value)
        {
            writer.WritePropertyName(fieldName);
            writer.Write(value);
        }

        public static void writeInt64(JsonWriter writer, string fieldName, long value)
        {
            writer.WritePropertyName(fieldName);
            writer.Write(value);
        }
    }
}
