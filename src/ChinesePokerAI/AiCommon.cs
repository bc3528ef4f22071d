/*
 * Card-rule helpers for the AI. They convert between card numbers (TCardNo) and ranks
 * (TSSZUCardNo), count ranks into a byte histogram, and sort a card set into a TCardCombination.
 * They also decide whether one play beats another and list every legal lead or follow. Most
 * analysis runs on the per-rank count array from counTPDKUCardNos, indexed by the rank's integer
 * value. Candidate plays come back as TUCardsInfo records of ranks, and toCardNos turns a rank
 * list back into concrete cards from a hand. findStraightOfType edits a count array in place and
 * restores it, and isHaveStraightOf works on a clone, so one histogram can be reused across
 * searches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ChinesePokerAI
{
	// 为了避免与 UnityEngine 中某些类重名，这里所有的类名在 name 前加前缀 T 以做区别

	internal class AiCommon
	{
		/// <summary>
		/// Orders cards from high to low. The key is rank * 64 + card number, and the result is
		/// key(y) - key(x), so the larger key sorts first. Rank decides first because every valid
		/// card number is below the table's 55 entries, well under 64. Among equal ranks the higher
		/// card number comes first.
		/// </summary>
		public class TCardNoComparer : IComparer<TCardNo>
		{
			public int Compare(TCardNo x, TCardNo y)
			{
				TSSZUCardNo realValueX = cardNoToUCardNo[(int)x];
				TSSZUCardNo realValueY = cardNoToUCardNo[(int)y];
				const int bit = 0x40;
				return ((int)realValueY) * bit + (int)y - (((int)realValueX) * bit + (int)x);
			}
		}


		/// <summary>
		/// Rank of each card number. Index 0 is ucError; 1-13, 14-26, 27-39 and 40-52 are four runs
		/// of A, 2 ... K; 53 and 54 are ucY and ucZ. Any card number outside 0-54 makes the lookup
		/// throw.
		/// </summary>
		public static readonly TSSZUCardNo[] cardNoToUCardNo = {
			TSSZUCardNo.ucError, TSSZUCardNo.ucA, TSSZUCardNo.uc2, TSSZUCardNo.uc3, TSSZUCardNo.uc4, TSSZUCardNo.uc5, TSSZUCardNo.uc6
			, TSSZUCardNo.uc7, TSSZUCardNo.uc8, TSSZUCardNo.uc9, TSSZUCardNo.ucT, TSSZUCardNo.ucJ, TSSZUCardNo.ucQ, TSSZUCardNo.ucK
			, TSSZUCardNo.ucA, TSSZUCardNo.uc2, TSSZUCardNo.uc3, TSSZUCardNo.uc4, TSSZUCardNo.uc5, TSSZUCardNo.uc6
			, TSSZUCardNo.uc7, TSSZUCardNo.uc8, TSSZUCardNo.uc9, TSSZUCardNo.ucT, TSSZUCardNo.ucJ, TSSZUCardNo.ucQ, TSSZUCardNo.ucK
			, TSSZUCardNo.ucA, TSSZUCardNo.uc2, TSSZUCardNo.uc3, TSSZUCardNo.uc4, TSSZUCardNo.uc5, TSSZUCardNo.uc6
			, TSSZUCardNo.uc7, TSSZUCardNo.uc8, TSSZUCardNo.uc9, TSSZUCardNo.ucT, TSSZUCardNo.ucJ, TSSZUCardNo.ucQ, TSSZUCardNo.ucK
			, TSSZUCardNo.ucA, TSSZUCardNo.uc2, TSSZUCardNo.uc3, TSSZUCardNo.uc4, TSSZUCardNo.uc5, TSSZUCardNo.uc6
			, TSSZUCardNo.uc7, TSSZUCardNo.uc8, TSSZUCardNo.uc9, TSSZUCardNo.ucT, TSSZUCardNo.ucJ, TSSZUCardNo.ucQ, TSSZUCardNo.ucK
			, TSSZUCardNo.ucY, TSSZUCardNo.ucZ };

		/// <summary>
		/// Display character for each rank, indexed by the rank's integer value. By this order,
		/// indices 2 through 13 are '3' through 'A', the only range the run searches below look at.
		/// </summary>
		public static readonly char[] ucardNoToChar = {
			'*', '2', '3', '4', '5', '6', '7'
			, '8', '9', 'T', 'J', 'Q', 'K', 'A'
			, 'Y', 'Z'};


		// 返回数组的可读字符串描述信息。
		public static string arrayToString<T>(IList<T> array)
		{
			// Builds "[a,b,c]" from each element's ToString, with commas only between elements. An
			// empty list gives "[]".
			string result = "[";
			int len = array.Count;
			for (int i = 0; i < len; i++)
			{
				result += array[i];
				if (i + 1 < len) result += ',';
			}
			result += ']';

			return result;
		}


		public static TSSZUCardNo charToUCardNo(char ucardChar)
		{
			// Inverse of ucardNoToChar for rank characters. Any other character, including '*' and
			// lowercase letters, yields ucError.
			switch (ucardChar)
			{
				case '3': return TSSZUCardNo.uc3;
				case '4': return TSSZUCardNo.uc4;
				case '5': return TSSZUCardNo.uc5;
				case '6': return TSSZUCardNo.uc6;
				case '7': return TSSZUCardNo.uc7;
				case '8': return TSSZUCardNo.uc8;
				case '9': return TSSZUCardNo.uc9;
				case 'T': return TSSZUCardNo.ucT;
				case 'Q': return TSSZUCardNo.ucQ;
				case 'A': return TSSZUCardNo.ucA;
				case '2': return TSSZUCardNo.uc2;
				case 'J': return TSSZUCardNo.ucJ;
				case 'K': return TSSZUCardNo.ucK;
				case 'Y': return TSSZUCardNo.ucY;
				case 'Z': return TSSZUCardNo.ucZ;
			}
			return TSSZUCardNo.ucError;
		}


		public static void shuffleOnce<T>(IList<T> array, System.Random rnd)
		{
			int len = array.Count;
			// Forward Fisher-Yates: position i swaps with a uniformly chosen j in [i, len),
			// because Random.Next excludes its upper bound. The last position needs no pass, and
			// lists of 0 or 1 element stay unchanged.
			for (int i = 0; i < len - 1; i++)
			{
				int j = rnd.Next(i, len);
				T temp = array[i];
				array[i] = array[j];
				array[j] = temp;
			}
		}


		// 对扑克牌按大小排序。（在本 ai 例子中，大小顺序是先按牌值大小后按花色大小）。
		public static void sortCards(List<TCardNo> cards)
		{
			// Sorts in place with the highest rank first (see TCardNoComparer).
			cards.Sort(new TCardNoComparer());
		}

		public static int indexOf(TCardNo[] cards, TCardNo card)
		{
			// Linear search that returns the first matching position, or -1.
			for (int i = 0, len = cards.Length; i < len; i++)
			{
				if (cards[i] == card) return i;
			}
			return -1;
		}

		// 使用 card 参数需要跟 cards 中的数据都在同一个花色体系下
		public static int indexOf(TCardNo[] cards, TSSZUCardNo card)
		{
			// Matches by rank, so when two cards share a rank the earlier one is found.
			// toCardNosWithTempCards relies on this and on overwriting the slots it has used.
			for (int i = 0, len = cards.Length; i < len; i++)
			{
				if (cardNoToUCardNo[(int)cards[i]] == card) return i;
			}
			return -1;
		}

		public static int indexOf(TSSZUCardNo[] cards, TSSZUCardNo card)
		{
			for (int i = 0, len = cards.Length; i < len; i++)
			{
				if (cards[i] == card) return i;
			}
			return -1;
		}

		public static void toUCardNos(TCardNo[] cradNos, TSSZUCardNo[] ucardNos)
		{
			// Writes into a caller-supplied array, which must be at least as long as cradNos. Any
			// extra slots are left untouched.
			for (int i = 0, max = cradNos.Length; i < max; i++)
			{
				ucardNos[i] = cardNoToUCardNo[(int)cradNos[i]];
			}
		}

		public static TSSZUCardNo[] toUCardNos(TCardNo[] cradNos)
		{
			TSSZUCardNo[] ucardNos = new TSSZUCardNo[cradNos.Length];
			toUCardNos(cradNos, ucardNos);
			return ucardNos;
		}

		public static TCardNo[] toCardNos(TSSZUCardNo[] ucards, TCardNo[] fromHandCards)
		{
			// Works on a copy so the crBack marks written while matching never reach the caller's
			// hand.
			TCardNo[] tempFromHandCards = (TCardNo[])fromHandCards.Clone();
			return toCardNosWithTempCards(ucards, tempFromHandCards);
		}

        /**
         * 该方法会破坏 tempFromHandCards 的内容，基本功能与 toCardNos 相同，只是传入的是可被破坏的手牌列表。
         * 这么做有利于提交操作的效率。
         */
		public static TCardNo[] toCardNosWithTempCards(TSSZUCardNo[] ucards, TCardNo[] tempFromHandCards)
		{
			// For each requested rank, takes the first unused hand card of that rank and
			// overwrites its slot with crBack, so a rank asked for twice uses two different cards.
			// Example: hand [c1 (A), c2 (A), c3 (5)] with ucards [A, A] returns [c1, c2] and
			// leaves [crBack, crBack, c3].
			TCardNo[] cradNos = new TCardNo[ucards.Length];

			for (int i = 0; i < cradNos.Length; i++)
			{
				int j = indexOf(tempFromHandCards, ucards[i]);
				if (j >= 0)
				{
					cradNos[i] = tempFromHandCards[j];
					tempFromHandCards[j] = TCardNo.crBack;
				}
				else
				{
					// At the first rank that cannot be supplied, that entry of ucards itself is
					// set to ucError and the call returns null. Cards taken before that point stay
					// marked in tempFromHandCards.
					ucards[i] = TSSZUCardNo.ucError;
					return null;
				}
			}

			return cradNos;
		}

		public static void counTPDKUCardNos(TSSZUCardNo[] ucZadNos, byte[] ucardNoCounts, bool isInitCounts)
		{
			int count;
			// With isInitCounts false the new counts are added to the existing totals, so several
			// card lists can build up one histogram.
			if (isInitCounts)
			{
				count = ucardNoCounts.Length;
				for (int i = 0; i < count; i++)
				{
					ucardNoCounts[i] = 0;
				}
			}
			count = ucZadNos.Length;
			for (int i = 0; i < count; i++)
			{
				// The rank's integer value is the index, so the array must hold at least (int)ucZ
				// + 1 slots.
				++ucardNoCounts[(int)ucZadNos[i]];
			}
		}

		public static void counTPDKUCardNos(IList<TCardNo> cradNos, byte[] ucardNoCounts, bool isInitCounts)
		{
			int count;
			if (isInitCounts)
			{
				count = ucardNoCounts.Length;
				for (int i = 0; i < count; i++)
				{
					ucardNoCounts[i] = 0;
				}
			}
			count = cradNos.Count;
			for (int i = 0; i < count; i++)
			{
				// Card numbers are mapped to ranks first; the histogram is indexed by rank, never
				// by card number.
				++ucardNoCounts[(int)cardNoToUCardNo[(int)cradNos[i]]];
			}
		}

        public static byte[] counTPDKUCardNos(TSSZUCardNo[] ucZadNos)
        {
            // Sized so every rank up to ucZ has a slot. A new array is already zeroed, so no
            // initialisation pass is needed.
            byte[] ucardNoCounts = new byte[(int)TSSZUCardNo.ucZ + 1];

            counTPDKUCardNos(ucZadNos, ucardNoCounts, false);

            return ucardNoCounts;
        }


		//统计扑克牌数量，将统计结果存在 ucardNoCounts 中。
		public static byte[] counTPDKUCardNos(TCardNo[] cradNos)
		{
			return counTPDKUCardNos(toUCardNos(cradNos));
		}

		public static string toString(TSSZUCardNo[] ucardNos)
		{
			// One character per card in input order; for example ranks [uc3, ucT, ucA] give "3TA".
			int cardCount = ucardNos.Length;
			char[] chars = new char[cardCount];
			for (int i = 0; i < cardCount; i++)
			{
				chars[i] = ucardNoToChar[(int)ucardNos[i]];
			}

			return new string(chars);
		}

		public static string toString(TCardNo[] cardNos)
		{
			return toString(toUCardNos(cardNos));
		}

		public static TSSZUCardNo[] toUCardNos(string ucardChars)
		{
			// Unknown characters become ucError entries instead of being skipped, so the result
			// always has the input's length.
			int cardCount = ucardChars.Length;
			TSSZUCardNo[] ucards = new TSSZUCardNo[cardCount];
			for (int i = 0; i < cardCount; i++)
			{
				ucards[i] = charToUCardNo(ucardChars[i]);
			}

			return ucards;
		}


        public static bool delHandCards(List<TCardNo> handCards, TCardNo[] delCards) 
        {
            // Removes delCards in two passes. First the first occurrence of each card is
            // overwritten with crBack; then the remaining cards move forward in their original
            // order and the tail is cut off. Returns true only when exactly delCards.Length cards
            // are gone. Example: a 5-card hand with 2 cards both present leaves 3 and returns
            // true. If one is absent, the other is still removed, 4 remain, and the result is
            // false.
            int i, j;
            int count;

            int delcount = delCards.Length;
            for (i = 0; i < delcount; i++)
            {
                // A card listed twice in delCards is matched only once, because its first match is
                // already crBack, so the final count check fails.
                j = handCards.IndexOf(delCards[i]);
                if (j >= 0)
                {
                    handCards[j] = TCardNo.crBack;
                }
            }

            count = handCards.Count;
            int nExpectedCount = 0;
            for (i = 0; i < count; i++)
            {
                // Any crBack already present in the hand is dropped here too, and it counts toward
                // the returned comparison.
                if (handCards[i] != TCardNo.crBack)
                {
                    handCards[nExpectedCount] = handCards[i];
                    nExpectedCount++;
                }
            }

            int nExpectedCount2 = nExpectedCount;

            handCards.RemoveRange(nExpectedCount2, count - nExpectedCount2);

            return nExpectedCount2 == count - delcount;
        }

		public static void getCardsInfo(TCardNo[] cards, out TCardCombination type, out TSSZUCardNo mainUCard)
		{
			// Builds the rank histogram, then reports the first combination type whose shape fits.
			// A set that fits nothing gives cbUnknown with ucError.
			int count = cards.Length;
			TSSZUCardNo[] ucards = toUCardNos(cards);
			byte[] counts = counTPDKUCardNos(ucards);

			getCardsInfo(counts, count, out type, out mainUCard);
		}

		public static bool isCanFollow(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardCombination followType, TSSZUCardNo mainUCard, int cardsCount, byte[] try_counts, out TCardCombination out_try_type, out TSSZUCardNo out_try_mainUCard)
		{
			// The outs default to the follower's own classification and change only when the cards
			// are reread as the leader's type.
			out_try_type = followType;
			out_try_mainUCard = mainUCard;

			// Bombs and rockets skip the card-count test. They beat any lead that is neither bomb
			// nor rocket; otherwise main ranks are compared. A rocket's main rank is ucZ, so it
			// beats bombs with a lower main rank, and such a bomb cannot beat a rocket.
			if (followType == TCardCombination.cbBomb || followType == TCardCombination.cbRocket)
			{
				return !(lastPlayCardsType == TCardCombination.cbBomb || lastPlayCardsType == TCardCombination.cbRocket) || mainUCard > lastPlayCardsMainUCard;
			}
			// Every other follow must use exactly as many cards as the lead.
			if (lastPlayCardsCount != cardsCount)
				return false;
			if (followType == lastPlayCardsType)
			{
				return mainUCard > lastPlayCardsMainUCard;
			}
			else if (try_counts != null)
			{
				// Same count but a different type: classification stops at the first matching bit,
				// so the cards may also fit the leader's shape. Example: 33334444 fits both
				// cbFourOfTowPair and cbTriplesOfSingle. If it was filed as one and the leader
				// played the other, this retry compares it as the leader's type.
				if (matchCardsInfo(lastPlayCardsType, try_counts, cardsCount, out out_try_mainUCard))
				{
					out_try_type = lastPlayCardsType;
					return out_try_mainUCard > lastPlayCardsMainUCard;
				}
				// The failed match may have overwritten the out rank, so both outs are reset to
				// the original classification.
				out_try_type = followType;
				out_try_mainUCard = mainUCard;
				return false;
			}
			return false;
		}

		public static bool isCanFollow(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardCombination followType, TSSZUCardNo mainUCard, int cardsCount)
		{
			// No histogram is passed, so no reclassification happens. The out values land in this
			// method's own parameters and are discarded.
			return isCanFollow(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, followType, mainUCard, cardsCount, null, out followType, out mainUCard);
		}

		public static bool isCanFollow(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardNo[] cards, out TCardCombination type, out TSSZUCardNo mainUCard)
		{
			// Classifies the cards, then passes the same histogram on so the comparison can retry
			// them as the leader's type. type and mainUCard return whichever classification was
			// finally used.
			int count = cards.Length;
			TSSZUCardNo[] ucards = toUCardNos(cards);
			byte[] try_counts = counTPDKUCardNos(ucards);

			getCardsInfo(try_counts, count, out type, out mainUCard);

			return isCanFollow(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, type, mainUCard, count, try_counts, out type, out mainUCard);
		}


		private static void getCardsInfo(byte[] counts, int count, out TCardCombination type, out TSSZUCardNo mainUCard)
		{
			// Tries the single-bit values 1 << 0 through 1 << 15 in ascending order and keeps the
			// first that matchCardsInfo accepts. For ambiguous sets, bit order decides the
			// reported type.
			for (int ii = 0; ii < 16; ii++)
			{
				TCardCombination testType = (TCardCombination)(1 << ii);
				if (matchCardsInfo(testType, counts, count, out mainUCard))
				{
					type = testType;
					return;
				}
			}
			type = TCardCombination.cbUnknown;
			mainUCard = TSSZUCardNo.ucError;
		}

		private static bool matchCardsInfo(TCardCombination testType, byte[] counts, int count, out TSSZUCardNo mainUCard)
		{
			// Each case checks the total card count first and then the shape on the histogram.
			// mainUCard is the rank that decides comparisons, or ucError on no match; cbRocket
			// sets ucZ before it checks.
			mainUCard = TSSZUCardNo.ucError;
			TCardCombination type = testType;
			switch (type)
			{
				case TCardCombination.cbSingle:		// 单牌
					{
						// With a count of 1, the single rank present is both the match and the
						// main rank.
						return count == 1 && isHaveStraight(counts, 1, 1, out mainUCard);
					}
				case TCardCombination.cbPair:		// 对牌
					{
						return count == 2 && isHaveStraight(counts, 2, 1, out mainUCard);
					}
				case TCardCombination.cbTriple:		// 三条
					{
						return count == 3 && isHaveStraight(counts, 3, 1, out mainUCard);
					}
				case TCardCombination.cbBomb:		// 炸弹
					{
						return count == 4 && isHaveStraight(counts, 4, 1, out mainUCard);
					}
				case TCardCombination.cbRocket:		// 火箭
					{
						mainUCard = TSSZUCardNo.ucZ;
						// Exactly one card each of ucY and ucZ.
						return count == 2 && counts[(int)TSSZUCardNo.ucY] == 1 && counts[(int)TSSZUCardNo.ucZ] == 1;
					}

				case TCardCombination.cbStraight:	// 顺子
					{
						// count consecutive ranks with one card each. Because the run uses all
						// count cards, no rank can repeat. Example: 34567 gives main rank 7.
						return count >= 5 && isHaveStraight(counts, 1, count, out mainUCard);
					}
				case TCardCombination.cbChopsticks:	// 筷子
					{
						// count/2 consecutive pairs. Example: 334455 has count 6, a run of length
						// 3 and main rank 5.
						return count >= 4 && (count % 2) == 0 && isHaveStraight(counts, 2, count / 2, out mainUCard);
					}
				case TCardCombination.cbTriples:	// 三顺
					{
						return count >= 6 && (count % 3) == 0 && isHaveStraight(counts, 3, count / 3, out mainUCard);
					}
				case TCardCombination.cbTripleOfSingle:	// 三带单
					{
						// Any rank with at least three cards plus one more card; four of a kind
						// also passes this test.
						return count == 4 && isHaveStraight(counts, 3, 1, out mainUCard);
					}
				case TCardCombination.cbTripleOfPair:	// 三带对
					{
						return count == 5 && isHaveStraightOf(counts, 3, 1, 2, 1, out mainUCard);
					}
				case TCardCombination.cbFourOfTowSingle:// 四带二
					{
						// A rank with four cards plus two more cards of any rank.
						return count == 6 && isHaveStraight(counts, 4, 1, out mainUCard);
					}
				case TCardCombination.cbFourOfTowPair:	// 四带俩对
					{
						return count == 8 && isHaveStraightOf(counts, 4, 1, 2, 2, out mainUCard);
					}
				case TCardCombination.cbTriplesOfSingle:// 三顺带单
					{
						// count/4 consecutive triples, one extra card each; the extra cards are
						// not checked. Example: 33344456 has count 8, triples on 3-4, main rank 4.
						return count >= 8 && (count % 4) == 0 && isHaveStraight(counts, 3, count / 4, out mainUCard);
					}
				case TCardCombination.cbTriplesOfPair:	// 三顺带对
					{
						// count/5 consecutive triples with one pair each; for example 10 cards
						// need two triples and two pairs.
						return count >= 10 && (count % 5) == 0 && isHaveStraightOf(counts, 3, count / 5, 2, 1, out mainUCard);
					}
			}

			return false;
		}

		// ofMinRepeatCount	飞的牌的重复张数
		// ofCount	飞的牌的组数
		private static bool isHaveStraightOf(byte[] counts, int minRepeatCount, int minStraightLength, int ofMinRepeatCount, int ofCount, out TSSZUCardNo mainUCard)
		{
			// ofCount becomes the total number of attached groups: ofCount for each rank of the
			// run.
			ofCount *= minStraightLength;
			mainUCard = TSSZUCardNo.ucError;
			byte[] tryCounts = (byte[])counts.Clone();
			// For triples carrying pairs, a rank with four cards is taken whole as two pairs while
			// at least two pairs are still needed, highest such rank first. Example: 333444 7777
			// as cbTriplesOfPair gives ofCount 2; the 7s are zeroed and count as both pairs,
			// leaving the 3-4 run to find.
			if (minRepeatCount == 3 && ofMinRepeatCount == 2)
			{
				TSSZUCardNo bombUCardNo;
				while (ofCount >= 2 && isHaveStraight(tryCounts, 4, 1, out bombUCardNo))
				{
					tryCounts[(int)bombUCardNo] = 0;
					ofCount -= 2;
				}
			}
			TSSZUCardNo straightUCardNo;
			// The run is removed from the clone before attachments are sought, so its cards cannot
			// double as pairs or singles.
			if (!isHaveStraight(tryCounts, minRepeatCount, minStraightLength, true, out straightUCardNo))
				return false;
			TSSZUCardNo tempUCardNo;
			// Each group comes from the highest rank that still holds ofMinRepeatCount cards and
			// is removed, so one rank with four cards can supply two pairs.
			for (int i = 0; i < ofCount; i++)
			{
				if (!isHaveStraight(tryCounts, ofMinRepeatCount, 1, true, out tempUCardNo))
					return false;
			}

			// The reported rank is the top of the run, never an attached group.
			mainUCard = straightUCardNo;
			return true;
		}

		// minRepeatCount	表示至少要有几张同牌才是有效的。（出牌有组合时的每一组中的同牌都必须远大等于 minRepeatCount 的张数）
		// minStraightLength	表示至少要有几个顺子长度才是有效的。

		private static bool isHaveStraight(byte[] counts, int minRepeatCount, int minStraightLength, out TSSZUCardNo mainUCard)
		{
			return isHaveStraight(counts, minRepeatCount, minStraightLength, false, out mainUCard);
		}

		private static bool isHaveStraight(byte[] counts, int minRepeatCount, int minStraightLength, bool isDelMatched, out TSSZUCardNo mainUCard)
		{
			int i;
			// Single group: scans from the highest index down and takes the first rank with enough
			// cards, which may be ucY or ucZ. With isDelMatched set, that many cards are
			// subtracted from it.
			if (minStraightLength == 1)
			{
				for (i = counts.Length - 1; i >= 0; i--)
				{
					if (counts[i] >= minRepeatCount)
					{
						if (isDelMatched)
						{
							counts[i] -= (byte)minRepeatCount;
						}
						mainUCard = (TSSZUCardNo)i;
						return true;
					}
				}

				mainUCard = TSSZUCardNo.ucError;
				return false;
			}

			// Runs only cover indices 2 through 13, so 2, ucY and ucZ never join one.
			i = 2;
			while (i <= 13)
			{
				if (counts[i] < minRepeatCount)
				{
					i++;
					continue;
				}

				// begin marks the first rank of a maximal run; the inner loop leaves i one past
				// the run's last rank.
				int begin = i++;

				// search from i
				while (i <= 13 && counts[i] >= minRepeatCount)
				{
					++i;
				}

				int limited = i - begin;
				// The lowest run that is long enough wins. mainUCard is the top of the whole run
				// even when it is longer than needed; for example singles on 3 through 8 with
				// length 5 give main rank 8.
				if (limited >= minStraightLength)
				{
					mainUCard = (TSSZUCardNo)(i - 1);
					if (isDelMatched)
					{
						for (int j = 0; j < minStraightLength; j++)
						{
							// Deletion takes the top minStraightLength ranks of the run, matching
							// mainUCard; in that example ranks 4 through 8 each lose one card.
							counts[(begin + limited) - minStraightLength + j] -= (byte)minRepeatCount;
						}
					}
					return true;
				}
			}

			mainUCard = TSSZUCardNo.ucError;
			return false;
		}

		public static List<TUCardsInfo> getAllCanPlayCards(TCardNo[] handCards) {
			// -1 has every bit set, so no combination type is filtered out.
			return getAllCanPlayCards(handCards, -1);
		}

		public static List<TUCardsInfo> getAllCanFollowPlayCards(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardNo[] handCards) {
			return getAllCanFollowPlayCards(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, handCards, -1);
		}

        /// <summary>
        /// 获得限定范围 allowedCombinationSet 中的所有可能出的牌列表。
        /// </summary>
        /// <param name="handCards">所持有的全部手牌。</param>
        /// <param name="allowedCombinationSet">TCardCombination 按位组合相加的值。指定本次计算所被允许的牌型限定范围。</param>
        /// <returns>返回限定范围 allowedCombinationSet 中的所有可能出的牌列表。</returns>
        public static List<TUCardsInfo> getAllCanPlayCards(TCardNo[] handCards, int allowedCombinationSet)
		{
			// Builds one histogram. For each single-bit type inside allowedCombinationSet it
			// appends every shape the hand can form; bit values that getCanPlayCardsByType has no
			// case for add nothing.
			TSSZUCardNo[] ucards = toUCardNos(handCards);
			byte[] counts = counTPDKUCardNos(ucards);
			int count = ucards.Length;

			List<TUCardsInfo> result = new List<TUCardsInfo>();

			// 分门别类地走完所有的牌型。
			for (int ii = 0; ii < 16; ii++)
			{
				TCardCombination testType = (TCardCombination)(1 << ii);

				if ((testType & (TCardCombination)allowedCombinationSet) != 0) 
				{
					getCanPlayCardsByType(testType, counts, count, result);
				}
			}

			return result;
		}

        /// <summary>
        /// 获得某场景下限定范围 allowedCombinationSet 中的所有可能出的牌列表。
        /// </summary>
        /// <param name="lastPlayCardsType">需要去压过的牌型。</param>
        /// <param name="lastPlayCardsMainUCard">需要去压过的牌中的主牌。</param>
        /// <param name="lastPlayCardsCount">需要去压过的牌的数量。</param>
        /// <param name="handCards">所持有的全部手牌。</param>
        /// <param name="allowedCombinationSet">TCardCombination 按位组合相加的值。指定本次计算所被允许的牌型限定范围。</param>
        /// <returns>返回某场景下限定范围 allowedCombinationSet 中的所有可能出的牌列表。</returns>
        public static List<TUCardsInfo> getAllCanFollowPlayCards(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardNo[] handCards, int allowedCombinationSet)
		{
			TSSZUCardNo[] ucards = toUCardNos(handCards);
			byte[] counts = counTPDKUCardNos(ucards);
			int count = ucards.Length;

			List<TUCardsInfo> result = new List<TUCardsInfo>();
			if ((lastPlayCardsType & (TCardCombination)allowedCombinationSet) != 0) 
			{
				// When the lead is a bomb, this lists only higher bombs. When the lead is a
				// rocket, findRocket finds none because the last main rank is ucZ.
				getCanPlayCardsByType(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, counts, count, result);
			}

			switch (lastPlayCardsType)
			{
				case TCardCombination.cbBomb:
					// 炸弹被王炸压制。
					if ((( TCardCombination.cbRocket ) & (TCardCombination)allowedCombinationSet) != 0) 
					{
						getCanPlayCardsByType(TCardCombination.cbRocket, counts, count, result);
					}
					break;
				case TCardCombination.cbRocket: break;
				default:
					// 其它所有牌型，均被炸弹和王炸压制。
					if ((TCardCombination.cbBomb & (TCardCombination)allowedCombinationSet) != 0) 
					{
						// Bombs are searched here with no rank limit, because any bomb beats a
						// lead of another type.
						getCanPlayCardsByType(TCardCombination.cbBomb, counts, count, result);
					}
					if ((TCardCombination.cbRocket & (TCardCombination)allowedCombinationSet) != 0) 
					{
						getCanPlayCardsByType(TCardCombination.cbRocket, counts, count, result);
					}
					break;
			}

			return result;
		}

		public static bool getIsHaveCanFollowPlayCards(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardNo[] handCards, int allowedCombinationSet)
		{
			// Runs the same search as getAllCanFollowPlayCards but only answers yes or no.
			TSSZUCardNo[] ucards = toUCardNos(handCards);
			byte[] counts = counTPDKUCardNos(ucards);
			
			return getIsHaveCanFollowPlayCards(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, counts, ucards.Length, allowedCombinationSet);
		}

		public static bool getIsHaveCanFollowPlayCards(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, byte[] handCounts, int cardCount, int allowedCombinationSet)
		{
			bool status = false;

			// Each check passes a null list so the helpers stop at their first hit. The same
			// handCounts serves every check, which depends on findStraightOfType restoring it.
			if ((lastPlayCardsType & (TCardCombination)allowedCombinationSet) != 0)
			{
				status = getIsHaveCanPlayCardsByType(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, handCounts, cardCount);
			}

			if (status) return status;

			switch (lastPlayCardsType)
			{
				case TCardCombination.cbBomb:
					// 炸弹被王炸压制。
					if ((( TCardCombination.cbRocket ) & (TCardCombination)allowedCombinationSet) != 0) 
					{
						status = getIsHaveCanPlayCardsByType(TCardCombination.cbRocket, handCounts, cardCount);
					}
					break;
				case TCardCombination.cbRocket: break;
				default:
					// 其它所有牌型，均被炸弹和王炸压制。
					if ((TCardCombination.cbBomb & (TCardCombination)allowedCombinationSet) != 0) 
					{
						status = getIsHaveCanPlayCardsByType(TCardCombination.cbBomb, handCounts, cardCount);
					}
					if (status) return status;

					if ((TCardCombination.cbRocket & (TCardCombination)allowedCombinationSet) != 0) 
					{
						status = getIsHaveCanPlayCardsByType(TCardCombination.cbRocket, handCounts, cardCount);
					}
					break;
			}

			return status;
		}

		// 通过具体的牌来分析信息。
		// counts 参与运算的单张出牌数值和种类统计。
		// count 参与运算的单张出牌总数。
		private static bool getCanPlayCardsByType(TCardCombination type, byte[] counts, int count, List<TUCardsInfo> resultList)
		{
			// ucError with count -1 means there is no previous play. findCountType and
			// findStraightOfType start just above ucError, and the length filters are skipped
			// because the count is not positive.
			return getCanPlayCardsByType(type, TSSZUCardNo.ucError, -1, counts, count, resultList);
		}

		// 通过具体最后出牌的种类来分析本牌。
		// counts 参与运算的单张出牌数值和种类统计。
		// count 参与运算的单张出牌总数。
		private static bool getIsHaveCanPlayCardsByType(TCardCombination type, TSSZUCardNo lastMainUCard, int lastPlayCardsCount, byte[] counts, int count)
		{
			return getCanPlayCardsByType(type, lastMainUCard, lastPlayCardsCount, counts, count, null);
		}

		// 检测是否存在某一类型的何种情况的牌。
		// counts 参与运算的单张出牌数值和种类统计。
		// count 参与运算的单张出牌总数。
		private static bool getIsHaveCanPlayCardsByType(TCardCombination type, byte[] counts, int count)
		{
			return getCanPlayCardsByType(type, TSSZUCardNo.ucError, -1, counts, count, null);
		}


		private static bool getCanPlayCardsByType(TCardCombination type, TSSZUCardNo lastMainUCard, int lastPlayCardsCount, byte[] counts, int count, List<TUCardsInfo> resultList)
		{
			// The arguments fix each shape: group size, shortest and longest run, cards per
			// attached group, and groups per run rank. For example, cbTriplesOfPair is triples in
			// runs of 2 to 16 ranks with one pair per rank, and cbFourOfTowSingle is one four with
			// two singles.
			switch (type)
			{
				case TCardCombination.cbSingle:
					{
						return findCountType(1, TCardCombination.cbSingle, lastMainUCard, counts, count, resultList);
					}
				case TCardCombination.cbPair:
					{
						return findCountType(2, TCardCombination.cbPair, lastMainUCard, counts, count, resultList);
					}
				case TCardCombination.cbTriple:
					{
						return findCountType(3, TCardCombination.cbTriple, lastMainUCard, counts, count, resultList);
					}
				case TCardCombination.cbBomb:
					{
						return findCountType(4, TCardCombination.cbBomb, lastMainUCard, counts, count, resultList);
					}
				case TCardCombination.cbRocket:
					{
						return findRocket(lastMainUCard, counts, count, resultList);
					}

				case TCardCombination.cbStraight:
					{
						return findStraightType(1, 5, TCardCombination.cbStraight, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbChopsticks:
					{
						// Pair runs start at 2 ranks (4 cards), matching the count test in
						// matchCardsInfo.
						return findStraightType(2, 2, TCardCombination.cbChopsticks, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbTriples:
					{
						return findStraightType(3, 2, TCardCombination.cbTriples, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbTripleOfSingle:
					{
						return findStraightOfType(3, 1, 1, 1, 1, TCardCombination.cbTripleOfSingle, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbTriplesOfSingle:
					{
						return findStraightOfType(3, 2, 16, 1, 1, TCardCombination.cbTriplesOfSingle, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbFourOfTowSingle:
					{
						return findStraightOfType(4, 1, 1, 1, 2, TCardCombination.cbFourOfTowSingle, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbTripleOfPair:
					{
						return findStraightOfType(3, 1, 1, 2, 1, TCardCombination.cbTripleOfPair, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbTriplesOfPair:
					{
						return findStraightOfType(3, 2, 16, 2, 1, TCardCombination.cbTriplesOfPair, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
				case TCardCombination.cbFourOfTowPair:
					{
						return findStraightOfType(4, 1, 1, 2, 2, TCardCombination.cbFourOfTowPair, lastMainUCard, lastPlayCardsCount, counts, count, resultList);
					}
			}

			return false;
		}

		// resultList 传 null 时表示只需要判断是否存在该牌型。
		public static bool findRocket(TSSZUCardNo lastMainUCard, byte[] counts, int count, List<TUCardsInfo> resultList)
		{
			// A lead whose main rank is ucZ, as a rocket's is, blocks this. The record stores
			// straightLength 2 and repeatCount 1 for the two distinct ranks.
			if (lastMainUCard < TSSZUCardNo.ucZ && counts[(int)TSSZUCardNo.ucY] >= 1 && counts[(int)TSSZUCardNo.ucZ] >= 1)
			{
				if (resultList != null) {
					TUCardsInfo newUCardsInfo = new TUCardsInfo();
					newUCardsInfo.type = TCardCombination.cbRocket;
					newUCardsInfo.mainUCard = TSSZUCardNo.ucZ;
					newUCardsInfo.straightLength = 2;
					newUCardsInfo.repeatCount = 1;

					resultList.Add(newUCardsInfo);
				}

				return true;
			}
			return false;
		}

		// resultList 传 null 时表示只需要判断是否存在该牌型。
		public static bool findCountType(int minRepeatCount, TCardCombination type, TSSZUCardNo lastMainUCard, byte[] counts, int count, List<TUCardsInfo> resultList)
		{
			bool result = false;
			// Adds one candidate per rank above lastMainUCard with at least minRepeatCount cards,
			// in ascending order and including ucY and ucZ. A rank with extra copies still yields
			// one entry. With resultList null it returns at the first such rank.
			for (int i = (int)lastMainUCard + 1; i < counts.Length; i++)
			{
				if (counts[i] >= minRepeatCount)
				{
					if (resultList != null) {
						TUCardsInfo newUCardsInfo = new TUCardsInfo();
						newUCardsInfo.type = type;
						newUCardsInfo.mainUCard = (TSSZUCardNo)i;
						newUCardsInfo.straightLength = 1;
						newUCardsInfo.repeatCount = (byte)minRepeatCount;

						resultList.Add(newUCardsInfo);
						result = true;
					} else {
						return true;
					}
				}
			}

			return result;
		}

		// resultList 传 null 时表示只需要判断是否存在该牌型。
		public static bool findStraightType(int repeatCount, int minStraightLength, TCardCombination type, TSSZUCardNo lastMaxMainUCard, int lastPlayCardsCount, byte[] counts, int count, List<TUCardsInfo> resultList)
		{
			bool result = false;

			int start = (int)TSSZUCardNo.uc3; // 2不能连成顺子
			int playCount = -1;
			// With no previous run, the whole range from 3 is searched. Otherwise playCount is the
			// previous length in ranks, and start is one rank above its lowest rank, so every
			// window of that length ends above the old main rank. Example: a lead of singles 5
			// through 9 gives playCount 5 and start = (int)uc9 - 5 + 2, the index of 6.
			if (lastMaxMainUCard > 0) 
			{
				playCount = lastPlayCardsCount / repeatCount; // 是个顺子的长度

				// 从上次出牌顺子的起点后一位开始找，这些数的顺子刚好能压住上次的出牌。
				start = (int)lastMaxMainUCard - playCount + 1 + 1;
			}

			while (start <= 13) 
			{
				if (counts[start] < repeatCount)
				{
					start++;
					continue;
				}

				// search from i
				// find start, begin, end.
				int begin = start++; // 一路跟着 start 推进。到最后 start = end + 1。

				while (start <= 13 && counts[start] >= repeatCount)
				{
					++start;
				}

				int maxStraightLength = start - begin; 
				// Tries every length from minStraightLength to the run's length and every window
				// of that length inside the run. With a previous play, only windows using exactly
				// lastPlayCardsCount cards survive. Example: singles on 3 through 8 with no lead
				// give 34567, 45678 and 345678.
				for (int possibleLen = minStraightLength; possibleLen <= maxStraightLength; possibleLen++)
				{
					if (lastPlayCardsCount > 0 && possibleLen * repeatCount != lastPlayCardsCount)
						continue;
					// end is the window's first rank; its main rank is its last, end + possibleLen
					// - 1.
					for (int end = begin; end <= begin + maxStraightLength - possibleLen; end++)
					{
						if (resultList != null) {
							TUCardsInfo newUCardsInfo = new TUCardsInfo();
							newUCardsInfo.type = type;
							newUCardsInfo.mainUCard = (TSSZUCardNo)(end + possibleLen - 1);
							newUCardsInfo.straightLength = (byte)possibleLen;
							newUCardsInfo.repeatCount = (byte)repeatCount;

							resultList.Add(newUCardsInfo);
							result = true;
						} else {
							return true;
						}
					} // for  // each means  每一种出法
				} // for // each max straight possibility //可能的最长顺子。
			} // while

			return result;
		}   

		/// <summary>
		/// Lists each rank once per full group of minRepeatCount cards, in ascending rank order, so
		/// equal ranks sit side by side. Example: 5 cards of rank 7 with minRepeatCount 2 add 7
		/// twice, and the leftover card is ignored.
		/// </summary>
		private static void findCountOfToUCardList(int minRepeatCount, byte[] counts, List<TSSZUCardNo> ucardList)
		{
			int count = counts.Length;

			for (int i = 0; i < count; ++i)
			{
				int countsi = counts[i];
				while(countsi >= minRepeatCount)
				{
					countsi -= minRepeatCount;
					ucardList.Add((TSSZUCardNo)i);
				}
			}
		}

		private static bool findStraightOfType(int minRepeatCount, int minStraightLength, int maxStraightLength, int ofMinRepeatCount, int ofCount, TCardCombination type, TSSZUCardNo lastMaxMainUCard, int lastPlayCardsCount, byte[] counts, int count, List<TUCardsInfo> resultList)
		{
			bool result = false;
			// A single-rank body starts just above the last main rank. For runs, the previous
			// length is lastPlayCardsCount divided by the cards per run rank, body plus
			// attachments, and start is one above its lowest rank. Example: a lead of 33344456
			// gives 8 / (3 + 1) = 2 ranks, main rank 4, and start = 4 - 2 + 2, the index of 4.
			int start = (int)lastMaxMainUCard + 1; 
			if (minStraightLength > 1) 
			{
				start = (lastMaxMainUCard > 0) ? (int)lastMaxMainUCard - lastPlayCardsCount / (minRepeatCount + ofCount * ofMinRepeatCount) + 1 + 1 : (int)TSSZUCardNo.uc3;
			}
			// Runs stop at index 13; a single-rank body may be any rank up to index 15.
			int finished = minStraightLength > 1 ? 13 : 15;

			List<TSSZUCardNo> ucardsList = new List<TSSZUCardNo>(); 
			Combination combin;
			int[] idxs;
			int idxValue;

			while (start <= finished) 
			{
				if (counts[start] < minRepeatCount)
				{
					start++;
					continue;
				}

				// search from i
				int begin = start++;

				while (start <= finished && counts[start] >= minRepeatCount)
				{
					++start;
				}

				int straightLen = start - begin;

				// A maxStraightLength of 16 just lets the length grow to the run's size; lengths
				// beyond it have no window and add nothing.
				for (int possibleLen = minStraightLength; possibleLen <= maxStraightLength; possibleLen++)
				{
					if (lastPlayCardsCount > 0 
						&& possibleLen * (minRepeatCount + ofCount * ofMinRepeatCount) != lastPlayCardsCount)
						continue;
					for (int j = begin; j <= begin + straightLen - possibleLen; j++)
					{
						
						int m;
						// The body's cards are subtracted from the shared histogram so attachments
						// come only from what remains. The same amounts are added back once the
						// combinations are listed.
						for (m = j; m < j + possibleLen; m++)
						{
							counts[m] -= (byte)minRepeatCount; // use 拆 to make certained count.
						}
						count -= minRepeatCount * possibleLen;
						ucardsList.Clear();
						// Lists candidate attachment groups from what is left; a body rank can
						// still appear if it had spare cards.
						findCountOfToUCardList(ofMinRepeatCount, counts, ucardsList);
						int ofAllCount = ofCount * possibleLen;
						if (ucardsList.Count >= ofAllCount) 
						{
							// Tries every way of choosing ofAllCount listed groups, as the index
							// sets that Combination.next produces.
							combin = new Combination(ucardsList.Count, ofAllCount);
							while(combin.next(out idxs)) 
							{
								TSSZUCardNo mainUCard = (TSSZUCardNo)(j + possibleLen - 1);
								// A kicker of the body's own rank would complete four of a kind,
								// so that choice is dropped for cbTripleOfSingle.
								if (type == TCardCombination.cbTripleOfSingle && mainUCard == ucardsList[idxs[0]])
								{
									continue;
								}
								// A choice is dropped when it takes a copy of a rank without the
								// copy just before it in the list. Example: list [5, 5, 7]
								// choosing 2 keeps {0,1} (5,5) and {0,2} (5,7) but drops {1,2},
								// which repeats 5,7.
								bool isRepeated = false; // 同点数的带牌只按靠前的取，去掉重复的出法
								for (int r = 0; r < ofAllCount && !isRepeated; r++)
									isRepeated = idxs[r] > 0 && ucardsList[idxs[r]] == ucardsList[idxs[r] - 1] && (r == 0 || idxs[r - 1] != idxs[r] - 1);
								if (isRepeated) continue;

								if (resultList != null) {
									TUCardsInfo newUCardsInfo = new TUCardsInfo();
									newUCardsInfo.type = type;
									newUCardsInfo.mainUCard = mainUCard;
									newUCardsInfo.straightLength = (byte)possibleLen;
									newUCardsInfo.repeatCount = (byte)minRepeatCount;

									// ofUCards repeats each chosen rank ofMinRepeatCount times;
									// for example chosen pairs 5 and 7 give [5, 5, 7, 7].
									newUCardsInfo.ofUCards = new TSSZUCardNo[ofAllCount * ofMinRepeatCount];
									int index = 0;
									int k = 0, l;
									while (k < ofAllCount)
									{
										idxValue = idxs[k];
										l = 0;
										while (l < ofMinRepeatCount)
										{
											newUCardsInfo.ofUCards[index] = ucardsList[idxValue];
											l++;
											index++;
										}
										++k;
									}

									resultList.Add(newUCardsInfo);
									result = true;
								} else {
									// Breaking instead of returning lets the restore loop below
									// run. The scan then goes on over later windows, and result
									// stays true.
									result = true; // 先恢复counts再返回
									break;
								}
							}
						}

						int n;
						// Restores the body's cards so the histogram matches its entry state for
						// the next window and for the caller.
						for (n = j; n < j + possibleLen; n++)
						{
							counts[n] += (byte)minRepeatCount; // 加到之前状态
						}
						count += minRepeatCount * possibleLen;
					}
				}
			}

			return result;
		}
	}
}
