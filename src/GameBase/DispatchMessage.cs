/*
 * Queues received messages, each a string list whose first item is its message ID, and hands one
 * per dispatchMessage call to the handler registered for that ID. Messages come from the network
 * client, which is drained on each call that needs the network, or from pushMessage. A global
 * super-block count stops all dispatch, and per-channel counts hold back that channel's messages.
 * Held messages keep their place in the queue while later unblocked ones pass them.
 */
using System.Collections.Generic;

namespace GameBase
{
	public class DispatchMessage
	{
		public delegate void TMessageProc(List<string> strList, long receivedTimeTicks);
		
		public enum TChannel
		{
			chDefault = 0,
			ch1 = 1,
			ch2 = 2,
			ch3 = 3,
			ch4 = 4,
			ch5 = 5
		}
		
		struct TDispatchData
		{
			public List<string> data;
			public long receivedTimeTicks;
		}
		
		private List<TDispatchData> m_DataList = new List<TDispatchData>();
		private Dictionary<string, TMessageProc> m_MsgProcDictionary = new Dictionary<string, TMessageProc>();
		/// <summary>
		/// Per-channel block counts: a channel with no entry or a count of 0 is open.
		/// </summary>
		private Dictionary<TChannel,int> m_ChannelType = new Dictionary<TChannel, int>();
		/// <summary>
		/// Maps each message ID to its channel; IDs not in this map are never held back by a
		/// channel.
		/// </summary>
		private Dictionary<string, TChannel> m_MessageChannelMap = new Dictionary<string, TChannel>();
		private System.Text.Encoding m_CustomEncoding = null;
		private CardNetClient m_CardGameNetClient = null;
        private int m_SuperBlockCount = 0;
		
		public DispatchMessage()
		{
		}
		
		private bool getIsCanDispatchMsg(string messageID)
		{
            // Example: retaining ch1 twice and releasing it once leaves a count of 1, so every
            // message mapped to ch1 waits. IDs with no mapping pass whenever the super count is 0.
            if (m_SuperBlockCount > 0)
            {
                return false;
            }
            
			if (m_MessageChannelMap.ContainsKey(messageID))
			{
				var channelType = m_MessageChannelMap[messageID];
				return (false == m_ChannelType.ContainsKey(channelType) || m_ChannelType[channelType] == 0); 
			}
			else
			{
				return true;
			}
		}
		
		private bool getIsCanReadMsgFromCache(bool isNeedNetwork)
		{
            // Any nonzero count stops reading the queue, including a negative one left by extra
            // releases.
            if (m_SuperBlockCount != 0)
            {
                return false;
            }
            
			if (true == isNeedNetwork && null == m_CardGameNetClient)
			{
				return false;
			}
			return true;
		}
		
