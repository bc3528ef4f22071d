/*
 * Builds outgoing room messages and names the room message tags. Each formatter returns a string
 * list with a RoomSrvMsgType tag at position 0, the room name at 1 and a seat or maker index at 2,
 * the positions RoomProtocolParse reads. PlayerAvatarTest is a separate Unity component. It spawns
 * one button per animation of a random avatar, cross-fades to the clicked clip and then returns to
 * a random idle clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameBase
{
    public class LandlordRoomSvrMsgFormat
    {
        public static System.Collections.Generic.List<string> formatDealedCards(string roomName, int seatIdx, ChinesePokerAI.TCardNo[] cards)
        {
            System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
            strList.Add(RoomSrvMsgType.sgDealedCards);
            strList.Add(roomName);
            strList.Add(seatIdx.ToString());
            // The cards follow the seat, which is the position parseDealedCardsMsg reads them
            // from.
            GameImport.appendCardNosToArray(strList, cards);
            return strList;
        }

        public static System.Collections.Generic.List<string> formatUpdateRemainCards(string roomName,
            int seatIdx, ChinesePokerAI.TCardNo[] remainCards)
        {
            System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
            strList.Add(RoomSrvMsgType.sgPlayerRemainCards);
            strList.Add(roomName);
            strList.Add(seatIdx.ToString());
            // Unlike formatDealedCards, the remaining cards go into a single string entry.
            strList.Add(GameImport.cardNoArrayToString(remainCards));
            return strList;
        }

        public static System.Collections.Generic.List<string> formatGameCompletionInfos(string roomName,
            int makerSeatIdx, bool isMakerWon, int maxBetVal, int springMultiple,
            int bombMultiple, int[] wonMutiples)
        {
            System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
            strList.Add(RoomSrvMsgType.sgGameCompletionInfos);
            strList.Add(roomName);
            //庄家座位号
            strList.Add(makerSeatIdx.ToString());
            //0闲家获胜, 1庄家获胜
            strList.Add(GameBaseFuncs.boolToIntStr(isMakerWon));
            //超时未加倍则此项为1，否则为加倍后最大的倍数
            strList.Add(maxBetVal.ToString());
            //春,反春的倍数
            strList.Add(springMultiple.ToString());
            //炸弹和火箭的倍数
            strList.Add(bombMultiple.ToString());
            //通关倍数
            for (int i = 0; i < wonMutiples.Length; i++)
            {
                // Each winning multiple is written as an index entry followed by a value entry. So
                // [4, 6] adds "0", "4", "1", "6", and the list grows by two per element.
                strList.Add(i.ToString());
                strList.Add(wonMutiples[i].ToString());
            }

            return strList;
        }
    }

    /// <summary>
    /// Each value is the bracketed tag used as entry 0 of a message list. RoomComm registers
    /// s_Great_Win with its dispatcher, and the formatters above write sgDealedCards,
    /// sgPlayerRemainCards and sgGameCompletionInfos.
    /// </summary>
    public class RoomSrvMsgType
    {
        // 推荐出牌
        public const string sg_Recommend_Pai = "<sg_Recommend_Pai>";

        // 加倍倒数开始
        public const string sg_Double_Count = "<sg_Double_Count>";

        // 双倍倒计时开始
        public const string sg_Double_CountDown_Begin = "<sg_Double_CountDown_Begin>";

        // 双倍倒计时结束
        public const string sg_Double_CountDown_End = "<sg_Double_CountDown_End>";

        // 双倍结果广播协议
        public const string sg_Double_Broadcast = "<sg_Double_Broadcast>";

        // 加倍通知
        public const string sg_Double = "<sg_Double>";

        // 请求加倍方案
        // <cg_Double><RoomName><SeatIndex><DuanIndex>
        public const string cg_Double = "<cg_Double>";

        // 摆牌倒计时开始
        public const string sg_Bai_Pai_CountDown_Begin = "<sg_Bai_Pai_CountDown_Begin>";

        // 摆牌倒计时结束
        public const string sg_Bai_Pai_CountDown_End = "<sg_Bai_Pai_CountDown_End>";

        // 客户端摆牌结果
        public const string cg_Bai_Pai = "<cg_Bai_Pai>";

        // 无效摆牌信息
        public const string sg_Bai_Pai_Error = "<sg_Bai_Pai_Error>";

        // 服务器重播摆牌结果
        public const string sg_Bai_Pai = "<sg_Bai_Pai>";

        // 比牌通知
        public const string sg_Compare_Pai = "<sg_Compare_Pai>";

        // 打枪通知
        public const string sg_Shoot = "<sg_Shoot>";

        // 特殊牌通知
        public const string sg_Special_Pai = "<sg_Special_Pai>";

        // 处理特殊牌结束
        public const string sg_Special_Pai_End = "<sg_Special_Pai_End>";

        // 一局比牌结束通知
        public const string sg_Compare_Pai_Finish = "<sg_Compare_Pai_Finish>";

        // 全垒打通知
        public const string sg_HomeRun = "<sg_HomeRun>";

        // 发牌消息
        public const string sgDealedCards = "<sg_Fa_Pai>";

        // 玩家手中剩余牌消息
        public const string sgPlayerRemainCards = "<sg_Hand_Pai>";

        //游戏完成信息
        public const string sgGameCompletionInfos = "<sg_Win_Fan>";

        // 游戏结果信息
        public const string sgGameOver = "<sg_Game_Over>";

        // 客户端确认摆牌
        public const string sg_Bai_Pai_Ok = "<sg_Bai_Pai_Ok>";

        // 大牌中奖信息
        public const string s_Great_Win = "<s_GreatWin>";
    }
}
public class PlayerAvatarTest : MonoBehaviour
{
    private CombineCharacter m_Chr;
    public GameBase.TSex gender;
    public GameObject buttonRoot;
    public UnityEngine.UI.Button buttonPrefab;
    public string action;
    private string m_action;
    public List<string> Actions = new List<string>();
    // Use this for initialization
    void Start()
    {
        // Requires a CombineCharacter on the same GameObject, and the avatar is created before its
        // animation config is read.
        m_Chr = GetComponent<CombineCharacter>();
        m_Chr.createRandomAvatar(gender);
        UnityEngine.UI.Button btn;
        foreach (AnimationState state in m_Chr.refCharacterCfg.animation)
        {
            Actions.Add(state.name);
            // clipName is declared inside the loop, so each button's listener captures its own
            // name.
            string clipName = state.name;
            btn = Instantiate(buttonPrefab) as UnityEngine.UI.Button;
            btn.name = clipName;
            btn.gameObject.SetActive(true);
            btn.GetComponentInChildren<UnityEngine.UI.Text>().text = clipName;
            // Clips whose wrap mode is not Once get red labels, and Once clips get black labels.
            btn.GetComponentInChildren<UnityEngine.UI.Text>().color = (state.wrapMode != WrapMode.Once) ? Color.red : Color.black;
            // Multiplying a Color scales all four channels. Layer 0 gives RGB 0.03 with alpha 0.1,
            // and layer 1 gives RGB 0.33 with alpha 1.1.
            btn.GetComponent<UnityEngine.UI.Image>().color = (state.layer + 0.1f) * new Color(0.3f, 0.3f, 0.3f);
            btn.onClick.AddListener(() => { OnPlayBtnClick(clipName); });
            btn.transform.SetParent(buttonRoot.transform, false);
        }
        // After the buttons are built, the avatar fades into a random clip picked with
        // AvatarAnimations[0].
        AnimationClip clip = m_Chr.refCharacterCfg.getRandomAnimation(m_Chr.IsRobot, LandlordAvatarsCfgs.AvatarAnimations[0]);
        m_Chr.crossFadeQueued(clip, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator crossAction(string action)
    {
        AnimationClip clip = m_Chr.refCharacterCfg.animation.GetClip(action);
        // m_action records the started clip, so clicking the same name again is ignored.
        m_action = clip.name;
        m_Chr.crossFade(clip, 0.5f, PlayMode.StopSameLayer);
        // Waits until 0.1 s before the clip ends, then queues a random clip from the same pool as
        // Start.
        yield return new WaitForSeconds(clip.length - 0.1f);
        clip = m_Chr.refCharacterCfg.getRandomAnimation(m_Chr.IsRobot, LandlordAvatarsCfgs.AvatarAnimations[0]);
        m_action = clip.name;
        m_Chr.crossFadeQueued(clip);
    }
    public void OnPlayBtnClick(string name)
    {
        action = name;
        Debug.Log("play anim: " + name);
        // A name that is not among the animation states, or that equals the clip already started,
        // is ignored.
        if (action != m_action && Actions.Contains(action))
        {
            Debug.Log("play anim start: " + name);
            StartCoroutine(crossAction(action));
        }
    }
}
