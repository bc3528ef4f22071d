/*
 * Sends and receives string-list messages over an AsyncTcpClient. Outgoing lists are packed by
 * CardDataPack under a rolling one-byte pack ID, and each received packet is unpacked back into a
 * list. close resets the ID, so each new connection numbers again from 1.
 */
using System.Collections.Generic;
using System.Text;

namespace GameBase
{
    public class CardNetClient : IModelSendData
    {
        private AsyncTcpClient m_NetCtrl;
        private const int MinPackID = 1;
        private int m_PackID = MinPackID;

        public CardNetClient()
        {
            m_NetCtrl = new AsyncTcpClient();
        }
        

        /// <summary>
        /// Returns the current ID and advances it, wrapping after 255 back to MinPackID, so IDs
        /// cycle through 1..255 and 0 is never used.
        /// </summary>
        byte getPackID()
        {
            var result = m_PackID;
            m_PackID++;
            if (m_PackID > 255)
            {
                m_PackID = MinPackID;
            }
            return (byte)result;
        }
        
        void resetPackID()
        {
            m_PackID = MinPackID;
        }
        
        public void connect(string hostName, int port)
        {
            m_NetCtrl.connect(hostName, port);
        }
        
        public bool sendData(Encoding srcEncoding, Encoding destEncoding, List<string> strList)
        {
            GameBase.EngineImport.UnityImport.printStringList("SendMsg:", strList, System.DateTime.Now.Ticks);
            byte[] outData;
            int count;
            // An ID is taken even for an empty list. That list gives count 0, so the short-circuit
            // below skips the send and returns false.
            CardDataPack.packageStrList(this.getPackID(), srcEncoding, destEncoding, strList, out outData, out count);
            return (count > 0 && m_NetCtrl.sendData(outData, count));
        }
        
        public bool readData(Encoding srcEncoding, Encoding destEncoding, out List<string> strList, out long receivedTimeTicks)
        {
            receivedTimeTicks = 0;
            strList = null;
            TNetData recvedData;
            // Returns false both when no packet is waiting and when a packet lacks the bracketed
            // first item. In the second case strList is an empty list and the ticks are already
            // set.
            if (m_NetCtrl.readData(out recvedData))
            {
                receivedTimeTicks = recvedData.receivedTimeTicks;
                if (CardDataPack.unpackData(recvedData.data, srcEncoding, destEncoding, out strList))
                {
                    return true;
                }
            }
            return false;
        }
                        
        public void close()
        {
            this.resetPackID();
            m_NetCtrl.close();
        }
        
        public void setDelegate(INetIODelegate ioDelegate)
        {
            if (null != m_NetCtrl)
            {
                m_NetCtrl.setDelegate(ioDelegate);
            }
        }
    }
}
