/*
 * Animates the settlement at the end of a hand and applies the money changes. RoomBalanceManager
 * spawns GoldIngots under each losing seat's anchor, flies them to a centre anchor, stacks them,
 * flies the stack to the winner and destroys it. Meanwhile RoomBalance instances show each seat's
 * point change in winner or loser colours. seatMap turns a data seat index into an on-screen
 * TSeatType, which also indexes goldIngostsTarget and roomBalances; the anchor at TSeatType.stLast
 * is the centre. Money goes through RoomPlayerInfoManager with the tax taken from every seat's
 * change.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Components.UI;
using GameBase;

namespace GameModel
{
    /// <summary>
    /// One spawned ingot that shows a point value and is tinted by that value.
    /// </summary>
    public class GoldIngots : MonoBehaviour
    {
        public UnityEngine.UI.Text textPoint;
        public MeshRenderer renderer;
        public List<Color> colors;

        /// <summary>
        /// Point values that have their own colour. A value's position here picks the entry in
        /// colors, so colors needs at least seven entries.
        /// </summary>
        readonly static int[] pointColorMap = new int[] { 1, 2, 4, 5, 6, 8, 10 };
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        int GetColorIndex(int point)
        {
            // Unlisted values fall back to index 0: point 4 gives 2, while point 3 gives -1 and
            // then 0.
            return Math.Max(0, Array.IndexOf(pointColorMap, point));
        }

        public void UpdatePoint(int point)
        {
            textPoint.text = point.ToString();
            
            // materials returns this renderer's own instances, so the tint affects only this
            // ingot.
            renderer.materials[0].color = colors[GetColorIndex(point)];
        }
    }
    public class RoomBalance : MonoBehaviour
    {
        public List<Color> textWinnerColor;
        public List<Color> textLoserColor;
        public DigitSprite textPoint;
        public Animator pointAnimator;
        /// <summary>
        /// Looked up in Start; it holds the two gradient colours that ResetTextColor replaces.
        /// </summary>
        TextVerticalGradientColor m_textColor;

        // Use this for initialization
        void Start()
        {
            m_textColor = textPoint.GetComponent<TextVerticalGradientColor>();
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Reads entries 0 and 1 as the top and bottom colours, so each list needs at least two.
        /// </summary>
        void ResetTextColor(List<Color> colors)
        {
            m_textColor.colorTop = colors[0];
            m_textColor.colorBottom = colors[1];
        }
        /// <summary>
        /// 播放积分结算动画
        /// </summary>
        /// <param name="changePoint"></param>
        public void PlayPointBalance(int changePoint)
        {
            // Zero counts as a win and uses the winner colours.
            if (changePoint < 0)
            {
                ResetTextColor(textLoserColor);
            }
            else
            {
                ResetTextColor(textWinnerColor);
            }

            textPoint.Value = changePoint;
            pointAnimator.SetTrigger("Play");
        }
    }

    public class RoomBalanceManager : MonoBehaviour
    {
        /// <summary>
        /// Durations in seconds for each settlement phase. With the defaults the animated phases
        /// take 0.4+1.0, 0.3+0.15 and 0.4+0.15, about 2.4 seconds in all.
        /// </summary>
        public float flyTimes = 0.4f;
        public float sleepTimes = 1.0f;
        public float collectionTimes = 0.3f;
        public float collectionSleepTimes = 0.15f;
        public float collectionFlyTimes = 0.4f;
        public float showTimes = 0.15f;

        public UnityEngine.GameObject goldIngotsPrefab;
        /// <summary>
        /// Indexed by (int)TSeatType, with an entry at index stLast that serves as the centre
        /// point.
        /// </summary>
        public List<Transform> goldIngostsTarget;
        public AnimationCurve winnerCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
        public AnimationCurve loserCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
        public List<RoomBalance> roomBalances;
        public RoomPlayerInfoManager roomPlayerInfoManager;
        public UnityEngine.UI.Text textTax;

        // Use this for initialization
        void Start()
        {
           
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// 实例化金元宝
        /// </summary>
        /// <param name="seatType"></param>
        /// <param name="count"></param>
        public void InstanceGoldIngots(TSeatType seatType, int point, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                UnityEngine.GameObject goldIngots = ((UnityEngine.GameObject)Instantiate(goldIngotsPrefab));
                goldIngots.transform.SetParent(goldIngostsTarget[(int)seatType], false);
                goldIngots.transform.localPosition = GetRandomLocalPosition();
                GoldIngots ingots = goldIngots.GetComponent<GoldIngots>();
                ingots.UpdatePoint(point);
            }
        }

        Vector3 GetRandomLocalPosition()
        {
            // Integer Range excludes the upper bound, so positions fall in -60..59 on x and y and
            // -10..9 on z.
            return new Vector3(UnityEngine.Random.Range(-60, 60),
                               UnityEngine.Random.Range(-60, 60), 
                               UnityEngine.Random.Range(-10, 10));
        }

        void FlyGoldIngots(UnityEngine.Transform fromParent, UnityEngine.Transform toParent, bool isRandomPositon, float times, UnityEngine.AnimationCurve curve = null)
        {
            // Children are copied first because detaching empties the parent and would shift
            // GetChild indices.
            UnityEngine.Transform[] childrens = new UnityEngine.Transform[fromParent.childCount];
            for (int i = 0; i < fromParent.childCount; ++i)
            {
                childrens[i] = fromParent.GetChild(i);
            }
            fromParent.DetachChildren();

            for (int i = 0; i < childrens.Length; ++i)
            {
                UnityEngine.Vector3 pos = !isRandomPositon ? GetCollectionPosition(i) : GetRandomLocalPosition();
                // True keeps the world position, so each ingot starts from where it was and only
                // its target is given in the new parent's space.
                childrens[i].SetParent(toParent, true);
                StartCoroutine(CoroutineAnimCreator.PositionToTarget(childrens[i], times, pos, curve));
            }
        }
        public void FlyGoldIngotsToCenter(TSeatType fromSeat, int point, int count)
        {
            InstanceGoldIngots(fromSeat, point, count);
            // Spawns first so the new ingots are among the children flown; any ingots already
            // under the seat anchor fly too.
            FlyGoldIngots(goldIngostsTarget[(int)fromSeat], goldIngostsTarget[(int)TSeatType.stLast], true, flyTimes, loserCurve);
        }
        /// <summary>
        /// 获取集中点位置
        /// </summary>
        /// <returns></returns>
        UnityEngine.Vector3 GetCollectionPosition(int index)
        {
            // Stacks ingots 10 units apart going down: index 3 sits at (0, -30, 0).
            return new UnityEngine.Vector3(0, -10 * index, 0);
        }
        void CollectionGoldIngots(UnityEngine.Transform parent)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                StartCoroutine(CoroutineAnimCreator.PositionToTarget(parent.GetChild(i), collectionTimes, GetCollectionPosition(i)));
            }
        }

        /// <summary>
        /// Runs the settlement in phases, each waiting out its tween plus a pause. The losers'
        /// ingots fly to the centre, stack there, fly to the winner and are destroyed, and only
        /// then do the winner's points and every seat's money change appear. The winner's and each
        /// loser's money change are both reduced by the same tax.
        /// </summary>
        IEnumerator PlayRoomBalance(TSeatType[] seatMap, TTableHuXi data, int tax)
        {
            textTax.gameObject.SetActive(true);
            textTax.text = string.Format("消耗:{0}", tax);
            // Each losing seat shows its points and sends GetLoserMultiple(number of losers)
            // ingots, labelled with HuXiCount, to the centre.
            foreach (var from in data.FromSeatIndex)
            {
                roomBalances[((int)seatMap[from])].PlayPointBalance(BalanceRuleHelper.PlayerChangePoint(from, data));
                //根据数量实例化金元宝到target
                FlyGoldIngotsToCenter(seatMap[from], data.HuXiCount, BalanceRuleHelper.GetLoserMultiple(data.FromSeatIndex.Length));
            }
            //等待到达中心点
            yield return new WaitForSeconds(flyTimes + sleepTimes);
            //集中到一点
            CollectionGoldIngots(goldIngostsTarget[(int)TSeatType.stLast]);
            //集中后停顿
            yield return new WaitForSeconds(collectionTimes + collectionSleepTimes);
            //飞到赢家面前
            FlyGoldIngots(goldIngostsTarget[(int)TSeatType.stLast], goldIngostsTarget[(int)seatMap[data.ToSeatIndex]], false, collectionFlyTimes, winnerCurve);
            //赢家收集后停顿
            yield return new WaitForSeconds(collectionFlyTimes + showTimes);
            //执行销毁
            ((UnityEngine.Transform)goldIngostsTarget[(int)seatMap[data.ToSeatIndex]]).DestroyAllChildren();
            //赢家积分
            roomBalances[(int)seatMap[data.ToSeatIndex]].PlayPointBalance(BalanceRuleHelper.PlayerChangePoint(data.ToSeatIndex, data));
            //钞票变化
            roomPlayerInfoManager.AddMoney(seatMap[data.ToSeatIndex], BalanceRuleHelper.PlayerChangeMoney(data.ToSeatIndex, data) - tax, true);
            //输家钱
            UpdateLoserMoney(seatMap, data, tax);
            // The tax label is hidden only after all phases finish.
            textTax.gameObject.SetActive(false);

        }
        /// <summary>
        /// 更新输家的钱
        /// </summary>
        private void UpdateLoserMoney(TSeatType[] seatMap, TTableHuXi data, int tax)
        {
            // Walks data seat indices up to minPlayerCount, so seatMap must cover that many seats.
            // The winner is skipped because its money is applied separately.
            for (int i = 0; i < TOnlineGameInfos.instance().minPlayerCount; ++i)
            {
                if (i != data.ToSeatIndex)
                    roomPlayerInfoManager.AddMoney(seatMap[i], BalanceRuleHelper.PlayerChangeMoney(i, data) - tax, false);
            }
        }
        /// <summary>
        /// 播放胡牌结算
        /// </summary>
        public void PlayRoomBalance(TSeatType[] seatMap, TTableHuXi data, int tax, bool isAni)
        {
            UnityEngine.Debug.Log("PlayRoomBalance:" + data);
            if (data == null)return;
            if (isAni)
            {
                // Tax is reported only on the animated path.
                GAImportBase.GameTax(TShareData.Instance.CurServerId, tax, true);
                StartCoroutine(PlayRoomBalance(seatMap, data, tax));
            }
            else
            {
                // Without animation the money is applied at once, and no points or ingots are
                // shown.
                roomPlayerInfoManager.AddMoney(seatMap[data.ToSeatIndex], BalanceRuleHelper.PlayerChangeMoney(data.ToSeatIndex, data) - tax, false);
                //输家钱
                UpdateLoserMoney(seatMap, data, tax);
            }
        }
    }

}
