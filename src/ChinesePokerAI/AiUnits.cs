namespace ChinesePokerAI
{
	internal class AiUnits
	{
		public AiUnits(){}

		/**
		 * 获取所有可出的牌的数组。【数组索引0和255弃用】
		 * @return	一排牌
		 **/
		public static TCardNo[] getAllCards()
		{
			TCardNo[] cards_54=new TCardNo[54];
			getAllCards(cards_54);
			return cards_54;
		}

		/**
		 * 获取所有可出的牌【数组索引0和255弃用】。
		 * @param cards_54 【数组索引0和255弃用】。
		 **/
		public static void getAllCards(TCardNo[] cards_54)
		{
			int _cardCount=cards_54.Length;
			for(int i=0;i<_cardCount;i++)
			{
				cards_54[i]=(TCardNo)(i+1);
			}
		}

		/**
		 * 洗牌。
		 * @param cards		      【输入/输出】洗牌前/洗牌后的牌组。
		 * @param rnd 		          【输入/输出】随机数生成器。
		 **/
		public static void shuffleCards(TCardNo[] cards, System.Random rnd)//【输入/输出】洗牌前/洗牌后的牌组。//【输入/输出】随机数生成器。
		{
			for(int i=0;i<2;i++)
			{
				AiCommon.shuffleOnce<TCardNo>(cards, rnd);
			}
		}
		
		/**
		 * 将UCardNo转化为字符C/D/H/S。
		 * @param ucardNo ucardNo值。
		 * @return 字符C/D/H/S。
		**/
		public static char ucardNoToChar(TSSZUCardNo ucardNo)
		{
			return AiCommon.ucardNoToChar[(int)ucardNo];
		}

		/**
		 * 将CardNo转化为字符C/D/H/S。
		 * @param cardNo cardNo值。
		 * @return 字符C/D/H/S。
		**/
		public static char cardNoToChar(TCardNo cardNo)
		{
			return AiCommon.ucardNoToChar[(int)AiCommon.cardNoToUCardNo[(int)cardNo]];
		}

		/**
		 * 将花色牌值表转化单个牌值的字符串。
		 * @param ucardNos 花色牌值表。
		 * @return 花色牌值表对应的字符串。
		**/
		public static string ucardNosToString(TSSZUCardNo[] ucardNos)
		{
			return AiCommon.toString(ucardNos);
		}

		/**
		 * 将牌值表转化单个牌值的字符串。
		 * @param cardNos 牌值表。
		 * @return 牌值表对应的字符串。
		**/
		public static string cardNosToString(TCardNo[] cardNos)
		{
			return AiCommon.toString(cardNos);
		}

		/**
		 * 获取牌组牌类型。
		 * @param cards		【输入】带判断的牌组。
		 * @param type 		【输出】牌组牌类型。
		 * @param mainUCard     【输出】牌组主牌值。
		 **/
		public static void getCardsType(TCardNo[] cards, out TCardCombination type, out TSSZUCardNo mainUCard)//【输入】带判断的牌组。//【输出】牌组牌类型。//【输出】牌组主牌值。
		{
			AiCommon.getCardsInfo(cards, out type, out mainUCard);
		}


		/**
		 * 判断当前牌是否能接得上。
		 * @param lastPlayCardsType     【输入】前一组牌的类型。
		 * @param lastPlayCardsMainUCard【输入】前一组牌的主牌值。
		 * @param lastPlayCardsCount    【输入】前一组牌的牌数量。
		 * @param followCards		    【输入】下家要出的牌。
		 * @param type			        【输出】下家牌的类型。
		 * @param mainUCard 		    【输出】下家牌的主牌值。
		 * @return		        		【输出】接牌结果。true代表接得上。
		 **/
		public static bool getCardsCanFollow(TCardCombination lastPlayCardsType, TSSZUCardNo lastPlayCardsMainUCard, int lastPlayCardsCount, TCardNo[] followCards, out TCardCombination type, out TSSZUCardNo mainUCard)//【输入】前一组牌的类型。//【输入】前一组牌的主牌值。//【输入】前一组牌的牌数量。//【输入】下家要出的牌。//【输出】下家牌的类型。//【输出】下家牌的主牌值。//【输出】接牌结果。true代表接得上。
		{
			return AiCommon.isCanFollow(lastPlayCardsType, lastPlayCardsMainUCard, lastPlayCardsCount, followCards, out type, out mainUCard);
		}
	}
}