		private bool readMessageFromCache(bool isNeedNetwork, out List<string> strList, out long msgReceivedTimeTicks)
		{
			strList = null;
			msgReceivedTimeTicks = 0;
			// Scans in arrival order and takes the first dispatchable message, so a blocked one
			// keeps its place while later messages go ahead. Reading data[0] requires a non-empty
			// list.
			for (int i=0; getIsCanReadMsgFromCache(isNeedNetwork) && i<m_DataList.Count; i++)
			{
				TDispatchData dispatchData = m_DataList[i];
				string messageID = dispatchData.data[0];
				if (this.getIsCanDispatchMsg(messageID))
				{
					strList = dispatchData.data;
					msgReceivedTimeTicks = dispatchData.receivedTimeTicks;
					m_DataList.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		
		private void readMessageFromNetwork()
		{
			List<string> strList;
			long receivedTimeTicks;
			// Drains every packet available. Empty lists are dropped, and a readData failure ends
			// the drain for this call.
			while (null != m_CardGameNetClient &&
			       m_CardGameNetClient.readData(this.CommunicationEncoding, GameBase.SysImport.getDefaultEncoding(), out strList, out receivedTimeTicks))
			{
				if (strList.Count > 0)
				{
					TDispatchData data;
					data.data = strList;
					data.receivedTimeTicks = receivedTimeTicks;
					m_DataList.Add(data);
                    GameBase.EngineImport.UnityImport.printStringList("ReceivedMsg:", strList, receivedTimeTicks);
				}
			}
        }

        public void setNetIO(CardNetClient netClient)
		{
			m_CardGameNetClient = netClient;
		}
		
		public void retainSuperBlockCount()
		{
			m_SuperBlockCount++;

            TextLog.writeLine(TLogType.ltAssert, "retainSuperBlockCount: " + m_SuperBlockCount.ToString());
		}
		
		public void releaseSuperBlockCount()
		{
			m_SuperBlockCount--;

            TextLog.writeLine(TLogType.ltAssert, "releaseSuperBlockCount: " + m_SuperBlockCount.ToString());
		}
        
        public void RetainBlockCount(TChannel channel)
        {
			if (!m_ChannelType.ContainsKey(channel))
			{
				m_ChannelType[channel] = 0;
			}
			m_ChannelType[channel]++;

            TextLog.writeLineWithParams(TLogType.ltAssert, "RetainBlockCount: {0}, {1}", new object[]{channel, m_ChannelType[channel]});
        }
        
        public void ReleaseBlockCount(TChannel channel)
		{
			int count = 0;
			// Releasing an unregistered channel changes nothing and logs 0. Extra releases drive a
			// count below 0, which still blocks.
			if (m_ChannelType.ContainsKey(channel))
			{
				m_ChannelType[channel]--;
				count = m_ChannelType[channel];
			}

            TextLog.writeLineWithParams(TLogType.ltAssert, "ReleaseBlockCount: {0}, {1}", new object[]{channel, count});
		}
		
		public bool registerMsgProc(string messageID, TMessageProc msgProc, TChannel channel = DispatchMessage.TChannel.chDefault)
		{
			// Registering an ID again replaces its handler and channel. The channel count is
			// created at 0 only if absent, so any existing block stays in force.
			m_MessageChannelMap[messageID] = channel;
			if (!m_ChannelType.ContainsKey(channel))
			{
				m_ChannelType[channel] = 0;
			}

			m_MsgProcDictionary[messageID] = msgProc;
            return true;
		}
		
		/// <summary>
		/// Returns true only when a handler was removed.
		/// </summary>
		public bool removeMsgProc(string messageID) 
		{
			if (m_MessageChannelMap.ContainsKey(messageID))
			{
				m_MessageChannelMap.Remove(messageID);
			}
			if (m_MsgProcDictionary.ContainsKey(messageID))
			{
				m_MsgProcDictionary.Remove(messageID);
				return true;
			}
			return false;
		}
		
		public bool dispatchMessage(bool isNeedNetwork, out List<string> data)
		{
			data = null;
			if (true == isNeedNetwork)
			{
				this.readMessageFromNetwork();
			}
			
			long receivedTimeTicks;
			// Returns true whenever a message is taken from the queue, even if it has no handler
			// or a null one. Such a message is dropped, though data still hands it to the caller.
			if (true == this.readMessageFromCache(isNeedNetwork, out data, out receivedTimeTicks))
			{
				var messageID = data[0];
				if (m_MsgProcDictionary.ContainsKey(messageID))
				{
					var msgProc = m_MsgProcDictionary[messageID];
					if (null != msgProc)
					{
						GameBase.EngineImport.UnityImport.printStringList("toDisposeMsg:", data, receivedTimeTicks);
						msgProc(data, receivedTimeTicks);
					}
				}
				return true;
			}
			return false;
        }

        /// <summary>
        /// Pushed messages join the same queue behind those already waiting, and need at least one
        /// item by the time they are dispatched.
        /// </summary>
        public void pushMessage(List<string> data, long timeTicks)
        {
			TDispatchData pushData;
			pushData.data = data;
			pushData.receivedTimeTicks = timeTicks;
			m_DataList.Add(pushData);
        }

		/// <summary>
		/// The queue is kept, so messages already waiting are later taken with no handler and
		/// dropped.
		/// </summary>
		public void clear()
		{
			m_MsgProcDictionary.Clear();
			m_ChannelType.Clear();
			m_MessageChannelMap.Clear();
		}

		public void clear(TChannel channel)
		{
			m_ChannelType.Remove(channel);
			// IDs are collected first because removing entries from a dictionary while enumerating
			// it throws.
			List<string> deletedMessage = new List<string>();
			foreach (var keyValue in m_MessageChannelMap)
			{
				if (keyValue.Value == channel)
				{
					deletedMessage.Add(keyValue.Key);
				}
			}

			foreach (var messageID in deletedMessage)
			{
				m_MsgProcDictionary.Remove(messageID);
				m_MessageChannelMap.Remove(messageID);
			}
		}
		
		/// <summary>
		/// Used as the source encoding when reading from the client, converting into the default
		/// encoding.
		/// </summary>
		public System.Text.Encoding CommunicationEncoding
		{
			get
			{
				if (null != m_CustomEncoding)
				{
					return m_CustomEncoding;
				}
				return GameBase.SysImport.getCommunicationEncoding();
			}
			set
			{
				m_CustomEncoding = value;
			}
		}
	}
}
