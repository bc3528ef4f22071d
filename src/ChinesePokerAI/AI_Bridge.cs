/*
 * Describes card combinations for a card-game AI as a run of ranks plus side cards, and enumerates
 * index selections. TUCardsInfo stores a combination compactly as its highest run rank, its run
 * length, the copies per rank and the leftover side cards. getUCardsInfoFromCardsInfo builds one
 * from a TCardsInfo, getUCards expands it back to a flat array, and the comparison methods rank
 * two of them by shape and main card. Combination steps through every way to choose n of m
 * positions, one selection per call to next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ChinesePokerAI
{
    /// <summary>
    /// A combination is straightLength consecutive ranks counting down from mainUCard, each
    /// repeated repeatCount times, followed by the side cards in ofUCards.
    /// </summary>
    public class TUCardsInfo
    {
        /// <summary>
        /// Side cards outside the run; null when there are none, which subCardsCount reports as
        /// zero.
        /// </summary>
        public TSSZUCardNo[] ofUCards;
		public TCardCombination type;
		/// <summary>
		/// Highest rank of the run; lower run ranks are found by subtracting from its numeric
		/// value.
		/// </summary>
		public TSSZUCardNo mainUCard;
		public byte straightLength;
		public byte repeatCount;
		public byte biggerCount;

		public TUCardsInfo()
        {
		}

		public TUCardsInfo(TUCardsInfo info)
        {
			if (this != info)
            {
				if (info.ofUCards != null)
                {
					// Cloning keeps later edits to the copy's side cards from reaching the source.
					this.ofUCards = (TSSZUCardNo[])info.ofUCards.Clone();
				}
				type = info.type;
				mainUCard = info.mainUCard;
				straightLength = info.straightLength;
				repeatCount = info.repeatCount;
				biggerCount = info.biggerCount;
			}
		}

		public override string ToString()
        {
			return String.Format("TUCardsInfo:{{type:{0},mainUCard:{1},ucards:[{2}]}}", type, AiUnits.ucardNoToChar(mainUCard), AiUnits.ucardNosToString(getUCards()));
		}

        /// <summary>
        /// Run cards come first, highest rank first, then the side cards in stored order; mainUCard
        /// K, straightLength 2, repeatCount 3 and side card 5 give K,K,K,Q,Q,Q,5 when Q is the
        /// value just below K.
        /// </summary>
        public TSSZUCardNo[] getUCards()
        {
			TSSZUCardNo[] cards = new TSSZUCardNo[allCardsCount];
			for (int i = 0; i < straightLength; i++)
            {
				TSSZUCardNo ucno = (TSSZUCardNo)((int)mainUCard - i);
				for (int j = 0; j < repeatCount; j++)
                {
					cards[i * repeatCount + j] = ucno;
				}
			}
			for (int k = 0; k < subCardsCount; k++)
            {
				cards[repeatCount * straightLength + k] = ofUCards[k];
			}
			return cards;
		}

		/// <summary>
		/// 获取整副牌中最大的UCardNo
		/// </summary>
		public TSSZUCardNo getMaxUCardNoInAllCards()
        {
			// Starts from the main card and raises it to any larger side card, so the result is
			// never below mainUCard.
			TSSZUCardNo mainUC = mainUCard;
			if (ofUCards != null)
            {
				foreach (TSSZUCardNo ucno in ofUCards)
                {
					if (ucno > mainUC)
                    {
						mainUC = ucno;
					}
				}
			}
			return mainUC;
		}

        /// <summary>
        /// Side cards and biggerCount are not compared, so two triples with different attached
        /// singles count as equal.
        /// </summary>
        public static bool isEqualIgnoreSubs(TUCardsInfo info1, TUCardsInfo info2)
        {
            return (info1.type == info2.type
                && info1.mainUCard == info2.mainUCard
                && info1.straightLength == info2.straightLength
                && info1.repeatCount == info2.repeatCount) ? true : false;
        }

		/// <summary>
		/// The type decides the copies per run rank and how many cards each run step uses; triples
		/// carrying singles take 4 cards per step and those carrying pairs 5, so eight cards of
		/// cbTriplesOfSingle give straightLength 2. Types matched by no branch keep 1 and 1,
		/// leaving all but one card as side cards.
		/// </summary>
		public static TUCardsInfo getUCardsInfoFromCardsInfo(TCardsInfo info)
        {
			TUCardsInfo output = new TUCardsInfo();
			output.type = info.type;
			output.mainUCard = info.mainUCard;
			output.ofUCards = null;
			output.straightLength = 1;
			output.repeatCount = 1;
			if (info.type == TCardCombination.cbPair || info.type == TCardCombination.cbChopsticks)
            {
				output.repeatCount = 2;
				output.straightLength = (byte)(info.cards.Length / output.repeatCount);
			}
            else if (info.type == TCardCombination.cbTriple || info.type == TCardCombination.cbTriples || info.type == TCardCombination.cbTripleOfSingle || info.type == TCardCombination.cbTripleOfPair || info.type == TCardCombination.cbTriplesOfSingle || info.type == TCardCombination.cbTriplesOfPair)
            {
				output.repeatCount = 3;
				if (info.type == TCardCombination.cbTripleOfSingle || info.type == TCardCombination.cbTriplesOfSingle)
                {
					output.straightLength = (byte)(info.cards.Length / 4);
				}
                else if (info.type == TCardCombination.cbTripleOfPair || info.type == TCardCombination.cbTriplesOfPair)
                {
					output.straightLength = (byte)(info.cards.Length / 5);
				}
                else
                {
					output.straightLength = (byte)(info.cards.Length / 3);
				}
			}
            else if (info.type == TCardCombination.cbBomb || info.type == TCardCombination.cbFourOfTowSingle || info.type == TCardCombination.cbFourOfTowPair)
            {
				output.repeatCount = 4;
				output.straightLength = 1;
			}
            else if (info.type == TCardCombination.cbSingle || info.type == TCardCombination.cbRocket || info.type == TCardCombination.cbStraight)
            {
				output.repeatCount = 1;
				output.straightLength = (byte)(info.cards.Length / output.repeatCount);
			}
			// Whatever the run does not use becomes side cards; ofUCards stays null when nothing
			// is left.
			int i = info.cards.Length - output.repeatCount * output.straightLength;
			if (i > 0)
            {
				output.ofUCards = new TSSZUCardNo[i];
			}
			if (output.ofUCards != null)
            {
				// The per-rank counts are reduced by the run's share, clamped at zero, so only
				// leftover copies remain.
				byte[] uccounts = AiCommon.counTPDKUCardNos(info.cards);
				int j;
				for (j = 0; j < output.straightLength; j++)
                {
					if (uccounts[(int)output.mainUCard - j] >= output.repeatCount)
                    {
						uccounts[(int)output.mainUCard - j] = (byte)(uccounts[(int)output.mainUCard - j] - output.repeatCount);
					}
                    else
                    {
						uccounts[(int)output.mainUCard - j] = 0;
					}
				}
				// Leftovers are written in ascending TSSZUCardNo order, and n never passes the
				// side-card total; for KKKQQQ53 the side cards become 3,5.
				int n = 0;
				for (int k = 0; k < uccounts.Length; k++)
                {
					if (uccounts[k] > 0)
                    {
						for (j = 0; j < uccounts[k]; j++)
                        {
							if (n < output.ofUCards.Length)
                            {
								output.ofUCards[n] = (TSSZUCardNo)k;
								n++;
							}
						}
					}
				}
			}
			return output;
		}

        /// <summary>
        /// 判断两个牌型信息是否在不考虑其外牌的情况下，也保持此牌类区别实力上的大小
        /// </summary>
		public bool isBiggerThanSpecialInfoIgnoreSubs(TUCardsInfo info)
        {
			// When run length and copies match, only the main card decides, and type is not
			// compared.
			if (info.straightLength == straightLength && info.repeatCount == repeatCount)
            {
				return (mainUCard > info.mainUCard);
            }
            // && binds before ||, so a rocket or bomb beats any shape that is neither, needs a
            // higher main card against a rocket or bomb of different shape, and any other type of
            // different shape never wins here.
            return ((type == TCardCombination.cbRocket || type == TCardCombination.cbBomb) && (info.type != TCardCombination.cbRocket && info.type != TCardCombination.cbBomb || mainUCard > info.mainUCard));
		}

        /// <summary>
        /// 外牌数目
        /// </summary>
        public int subCardsCount
        {
            get
            {
                int result = 0;
                if (ofUCards != null)
                {
                    result = ofUCards.Length;
                }
                return result;
            }
        }

        /// <summary>
        /// 牌型中的总体牌数目
        /// </summary>
        public int allCardsCount
        {
            get
            {
                int result = repeatCount * straightLength + subCardsCount;
                return result;
            }
        }
    }

    /// <summary>
    /// Enumerates n-of-m selections by the binary swap method: the coding starts with n leading
    /// ones, and each step moves a one forward. For m 4 and n 2 the selections come out as
    /// {0,1},{0,2},{1,2},{0,3},{1,3},{2,3}.
    /// </summary>
    internal class Combination
    {
        /// <summary>
        /// 二进制编码
        /// </summary>
        private byte[] m_coding;
        /// <summary>
        /// 组合的下标
        /// </summary>
        private int[] m_index;

        private bool m_isEnd;
        /// <summary>
        /// n must not exceed m, since reset writes a one into each of the first n coding slots.
        /// </summary>
        public Combination(int m, int n)
        {
            this.m_coding = new byte[m];
            this.m_index = new int[n];
            this.reset();
        }
        /// <summary>
        /// Returns the current selection, then advances the coding; the last selection still comes
        /// with true, and only the following call returns false.
        /// </summary>
        public bool next(out int[] index)
        {
            // The same array is handed out on every call and overwritten by the next one, so
            // callers must copy indices they keep.
            index = this.m_index;
            if (this.m_isEnd)
            {
                return false;
            }
            int selectedCount = 0;
            for (int i = 0; i < this.m_coding.Length; i++)
            {
                if (this.m_coding[i] != 0)
                {
                    this.m_index[selectedCount] = i;
                    selectedCount++;
                }
            }
            // The first one followed by a zero moves right by one, and the ones before it are
            // packed to the left end; when no such pair exists, all ones sit at the right end and
            // the enumeration is over.
            int pivot = -1;
            int onesBeforePivot = 0;
            for (int j = 0; j < this.m_coding.Length - 1; j++)
            {
                if (this.m_coding[j] != 0 && this.m_coding[j + 1] == 0)
                {
                    pivot = j;
                    break;
                }
                if (this.m_coding[j] != 0)
                {
                    onesBeforePivot++;
                }
            }
            this.m_isEnd = (pivot < 0);
            if (!this.m_isEnd)
            {
                this.m_coding[pivot] = 0;
                this.m_coding[pivot + 1] = 1;
                for (int k = 0; k < onesBeforePivot; k++)
                {
                    this.m_coding[k] = 1;
                }
                for (int l = onesBeforePivot; l < pivot; l++)
                {
                    this.m_coding[l] = 0;
                }
            }
            return true;
        }
        private void reset()
        {
            this.m_isEnd = false;
            for (int i = 0; i < this.m_index.Length; i++)
            {
                this.m_coding[i] = 1;
            }
            for (int j = this.m_index.Length; j < this.m_coding.Length; j++)
            {
                this.m_coding[j] = 0;
            }
        }
    }
}
