/*
 * Static helpers for the message format and the table layout. They convert cards between strings
 * and TCardNo arrays, expand wildcard card-set strings, and map combination indexes and flags.
 * They also turn seat numbers into on-screen seat types and back, and provide small Unity vector
 * and animation helpers. Every seat helper uses TOnlineGameInfos.instance().minPlayerCount as the
 * table size.
 */
using System;
using System.Collections.Generic;
using ChinesePokerAI;
using GameBase;
using UnityEngine;

public static class GameImport
{
    /// <summary>
    /// The same separator is used for splitting and joining, so stringToCardNoArray and
    /// cardNoArrayToString reverse each other.
    /// </summary>
    public static readonly string csCardsSeparator = ";";

    public static readonly string[] csCardsSeparators = { GameImport.csCardsSeparator };

    /// <summary>
    /// The array order is the wire index: stringToCombination("4") returns cbStraight.
    /// </summary>
    public static TCardCombination[] csCardCombs = new TCardCombination[]
    {
        TCardCombination.cbSingle, TCardCombination.cbPair, TCardCombination.cbTriple, TCardCombination.cbBomb, TCardCombination.cbStraight,
            TCardCombination.cbChopsticks, TCardCombination.cbTriples, TCardCombination.cbTripleOfSingle, TCardCombination.cbTripleOfPair,
        TCardCombination.cbFourOfThree, TCardCombination.cbTriplesOfWing
    };

    // 解析字符串列表strList从start开始到结尾是否为一个牌列表数组
    // 若是则返回这个牌列表数组，否则返回空列表数组
    public static TCardNo[] stringListToCardNoArray(this List<string> strList, int startIdx)
    {
        // A negative startIdx, or one at or past the end, gives an empty array. Any non-numeric
        // element makes int.Parse throw.
        int count = strList.Count - startIdx;

        if (count > 0 && startIdx >= 0)
        {
            TCardNo[] cards = new TCardNo[count];
            for (int i = startIdx; i < strList.Count; i++)
            {
                cards[i - startIdx] = (TCardNo)int.Parse(strList[i]);
            }

            return cards;
        }

        return new TCardNo[0];
    }

    /// <summary>
    /// Appends one decimal string per card. A null list or a null array adds nothing.
    /// </summary>
    public static void appendCardNosToArray(List<string> strList, TCardNo[] cards)
    {
        if (cards != null && strList != null)
        {
            foreach (TCardNo cardNo in cards)
            {
                strList.Add(((int)cardNo).ToString());
            }
        }
    }

    //得到一个CardNo[]，用“;”分割
    public static TCardNo[] stringToCardNoArray(this string str)
    {
        // "0" is treated like an empty string and gives no cards. StringSplitOptions.None keeps
        // empty pieces, so input like "3;;5" makes int.Parse throw.
        if (str != null && str != string.Empty && str != "0")
        {
            string[] cardsNo = str.Split(GameImport.csCardsSeparators, StringSplitOptions.None);
            TCardNo[] cards = new TCardNo[cardsNo.Length];
            for (int i = 0; i < cardsNo.Length; i++)
            {
                cards[i] = (TCardNo)int.Parse(cardsNo[i]);
            }
            return cards;
        }

        return new TCardNo[0];
    }

