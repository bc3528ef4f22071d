/*
 * Static helpers for card lists: building a preconfigured CardListSprite under a parent transform,
 * testing whether a list holds one repeated value, and expanding an eat type or a hu type into the
 * card numbers it stands for. HuTypeToCardList handles most of its cases by delegating to
 * EatTypeToCardList with the matching eat type, and both return null for a type they do not
 * handle.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CardHelper
{
    /// <summary>
    /// Creates an empty GameObject under parent with identity local rotation and unit scale, adds a
    /// RectTransform before the CardListSprite, and sets fixed defaults (four cards maximum, 0.1 s
    /// fly time, unit card scale) besides the given line capacity and spacing.
    /// </summary>
    public static CardListSprite GenerateNewCardList(Transform parent, int lineCapacity, float lineSpace)
    {
        var cardListGo = new GameObject();
        cardListGo.transform.parent = parent;
        cardListGo.transform.localScale = Vector3.one;
        cardListGo.transform.localRotation = Quaternion.identity;
        cardListGo.AddComponent<RectTransform>();

        var cardList = cardListGo.AddComponent<CardListSprite>();
        cardList.LineSpace = lineSpace;
        cardList.LineCapacity = lineCapacity;
        cardList.MaxCardCount = 4;
        cardList.CardScale = 1;
        cardList.CardFlyTime = 0.1f;
        cardList.CardMargin = new Vector3(0, 0.3f, 0.1f);
        cardList.AutoRotateChild = true;

        return cardList;
    }

    /// <summary>
    /// Lists with fewer than two cards count as all equal; otherwise every card's Value is compared
    /// with the first card's.
    /// </summary>
    public static bool IsListContentAllEqual(CardListSprite list)
    {
        if (list.CardCount < 2)
        {
            return true;
        }

        for (int n = 1; n < list.CardCount; n++)
        {
            if (list.Cards[n].Value != list.Cards[0].Value)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// 吃牌类型转成牌列表，比如（1万，etHead）转为 [1万，2万，3万]
    /// </summary>
    /// <param name="card">要吃的牌。如果为 4万，etHead 则表示（3万，4万，5万）</param>
    /// <param name="eatType">吃牌类型</param>
    public static ScripCardType.TScripCardNo[] EatTypeToCardList(ScripCardType.TScripCardNo card, ScripCardType.TEatType eatType)
    {
        // Stays null, and is returned as null, for an eat type not listed below.
        ScripCardType.TScripCardNo[] cardList = null;

        switch (eatType)
        {
            // Card numbers are shifted by enum arithmetic with no range check, so card 4 gives
            // [4,5,6] for etHead, [3,4,5] for etMiddle and [2,3,4] for etTrail.
            case ScripCardType.TEatType.etHead: cardList = new[] { card, card + 1, card + 2 }; break;              //正顺 1 2 3、2 3 4 、。。。
            case ScripCardType.TEatType.etMiddle: cardList = new[] { card - 1, card, card + 1 }; break;
            case ScripCardType.TEatType.etTrail: cardList = new[] { card - 2, card - 1, card }; break;

            case ScripCardType.TEatType.etHitchSingle:                                                            //绞牌 1 1 3、 。。。4 4 6、 。。10 10 12
                {
                    // Maps a card number n in 1..20 to the number ten away, wrapping inside 1..20:
                    // 1 gives (10 % 20) + 1 = 11, 11 gives (20 % 20) + 1 = 1, and 20 gives 10.
                    var last = (ScripCardType.TScripCardNo)((((int)card + 9) % 20) + 1);
                    cardList = new[] { card, card, last };
                }
                break;

            case ScripCardType.TEatType.etHitchDouble:                                                            //绞牌 3 3 1、 。。。11 11 13、。。20 20 2
                {
                    // Same mapping as etHitchSingle, but here the mapped card is the doubled one:
                    // card 13 gives first = (22 % 20) + 1 = 3, so the list is [3,3,13].
                    var first = (ScripCardType.TScripCardNo)((((int)card + 9) % 20) + 1);
                    cardList = new[] { first, first, card };
                }
                break;

            case ScripCardType.TEatType.et2710:                                       //将将胡
                // Numbers below 11 select the scXiao 2-7-10 set and anything else the scDa set;
                // the given card itself is not copied into the result.
                if ((int)card < 11)
                {
                    cardList = new[] { ScripCardType.TScripCardNo.scXiao_2, ScripCardType.TScripCardNo.scXiao_7, ScripCardType.TScripCardNo.scXiao_10, };
                }
                else
                {
                    cardList = new[] { ScripCardType.TScripCardNo.scDa_2, ScripCardType.TScripCardNo.scDa_7, ScripCardType.TScripCardNo.scDa_10, };
                }
                break;
        }

        return cardList;
    }

    /// <summary>
    /// Appends cardNo count times; a count of zero or less appends nothing.
    /// </summary>
    private static void AddCardNoToList(ScripCardType.TScripCardNo cardNo, int count, ref List<ScripCardType.TScripCardNo> list)
    {
        for (int i = 0; i < count; i++)
        {
            list.Add(cardNo);
        }
    }

    /// <summary>
    /// 将胡牌枚举换成Caracods
    /// </summary>
    public static ScripCardType.TScripCardNo[] HuTypeToCardList(ScripCardType.TScripCardNo cardNo, ScripCardType.THuType huType)
    {
        ScripCardType.TScripCardNo[] cardList = null;

        switch (huType)
        {
            // Butt and Wei become three copies of the card, Pao and Ti four, Single two; the eat
            // variants reuse EatTypeToCardList, with htEatButt mapped to etHitchDouble and
            // htEatSingle to etHitchSingle.
            case ScripCardType.THuType.htButt:
            case ScripCardType.THuType.htWei:
                cardList = new[] { cardNo, cardNo, cardNo };
                break;
            case ScripCardType.THuType.htEat2710:
                cardList = EatTypeToCardList(cardNo,ScripCardType.TEatType.et2710);
                break;
            case ScripCardType.THuType.htEatButt:
                cardList = EatTypeToCardList(cardNo,ScripCardType.TEatType.etHitchDouble) ;
                break;
            case ScripCardType.THuType.htEatHead:
                cardList = EatTypeToCardList(cardNo, ScripCardType.TEatType.etHead);
                break;
            case ScripCardType.THuType.htEatMiddle:
                cardList = EatTypeToCardList(cardNo, ScripCardType.TEatType.etMiddle);
                break;
            case ScripCardType.THuType.htEatSingle:
                cardList = EatTypeToCardList(cardNo, ScripCardType.TEatType.etHitchSingle);
                break;
            case ScripCardType.THuType.htEatTrail:
                cardList = EatTypeToCardList(cardNo, ScripCardType.TEatType.etTrail);
                break;
            case ScripCardType.THuType.htPao:
            case ScripCardType.THuType.htTi:
                cardList = new[] { cardNo, cardNo, cardNo, cardNo };
                break;
            case ScripCardType.THuType.htSingle:
                cardList = new[] { cardNo, cardNo };
                break;
        }

        return cardList;
    }
}
