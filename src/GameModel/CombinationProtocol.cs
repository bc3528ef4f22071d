/*
 * Builds outgoing player-action messages as ordered string lists and holds a small MonoBehaviour
 * that fires an animation trigger. Each public builder passes a tag string first, then the room id
 * and seat index, then the enum arguments cast to their integer values, and the action key last. A
 * shared private helper copies these arguments into a new list. Callers therefore get a fresh,
 * position-ordered list on every call, and no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScripCardType;

namespace GameModel
{
    public class OutCardEffect : MonoBehaviour
    {
        public Animator Animator;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Requires Animator to be assigned and its controller to have a trigger parameter named
        /// "play", because the trigger is looked up by that exact name.
        /// </summary>
        public void PlayEffect()
        {
            Animator.SetTrigger("play");
        }
    }
    
    public class CombinationProtocol
    {
        /// <summary>
        /// Element order matches argument order, so the tag is always at index 0 and every later
        /// field keeps the position its builder gave it; a new list is returned each time.
        /// </summary>
        private static List<String> CombinationSendMsg(params string[] items)
        {
            List<string> headerInfo = new List<string>(items);
        	return headerInfo;
        }

        public static List<String> EatCard(string roomId, int seatIndex, TScripCardNo cardNo, TEatType eatType, TEatType firstBiType, TEatType secondBiType, int actionKey)
        {
            // Enums are sent as their underlying numbers, not their names. For example, a cardNo
            // whose integer value is 5 becomes the string "5". Reordering these arguments changes
            // which field sits at which index.
            return CombinationSendMsg("<cg_Eat_Pai>",
                                      roomId,
                                      seatIndex.ToString(),
                                      ((int)cardNo).ToString(),
                                      ((int)eatType).ToString(),
                                      ((int)firstBiType).ToString(),
                                      ((int)secondBiType).ToString(),
                                      actionKey.ToString());
        }
        
		public static List<String> NullCard(string roomId, int seatIndex, int actionKey)
        {
            // Carries no card at all: only the tag, room, seat and action key, giving four
            // elements.
            return CombinationSendMsg("<cg_Null_Pai>",
                                      roomId,
                                      seatIndex.ToString(),
                                      actionKey.ToString()
                                      );

        }

        public static List<String> WinCard(string roomId, int seatIndex, TScripCardNo cardNo, int actionKey)
        {
            return CombinationSendMsg("<cg_Win_Pai>",
                                      roomId,
                                      seatIndex.ToString(),
                                      ((int)cardNo).ToString(),
                                      actionKey.ToString()
                                      );
        }

        public static List<String> ButtCard(string roomId, int seatIndex, TScripCardNo cardNo, int actionKey)
        {
            // The tag emitted here is "<cg_Pen_Pai>", whatever the method name suggests; the field
            // layout matches WinCard and HitCard.
            return CombinationSendMsg("<cg_Pen_Pai>",
                                      roomId,
                                      seatIndex.ToString(),
                                      ((int)cardNo).ToString(),
                actionKey.ToString());
        }

        public static List<String> HitCard(string roomId, int seatIndex, TScripCardNo cardNo, int actionKey)
        {
            return CombinationSendMsg("<cg_Da_Pai>",
                                      roomId,
                                      seatIndex.ToString(),
                                      ((int)cardNo).ToString(),
                                      actionKey.ToString()
                                      );
        }
    }
}