    // 把TCardNo[]转换为字符串
    public static string cardNoArrayToString(TCardNo[] cards)
    {
        // For example, [3, 17, 40] becomes "3;17;40": the separator goes only between items.
        string strData = string.Empty;
        if (cards != null)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                int cardNo = (int)cards[i];
                strData += cardNo.ToString();
                if (i < (cards.Length - 1))
                {
                    strData += GameImport.csCardsSeparator;
                }
            }
        }
        return strData;
    }

    /// <summary>
    /// 把字符串逐字符解析为TSSZUCardNo列表，'S'后跟的两个字符表示一个连续区间
    /// </summary>
    /// <param name="str">牌点字符串</param>
    /// <returns></returns>
    private static List<TSSZUCardNo> strToUCardNoArray(string str)
    {
        if (str == null || str == string.Empty)
        {
            return new List<TSSZUCardNo>();
        }

        int i = 0;
        int size = str.Length;
        var Result=new List<TSSZUCardNo>();
        while (i < size)
        {
            char ch = str[i++];
            if (ch == 'S')
            {
                // 'S' uses the next two characters as range bounds. If the string ends before both
                // are present, indexing throws IndexOutOfRangeException.
                char left = str[i++];
                char right = str[i++];
                TSSZUCardNo lo = AiCommon.charToUCardNo(left);
                TSSZUCardNo hi = AiCommon.charToUCardNo(right);

                // Bounds are swapped when reversed, so both orders of the two characters expand to
                // the same range.
                if (hi < lo)
                {
                    TSSZUCardNo temp = lo;
                    lo = hi;
                    hi = temp;
                }
                // The range includes both ends, and each rank from lo to hi is added once.
                for (TSSZUCardNo j = lo; j <= hi; j++)
                {
                    Result.Add(j);
                }
            }
            else
            {
                Result.Add(AiCommon.charToUCardNo(ch));
            }
        }
        return Result;
    }

    //("b34fdsd23fdsdfa"+"|"+"b34fdsd23fdsdfa";)将全局通配或高级通配字符串转换为列表
    public static void strToUCardSetArray(string strUCards, List<List<TSSZUCardNo>> validUCards)
    {
        if (strUCards != null && strUCards != string.Empty && strUCards != "0")
        {
            char[] arg1 = new char[] { '|' };
            // Each '|'-separated piece becomes one set, and an empty piece adds an empty set.
            // validUCards must not be null.
            string[] str = strUCards.Split(arg1, StringSplitOptions.None);
            foreach (string s in str)
            {
                validUCards.Add(strToUCardNoArray(s));
            }
        }
    }

    public static TCardCombination stringToCombination(string str)
    {
        // Non-numeric input throws. A number outside the array range gives cbUnknown.
        int index = int.Parse(str);

        if (index >= 0 && index < GameImport.csCardCombs.Length)
            return GameImport.csCardCombs[index];
        else
            return TCardCombination.cbUnknown;
    }

    public static int combinationToInt(TCardCombination comb)
    {
        // Returns the bit position i for which comb equals 1 << i; for example, a value of 8 gives
        // 3. A value that is not one of the 16 single bits returns 14.
        int result = 14;
        for (int i = 0; i < 16; i++)
        {
            if (comb == (TCardCombination)(1 << i))
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 根据参数中的座位号，确定在桌面上的位置
    /// </summary>
    /// <param name="seatIdx">座位号，从0开始</param>
    /// <param name="selfSeatIdx">自己的座位号</param>
    /// <returns>桌面上的视角</returns>
    public static TSeatType getSeatTypeBySeatIdx(int seatIdx, int selfSeatIdx)
    {
        // 视角的确定，原则是自己固定为底角，对家固定为顶角
        int diffValue = 10000 * TOnlineGameInfos.instance().minPlayerCount - (seatIdx - selfSeatIdx);
        // C# % keeps the sign of the dividend, so the large multiple keeps the dividend
        // non-negative. Example with 4 players, self 1 and seat 2: 40000 − 1 = 39999, and 39999 %
        // 4 = 3. Your own seat always maps to 0.
        int stIndex = diffValue % TOnlineGameInfos.instance().minPlayerCount;
        return (TSeatType)stIndex;
    }

    /// <summary>
    /// 反向的函数
    /// </summary>
    public static int getMapSeatIdx(this int selfSeatIdx, TSeatType st)
    {
        // Tries each seat until one maps to st. If none does, it returns 0.
        for (int i = 0; i < TOnlineGameInfos.instance().minPlayerCount; ++i)
        {
            TSeatType stType = GameImport.getSeatTypeBySeatIdx(i, selfSeatIdx);
            if (stType == st) return i;
        }
        return 0;
    }

    /// <summary>
    /// 获取下一个座位号
    /// </summary>
    /// <param name="curSeatIndex">当前座位号</param>
    public static int getNextSeatIndex(int curSeatIndex)
    {
        // The last seat wraps to 0: with 4 players, seat 3 is followed by seat 0.
        int newSeatIndex = (curSeatIndex + 1) % TOnlineGameInfos.instance().minPlayerCount;
        return newSeatIndex;
    }

    public static TLoginInfo getLoginInfo(string userName, string password)
    {
        TLoginInfo loginInfo = new TLoginInfo();
        loginInfo.userName = userName;
        loginInfo.password = password;
        return loginInfo;
    }

    // 获取在xz平面上的夹角
    public static float angleOfRightInXZ(Vector3 srcPos)
    {
        // y is zeroed to project onto the XZ plane. Vector3.Angle only returns 0–180, so a
        // negative z is mirrored to 360 − angle. For example, (0, 0, −1) gives 90 and then 270.
        srcPos.y = 0;
        float angle = Mathf.Abs(Vector3.Angle(srcPos, Vector3.right));
        if (srcPos.z < 0)
        {
            angle = 360.0f - angle;
        }
        return angle;
    }

    // 根据动画索引器获取动画Clip
    public static AnimationClip getAnimationClipByIndex(Animation ant, int index)
    {
        if (ant != null && index >= 0)
        {
            // An index at or past the clip count returns null before enumeration starts. Otherwise
            // the index counts states in enumeration order.
            if (index >= ant.GetClipCount())
                return null;
            int i = 0;
            foreach (AnimationState anCurCar in ant)
            {
                if (i == index)
                    return anCurCar.clip;
                ++i;
            }
        }
        return null;
    }

    public static Vector3 strDataToVector3(string strData, char[] separators)
    {
        Vector3 refData = Vector3.zero;
        if (!string.IsNullOrEmpty(strData) && separators != null)
        {
            // Only the first three pieces are used, as x, y and z. Pieces that fail to parse, or
            // are missing, stay 0. Invariant culture makes '.' the decimal mark on every locale.
            string[] strAngles = strData.Split(separators);
            if (strAngles != null)
            {
                for (int i = 0; i < strAngles.Length && i < 3; ++i)
                {
                    string strVal = strAngles[i].Trim();
                    float f = 0.0f;
                    if (float.TryParse(strVal, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out f))
                    {
                        refData[i] = f;
                    }
                }
            }
        }
        return refData;
    }
}
