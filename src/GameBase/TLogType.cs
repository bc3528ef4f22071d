/*
 * Eight named flag values, each a distinct power of two except ltUnknow at zero, compared and
 * hashed by their number alone.
 */
namespace GameBase
{
    // 日志类型，按位组合。TextLog.g_LogType 是这些位的 int 组合（Controller 用 | 和 |= 直接赋给它），
    // 所以这里是能隐式转成 int 的结构，而不是 enum。
    public struct TLogType
    {
        public static readonly TLogType ltUnknow = new TLogType(0, "ltUnknow");
        public static readonly TLogType ltAssert = new TLogType(1, "ltAssert");
        public static readonly TLogType ltError = new TLogType(2, "ltError");
        public static readonly TLogType ltLog = new TLogType(4, "ltLog");
        public static readonly TLogType ltWarning = new TLogType(8, "ltWarning");
        public static readonly TLogType ltException = new TLogType(16, "ltException");
        public static readonly TLogType ltMessage = new TLogType(32, "ltMessage");
        public static readonly TLogType ltHandle = new TLogType(64, "ltHandle");

        private readonly int m_Value;
        private readonly string m_Name;

        /// <summary>
        /// The constructor is private, so the static fields are the only named instances;
        /// default(TLogType) still exists, with value 0 and no name.
        /// </summary>
        private TLogType(int value, string name)
        {
            m_Value = value;
            m_Name = name;
        }

        /// <summary>
        /// Combining two values, such as ltError | ltWarning, turns both into int and gives 10; the
        /// result is an int, not a TLogType.
        /// </summary>
        public static implicit operator int(TLogType lt)
        {
            return lt.m_Value;
        }

        /// <summary>
        /// Equality ignores the name, so two values with the same number are equal.
        /// </summary>
        public static bool operator ==(TLogType lt1, TLogType lt2)
        {
            return lt1.m_Value == lt2.m_Value;
        }

        public static bool operator !=(TLogType lt1, TLogType lt2)
        {
            return lt1.m_Value != lt2.m_Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is TLogType) && ((TLogType)obj).m_Value == m_Value;
        }

        public override int GetHashCode()
        {
            return m_Value;
        }

        public override string ToString()
        {
            // default(TLogType) has a null name, so it prints as '0'.
            return (null != m_Name) ? m_Name : m_Value.ToString();
        }
    }
}
