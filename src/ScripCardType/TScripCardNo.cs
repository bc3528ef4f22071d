/*
 * Gives each card face a fixed integer, with a big card exactly 10 above its small twin, for
 * example scXiao_7 = 7 and scDa_7 = 17.
 */
namespace ScripCardType
{
    // 字牌牌号。0为牌背，小字一至十为1..10，大字壹至拾为11..20（见 TScripCardConst）。
    public enum TScripCardNo
    {
        scBack = 0,     // 牌背

        scXiao_1 = 1,   // 小一
        scXiao_2,
        scXiao_3,
        scXiao_4,
        scXiao_5,
        scXiao_6,
        scXiao_7,
        scXiao_8,
        scXiao_9,
        scXiao_10,      // 小十

        /// <summary>
        /// The members after this one take 12..20 by increment, so a member inserted here would
        /// shift every later big card's value.
        /// </summary>
        scDa_1 = 11,    // 大壹
        scDa_2,
        scDa_3,
        scDa_4,
        scDa_5,
        scDa_6,
        scDa_7,
        scDa_8,
        scDa_9,
        scDa_10         // 大拾
    }
}
