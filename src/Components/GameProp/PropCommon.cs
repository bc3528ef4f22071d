/*
 * Plain serializable records for item messages: TEquipedMoneyChange is filled by LitJson from
 * money-change messages, and the result types pair a success flag and message with item data.
 */
namespace Components.GameProp
{
    [System.Serializable]
    public class TEquipedMoneyChange
    {
        public long changeMoney;
        public long currentMoney;
        public long changeCoin;
        public long currentCoin;
    }

    [System.Serializable]
    public class TOperationResult
    {
        public bool succ;
        public string msg;
        public TPlayerProp info;
    }

    [System.Serializable]
    public class TEquipResult
    {
        public bool succ;
        public string msg;
        public TPlayerProp old;
        public TPlayerProp now;
    }
}
