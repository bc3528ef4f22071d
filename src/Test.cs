/*
 * Keyboard test harness that drives the table components on the same object. Start logs an array
 * comparison. Update maps keys to actions: C counts down a seat, T deals a random hand, D deals a
 * card and adds a kan card, O opens the operation bar, W shows a winner's combinations and B plays
 * the settlement animation. C, W and B use GetKey, so they repeat every frame while held; the
 * others fire once per press.
 */
using UnityEngine;
using System.Collections.Generic;
using Scrip;

public class Test : MonoBehaviour
{
    public GameBase.TSeatType Seat = GameBase.TSeatType.stBottom;
    public int FromSeat = 0;
    public ScripCardType.TScripCardNo eatCardno;
    public CardSpriteBase cardSprite;
    public GameModel.RoomBalanceManager roomBalanceManager;
    /// <summary>
    /// W reads the first two entries, so this list needs at least two cards before that key is
    /// used.
    /// </summary>
    private List<ScripCardType.TScripCardNo> eatCardList = new List<ScripCardType.TScripCardNo>();

    // Use this for initialization
    void Start()
    {
        ScripCardType.TScripCardNo[] cards = new ScripCardType.TScripCardNo[] { ScripCardType.TScripCardNo.scDa_1, ScripCardType.TScripCardNo.scDa_10, ScripCardType.TScripCardNo.scDa_10 };
        ScripCardType.TScripCardNo[] cards1 = new ScripCardType.TScripCardNo[] { ScripCardType.TScripCardNo.scDa_10, ScripCardType.TScripCardNo.scDa_1 };
        // Compares a three-card array and a two-card array that hold the same values.
        Debug.Log(GameBase.SysImport.ArrayCompare(cards, cards1));
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.C))
        {
            var manager = GetComponent<RoomPlayerManager>();
            // Restarts the countdown for Seat with 15000 on every frame the key is held.
            manager.PlayerCountDown(Seat, 15000);
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            var machine = GetComponent<DealCardMachine>();//处理发牌
            RoomPlayerManager rpm = GetComponent<RoomPlayerManager>();
            if (machine != null && rpm != null)
            {
                //构建发牌数据
                var cards = new ScripCardType.TScripCardNo[14];
                for (int i = 0; i < cards.Length; ++i)
                {
                    // Integer Range excludes the maximum, so card numbers fall in 1..19.
                    cards[i] = (ScripCardType.TScripCardNo)(UnityEngine.Random.Range(1, 2 * 10));
                }
                //播放发牌
                rpm.DealerSeat = GameBase.TSeatType.stBottom;
                var layers = rpm.GetDealCardLayers();
                foreach (var layer in layers)
                    layer.Clear(true);
                // The deal start layer counts back from the dealer: with 4 layers, dealer index 0
                // gives 0 and index 1 gives 3.
                int start = ((layers.Length - (int)rpm.DealerSeat) % layers.Length);
                machine.InitDealCard(layers, start, cards, () =>
                {
                    var handMgr = GetComponentInChildren<HandCardManager>();
                    var dragMng = GetComponentInChildren<HandCardDragManager>();
                    // The hand and drag managers are set up only after the deal finishes and only
                    // if the bottom seat holds cards.
                    if (handMgr != null && dragMng != null && rpm != null && rpm[GameBase.TSeatType.stBottom].HandCardRoot.CardCount > 0)
                    {
                        handMgr.Init(rpm[GameBase.TSeatType.stBottom].HandCardRoot.Cards, true);
                        dragMng.Init(handMgr.HandCardList);
                    }
                }, true);
            }
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            var machine = GetComponent<DealCardMachine>();//处理发牌
            RoomPlayerManager rpm = GetComponent<RoomPlayerManager>();
            // Random card in 1..20, used for the kan; the dealt card is eatCardno instead.
            ScripCardType.TScripCardNo card = (ScripCardType.TScripCardNo)(1 + UnityEngine.Random.Range(0, 20));
            machine.DealCard(rpm[Seat].GetCardRoot, eatCardno, null, true);
            rpm.KanCard(Seat, card, true, null);
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            // Needs a scene object named OperationBar. It shows a 15-second bar with win disabled.
            var operationBar = GameObject.Find("OperationBar").GetComponent<OperationBar>();
            operationBar.ShowOperation(15, true, true, false, true);
        }
        if (Input.GetKeyDown(KeyCode.H))//玩家胡了
        {
            RoomPlayerManager rpm = GetComponent<RoomPlayerManager>();
            GameModel.TTableHuXi huxi = new GameModel.TTableHuXi();
            huxi.ToSeatIndex = 2;
            huxi.FromSeatIndex = new int[] { 0, 1, 3 };
            huxi.HuXiCount = 5;
            huxi.Money = 5000;
        }
        if (Input.GetKey(KeyCode.W) && eatCardList.Count >= 2)//玩家显示胡牌
        {
            var machine = GetComponent<DealCardMachine>();//处理发牌
            RoomPlayerManager rpm = GetComponent<RoomPlayerManager>();
            GameModel.TGameData game = new GameModel.TGameData();
            GameModel.TWinCard card = new GameModel.TWinCard();
            card.SeatIndex = (int)Seat;
            game.WindCard = card;
            GameModel.THandWeiCard wei = new GameModel.THandWeiCard();
            wei.SeatIndex = (int)Seat;
            wei.CardNos = new ScripCardType.TScripCardNo[] { };
            game.PlayerGameDatas[(int)Seat].HandWeiCard = wei;//手牌
            GameModel.TWinPaiXing winPaiXing = new GameModel.TWinPaiXing();
            winPaiXing.SinglePaiXing = new GameModel.TSinglePaiXing[2];
            GameModel.TSinglePaiXing paixing = new GameModel.TSinglePaiXing();
            // Each combination is a run of three consecutive card numbers starting at the list
            // entry, so entry 5 gives 5, 6, 7.
            paixing.CardNos = new ScripCardType.TScripCardNo[] { eatCardList[0], (ScripCardType.TScripCardNo)((int)eatCardList[0] + 1), (ScripCardType.TScripCardNo)((int)eatCardList[0] + 2) };
            winPaiXing.SinglePaiXing[0] = paixing;
            paixing = new GameModel.TSinglePaiXing();
            paixing.CardNos = new ScripCardType.TScripCardNo[] { eatCardList[1], (ScripCardType.TScripCardNo)((int)eatCardList[1] + 1), (ScripCardType.TScripCardNo)((int)eatCardList[1] + 2) };
            winPaiXing.SinglePaiXing[1] = paixing;
            game.WinPaiXing = winPaiXing;
            // Data seat indices 0..3 map to bottom, left, top and right.
            rpm.ShoWinnerPaiXing(new GameBase.TSeatType[] { GameBase.TSeatType.stBottom, GameBase.TSeatType.stLeft, GameBase.TSeatType.stTop, GameBase.TSeatType.stRight }, game, true, null);
            // Cleared so the next W press needs new entries.
            eatCardList.Clear();
        }
        if (Input.GetKey(KeyCode.B))
        {
            TestRoomBalance();
        }
    }
    private void TestGoldIngots()
    {
        // Spawns three point-1 ingots under the bottom seat without flying them.
        roomBalanceManager.InstanceGoldIngots(GameBase.TSeatType.stBottom, 1, 3);
    }
    private void TestRoomBalance()
    {
        // Seat 0 wins against seats 1, 2 and 3 with tax 3, using the identity seat map and
        // animation.
        GameModel.TTableHuXi huxi = new GameModel.TTableHuXi();
        huxi.ToSeatIndex = 0;
        huxi.FromSeatIndex = new int[] { 1, 2, 3 };
        huxi.HuXiCount = 2;
        huxi.Money = 2000;
        roomBalanceManager.PlayRoomBalance(new GameBase.TSeatType[] { GameBase.TSeatType.stBottom,GameBase.TSeatType.stLeft,GameBase.TSeatType.stTop,GameBase.TSeatType.stRight }, huxi, 3,true);
    }
}
