/*
 * Holds inspector references to one seated player's card areas, markers and countdown spot for
 * other code to use, with no behaviour of its own.
 */
using UnityEngine;
using GameBase;

public class RoomPlayer : MonoBehaviour {

    public CardListSprite HandCardRoot;
    public CardListSprite GetCardRoot;
    public ScripCardListSprite PutCardRoot;
    public CardListSprite OutCardRoot;
    public CardListSprite ActionCardRoot;

    public GameObject GetCardEffect;
    public GameObject DealerFlag;
    public GameObject TurnHitFlag;
    public GameObject OfflineFlag;
    public Transform CountDownRoot;

    public GameObject WuFuAlarm;

}
