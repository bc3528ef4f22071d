/*
 * Routes item messages from the server to typed public events and sends item requests back to the
 * server. setDispatcher registers one handler per message tag on the dispatcher and removes the
 * handlers from any previous dispatcher. Each handler parses the JSON field of the split message
 * with LitJson, subtracts the time spent since the message arrived from the remaining time, then
 * invokes the matching event. Requests are built by PropClientMsgFormat and sent through the
 * CardNetClient given to setNetClient, so both setters must be called before the controller can
 * work. One instance is kept in a static field and is created from a Resources prefab.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using GameBase;

namespace Components.GameProp
{
	public class PropController : MonoBehaviour
	{
		/// <summary>
		/// Single live instance. Awake or CreateInstance sets it, and OnDestroy or ClearInstance
		/// clears it.
		/// </summary>
		private static PropController g_Controller = null;
		private const string GamePropPrefab = "GamePropController";
		
		/// <summary>
		/// Null until setDispatcher is called. RetainBlockCount and ReleaseBlockCount use it
		/// without a null check.
		/// </summary>
		protected DispatchMessage m_Dispatcher;
		protected CardNetClient m_NetClient;
		/// <summary>
		/// Passed to the net client together with the default encoding on every send. It is null
		/// after OnDestroy.
		/// </summary>
		protected Encoding m_CustomCommunicationEncoding;

		#region Event
		/// <summary>
		/// Listeners get values after the remaining time has been corrected. The two-argument
		/// events also receive the seat index taken from the message.
		/// </summary>
		[HideInInspector]
		public TPropEvents<int, TEquipedProp> PropInfoEvents = new TPropEvents<int, TEquipedProp>();
		[HideInInspector]
		public TPropEvents<TPropOperateResult> PropLaunchEvents = new TPropEvents<TPropOperateResult>();
		[HideInInspector]
		public TPropEvents<TPlayerPropRewards[]> PropRewardEvents = new TPropEvents<TPlayerPropRewards[]>();
		[HideInInspector]
		public TPropEvents<TEquipedPropStatus> PropStatusEvents = new TPropEvents<TEquipedPropStatus>();
		[HideInInspector]
		public TPropEvents<TPropOperateResult> PropUpgradeEvents = new TPropEvents<TPropOperateResult>();
		[HideInInspector]
		public TPropEvents<TPropRequirement> PropRequirementEvents = new TPropEvents<TPropRequirement>();
		[HideInInspector]
		public TPropEvents<TPropOperateResult> PropResurrectionEvents = new TPropEvents<TPropOperateResult>();
        [HideInInspector]
        public TPropEvents<int, TEquipedMoneyChange> PropMoneyChangedEvents = new TPropEvents<int, TEquipedMoneyChange>();
		#endregion

        #region Mono
		/// <summary>
		/// A second controller destroys its own object, so only the first stays registered with the
		/// dispatcher.
		/// </summary>
		void Awake()
		{
			if (g_Controller == null)
			{
				g_Controller = this;
			}
			else if (g_Controller != this)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Unregisters every message handler and drops the net client before releasing the static
		/// slot, so no handler stays bound to a destroyed component.
		/// </summary>
		void OnDestroy()
		{
			setDispatcher(null);
			setNetClient(null, null);
			if (g_Controller == this)
			{
				g_Controller = null;
			}
		}
		#endregion

        #region interface
		/// <summary>
		/// Awake of the new object also sets g_Controller, so the assignment after GetComponent
		/// stores the same component.
		/// </summary>
		public static PropController CreateInstance()
		{
			if (g_Controller == null)
			{
				var asset = Resources.Load(GamePropPrefab) as GameObject;
				var go = GameObject.Instantiate(asset, Vector3.zero, Quaternion.identity) as GameObject;
				// Lives as long as the hall/room connection: a trip to the balance scene must not drop
				// its handlers.
				GameObject.DontDestroyOnLoad(go);
				g_Controller = go.GetComponent<PropController>();
			}

			return g_Controller;
		}

		public static void ClearInstance()
		{
			if (g_Controller != null)
			{
				// Handlers are removed at once because Destroy is deferred to the end of the
				// frame, and messages could otherwise still reach this object.
				g_Controller.setDispatcher(null);
				Destroy(g_Controller.gameObject);
				g_Controller = null;
			}
		}

		public static PropController Instance
		{
			get { return g_Controller; }
		}

		/// <summary>
		/// Forwards to the dispatcher for one channel. Info, launch, upgrade, requirement and
		/// resurrection handlers are on ch2; rewards, status and money change are on chDefault.
		/// </summary>
		public void RetainBlockCount(DispatchMessage.TChannel channel)
		{
			m_Dispatcher.RetainBlockCount(channel);
		}

		public void ReleaseBlockCount(DispatchMessage.TChannel channel)
		{
			m_Dispatcher.ReleaseBlockCount(channel);
		}

		public void setNetClient(CardNetClient netClient, Encoding customCommunicationEncoding)
		{
			m_NetClient = netClient;
			m_CustomCommunicationEncoding = customCommunicationEncoding;
		}

		/// <summary>
		/// Order matters: clearAllRegisterProc works on m_Dispatcher, so it must run before the
		/// field changes. Passing null only unregisters.
		/// </summary>
		public void setDispatcher(DispatchMessage dispatcher)
		{
			if (m_Dispatcher != null)
			{
				clearAllRegisterProc();
			}
			m_Dispatcher = dispatcher;
			if (m_Dispatcher != null)
			{
				registerAllProc();
			}
		}

		private void registerAllProc()
		{
			if (m_Dispatcher != null)
			{
				var ch2 = DispatchMessage.TChannel.ch2;
				// Each handler receives the message split into strings, plus the tick count at
				// which it arrived.
				m_Dispatcher.registerMsgProc("<s_equiped_prop_info>", didReceivePropsInfo, ch2);
				m_Dispatcher.registerMsgProc("<s_equiped_prop_launch>", didReceiveLaunch, ch2);
				m_Dispatcher.registerMsgProc("<s_equiped_prop_rewards>", didReceiveReward, DispatchMessage.TChannel.chDefault);
				m_Dispatcher.registerMsgProc("<s_equiped_prop_status>", didReceiveStatus, DispatchMessage.TChannel.chDefault);
				m_Dispatcher.registerMsgProc("<s_equiped_prop_upgrade>", didReceiveUpgrade, ch2);
				m_Dispatcher.registerMsgProc("<s_equiped_prop_requirement>", didReceiveRequirement, ch2);
				m_Dispatcher.registerMsgProc("<s_equiped_prop_resurrection>", didReceiveResurrection, ch2);
				m_Dispatcher.registerMsgProc("<s_equiped_money_change>", didReceiveMoneyChanged, DispatchMessage.TChannel.chDefault);
			}
		}

		private void clearAllRegisterProc()
		{
			if (m_Dispatcher != null)
			{
				// This tag list must match registerAllProc, or a handler outlives a dispatcher
				// change.
				m_Dispatcher.removeMsgProc("<s_equiped_prop_info>");
				m_Dispatcher.removeMsgProc("<s_equiped_prop_launch>");
				m_Dispatcher.removeMsgProc("<s_equiped_prop_rewards>");
				m_Dispatcher.removeMsgProc("<s_equiped_prop_status>");
				m_Dispatcher.removeMsgProc("<s_equiped_prop_upgrade>");
				m_Dispatcher.removeMsgProc("<s_equiped_prop_requirement>");
				m_Dispatcher.removeMsgProc("<s_equiped_prop_resurrection>");
				m_Dispatcher.removeMsgProc("<s_equiped_money_change>");
			}
		}
        #endregion

		#region Base Implementation

		// 更新剩余时间为经过网络接收，并计算消耗时间后的剩余时间
		void adjustRemainTime(long receivedTimeTicks, ref TEquipedPropStatus status)
		{
			// time elapsed since the data to be received
			int elapsedMsTime = (int)SysImport.ticksRoundToMilliseconds(System.DateTime.Now.Ticks - receivedTimeTicks);
			// Example: remain 5000 ms and arrival 1200 ms ago gives 3800. Arrival 6000 ms ago
			// gives a negative value, which is stored as 0.
			long retainMsTime = status.remain - elapsedMsTime;
			status.remain = retainMsTime <= 0 ? 0 : retainMsTime;
		}
		// TEquipedProp调整
		private TEquipedProp adjustRemainTime(long receivedTimeTicks, TEquipedProp prop)
		{
			// These overloads match PropAction<long, T>, so the handlers pass adjustRemainTime as
			// preEvent and the overload is chosen by T.
			prop.statusInfo = adjustRemainTime(receivedTimeTicks, prop.statusInfo);
			return prop;
		}
		// TEquipedPropStatus调整
		private TEquipedPropStatus adjustRemainTime(long receivedTimeTicks, TEquipedPropStatus status)
		{
			adjustRemainTime(receivedTimeTicks, ref status);
			return status;
		}
		// TPropOperateResult调整
		private TPropOperateResult adjustRemainTime(long receivedTimeTicks, TPropOperateResult result)
		{
			adjustRemainTime(receivedTimeTicks, ref result.statusInfo);
			return result;
		}

		void didReceivePropsInfo(List<string> strList, long receivedTimeTicks)
		{
			// Field 1 holds the seat index and field 2 the JSON body. A bad seat index throws
			// here, outside the try in processReceiveMsg.
			var seatIndex = int.Parse(strList[1]);
			processReceiveMsg<TEquipedProp>(seatIndex, strList[2], PropInfoEvents, receivedTimeTicks, adjustRemainTime);
		}

		void didReceiveLaunch(List<string> strList, long receivedTimeTicks)
		{
			processReceiveMsg<TPropOperateResult>(strList[2], PropLaunchEvents, receivedTimeTicks, adjustRemainTime);
		}

		void didReceiveStatus(List<string> strList, long receivedTimeTicks)
		{
			processReceiveMsg<TEquipedPropStatus>(strList[2], PropStatusEvents, receivedTimeTicks, adjustRemainTime);
		}

		void didReceiveReward(List<string> strList, long receivedTimeTicks)
		{
			// The fields after the first come in seat/JSON pairs. Count 5 gives (5-1)/2 = 2 pairs,
			// at fields 1,2 and 3,4; an odd leftover field is ignored. There is no try here, so
			// one bad pair stops the whole message.
			var count = (strList.Count - 1) / 2;
			var result = new TPlayerPropRewards[count];
			for (int i = 0; i < count; i++)
			{
				result[i].seatIndex = int.Parse(strList[1 + i * 2]);
				result[i].reward = LitJson.JsonMapper.ToObject<TEquipedPropRewards>(strList[2 + i * 2]);
				adjustRemainTime(receivedTimeTicks, ref result[i].reward.statusInfo);
			}

			TextLog.writeLineWithParams(TLogType.ltAssert, "didReceiveReward: " + result.Length);
			PropRewardEvents.Invoke(result);
		}

		void didReceiveUpgrade(List<string> strList, long receivedTimeTicks)
		{
			processReceiveMsg<TPropOperateResult>(strList[2], PropUpgradeEvents, receivedTimeTicks, adjustRemainTime);
		}

		void didReceiveRequirement(List<string> strList, long receivedTimeTicks)
		{
			// Requirement data carries no remaining time, so no correction is applied.
			processReceiveMsg<TPropRequirement>(strList[2], PropRequirementEvents);
		}

		void didReceiveResurrection(List<string> strList, long receivedTimeTicks)
		{
			processReceiveMsg<TPropOperateResult>(strList[2], PropResurrectionEvents, receivedTimeTicks, adjustRemainTime);
		}

        void didReceiveMoneyChanged(List<string> strList, long receivedTimeTicks)
        {
            // Money changes are not time-corrected either. The seat index comes from field 1.
            processReceiveMsg<TEquipedMoneyChange>(int.Parse(strList[1]), strList[2], PropMoneyChangedEvents);
        }

		/// <summary>
		/// Returns false and logs the message when parsing, the correction or an invoked listener
		/// throws. receivedTimeTicks is only read when preEvent is given.
		/// </summary>
		bool processReceiveMsg<T>(string strValue, UnityEngine.Events.UnityEvent<T> events, long receivedTimeTicks = 0, PropAction<long, T> preEvent = null)
		{
			var result = true;
			string error = string.Empty;
			try
			{
				var value = LitJson.JsonMapper.ToObject<T>(strValue);
				if (preEvent != null)
					value = preEvent(receivedTimeTicks, value);
				events.Invoke(value);
			}
			catch (System.Exception e)
			{
                error = e.Message;
				result = false;
			}

			if (!result)
			{
				TextLog.writeLine(TLogType.ltError, "processReceiveMsg Exception! " + error);
			}

			return result;
		}

        /// <summary>
        /// Same as the overload above, but passes the seat index on to two-argument listeners.
        /// </summary>
        bool processReceiveMsg<T>(int seatIdx, string strValue, UnityEngine.Events.UnityEvent<int, T> events, long receivedTimeTicks = 0, PropAction<long, T> preEvent = null)
        {
            var result = true;
            string error = string.Empty;
            try
            {
                var value = LitJson.JsonMapper.ToObject<T>(strValue);
                if (preEvent != null)
                    value = preEvent(receivedTimeTicks, value);
				events.Invoke(seatIdx, value);
            }
            catch (System.Exception e)
            {
                error = e.Message;
                result = false;
            }

            if (!result)
            {
                TextLog.writeLine(TLogType.ltError, "processReceiveMsg Exception! " + error);
            }

            return result;
        }

		public void requireLaunchProp(string propID)
		{
			// The result of sendData is discarded, so a missing net client goes unnoticed by the
			// caller. Any reply comes back through the registered handlers.
			var s = PropClientMsgFormat.formatRequestToLaunch(propID);
			sendData(s);
		}

		public void requireUpgradeProp(string propID)
		{
			var s = PropClientMsgFormat.formatRequestToUpgrade(propID);
			sendData(s);
		}

		public void requireQueryPropStatus(string propID)
		{
			var s = PropClientMsgFormat.formatRequestToQueryStatus(propID);
			sendData(s);
		}

		public void requireResurrectionProp(string propID)
		{
			var s = PropClientMsgFormat.formatRequestToResurrection(propID);
			sendData(s);
		}

		protected bool sendData(List<string> strList)
		{
			// The list is logged even when no net client is set. In that case the method returns
			// false without sending.
			GameBase.EngineImport.UnityImport.printStringList("SendMsg:", strList, System.DateTime.Now.Ticks);
			return m_NetClient != null && m_NetClient.sendData(SysImport.getDefaultEncoding(), m_CustomCommunicationEncoding, strList);
		}
        #endregion
	}
}
