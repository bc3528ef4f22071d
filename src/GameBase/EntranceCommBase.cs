/*
 * Drives the entrance-server sign-in conversation. signIn records the target and opens a
 * connection under a timeout, and didReceiveNetState sends the login request once the connection
 * is up. The handlers bound in registerMsgProcs then fill the shared EntranceCommDataBase as
 * tagged string messages arrive, with each list holding the message's fields from index 1. A
 * failure at any stage goes through processErr, which stores the result and tells the delegate at
 * once. A successful logon is only reported when the server-list completion message arrives, using
 * the result the logon reply stored. update must be called regularly, because it advances the
 * timer and pumps the dispatcher that calls these handlers.
 */
using System.Collections.Generic;

namespace GameBase {
  public class EntranceCommBase : CommBase {
    /// <summary>
    /// Key of the timer entry that guards the connect step; signIn registers it and any network
    /// state change removes it.
    /// </summary>
    private const string csConnectionTimer = "Connection_Timer";
    protected EntranceCommDataBase m_CommDataBase;
    protected IEntranceCommDelegateBase m_DelegateBase;
    
    /// <summary>
    /// Common exit for every failed stage. It stores the result, so signIn stays blocked until the
    /// data is cleared, clears the timer, and then passes the result and message text to the
    /// delegate if one is set.
    /// </summary>
    protected void processErr(TLoginResult result, string err) {
      m_CommDataBase.m_LoginResult = result;
      m_Timer.clear();
      if (m_DelegateBase != null)
        m_DelegateBase.didReceiveSignInCompletion(result, err);
    }

    protected void didReceiveLogonMsg(List<string> strList, long receivedTimeTicks) {
      m_Timer.clear();
      // Field 1 is the result word, compared in lower case, so "Success" and "SUCCESS" both take
      // the first case; field 2 is not read here.
      var logonResult = strList[1].ToLower();
      switch (logonResult) {
        case "success":
          // Fields 3 and 4 must be integer text, since int.Parse throws on anything else. No
          // delegate call is made here; success is reported later by
          // didReceiveServerInfoCompletionMsg.
          m_CommDataBase.m_ChatInterval_Ms = int.Parse(strList[3]);
          m_CommDataBase.m_MaxChatCount = int.Parse(strList[4]);
          m_CommDataBase.m_ServerVersion = strList[5];
          m_CommDataBase.m_LoginResult = TLoginResult.lrSuccess;
          break;
        case "resetpassword":
          processErr(TLoginResult.lrMustResetPassword, GameMsgBase.csMustResetPassword);
          break;
        case "unregister":
          processErr(TLoginResult.lrUnregister, GameMsgBase.csUnregisterErr);
          break;
        // An account without an avatar is not treated as an error; like success, this result waits
        // for the completion message.
        case "create_avatar":
          m_CommDataBase.m_LoginResult = TLoginResult.lrEmptyAvatar;
          break;
        // An unknown word leaves m_LoginResult at its earlier value, normally lrLogging as set by
        // signIn.
        default: break;
      }
    }

    protected void didReceiveDressConfigUpdated(List<string> strList, long receivedTimeTicks) {
      if (m_DelegateBase != null)
        m_DelegateBase.updateDressConfig();
    }

    protected virtual void didReceiveDressExpired(List<string> strList, long receivedTimeTicks) {
      m_CommDataBase.m_DressExpiredMessage = parseDressExpiredMessage(strList);
    }

    protected void didReceiveUserInfoMsg(List<string> strList, long receivedTimeTicks) {
      TCharacterBase charBase = m_CommDataBase.m_Character;
      analyzePlayerBaseInfo(ref charBase, strList);
    }

    protected void didReceivePromotions(List<string> strList, long receivedTimeTicks) {
      // Only the arrival of this message matters; its fields are ignored.
      m_CommDataBase.m_IsPromotionsExist = true;
    }

    protected void didReceiveAvatarStart(List<string> strList, long receivedTimeTicks) {
      var userName = strList[1];
      TCharacterBase charBase = m_CommDataBase.m_Character;
      // Avatar messages can name other players, and only those for the signed-in character,
      // matched case-insensitively, touch its avatar. The start message empties the avatar so the
      // item messages that follow rebuild it from scratch.
      if (charBase.m_Name.strIsEqualIgnoreCase(userName))
        charBase.m_Avatar.clear();
    }

    protected void didReceiveAvatarItem(List<string> strList, long receivedTimeTicks) {
      var userName = strList[1];
      TCharacterBase charBase = m_CommDataBase.m_Character;
      // Each item message adds to the avatar that the matching start message cleared.
      if (charBase.m_Name.strIsEqualIgnoreCase(userName))
        analyzeAvatarInfo(ref charBase.m_Avatar, strList);
    }

    /// <summary>
    /// The end marker has no work in this class; a subclass can override it to act once all items
    /// are in.
    /// </summary>
    protected virtual void didReceiveAvatarEnd(List<string> strList,long receivedTimeTicks) {

    }

    protected void didReceiveGuideMessage(List<string> strList, long receivedTimeTicks) {
      var guideMsg = parseGuideMessage(strList);
      // Only in-game guides that name a target scene change the stored scene id; any other guide
      // is parsed and dropped.
      if (guideMsg.type == TGuideMessageType.gmInGame &&
          !string.IsNullOrEmpty(guideMsg.targetSceneId)) {
        m_CommDataBase.m_RunningScenesId = guideMsg.targetSceneId;
      }
    }

    protected void didReceiveRechargeProps(List<string> strList, long receivedTimeTicks) {
      var userName = strList[1];
      TCharacterBase charBase = m_CommDataBase.m_Character;
      // The recharge resource in field 2 is stored as text, and only when the message is for the
      // signed-in character.
      if (charBase.m_Name.strIsEqualIgnoreCase(userName)) {
        m_CommDataBase.m_RechargePropResource = strList[2];
      }
    }

    protected void didReceiveServerErrorMsg(List<string> strList, long receivedTimeTicks) {
      // All fields from index 1 onward are joined into the error text that the delegate receives.
      processErr(TLoginResult.lrUnknownError, GameBaseFuncs.strListToString(strList, 1, string.Empty));
    }

    /// <summary>
    /// Called once per server in the list reply. Each call appends, so entries add up across
    /// messages until EntranceCommDataBase.clear runs.
    /// </summary>
    protected virtual void didReceiveServerInfoMsg(List<string> strList, long receivedTimeTicks) {
      var serverBase = new TGameServerBase();
      serverBase.reset();
      serverBase.m_ServerName = strList[1];
      serverBase.m_HostName = strList[2];
      // Fields 3 to 10 must be numeric text, since the int, ulong and long parsers throw on
      // anything else. The enum casts accept any integer, even one with no named member.
      serverBase.m_Port = int.Parse(strList[3]);
      serverBase.m_Multiple = ulong.Parse(strList[4]);
      serverBase.m_LeastMoney = long.Parse(strList[5]);
      serverBase.m_ServerId = strList[6];
      serverBase.m_ServerType = (TServerType)int.Parse(strList[7]);
      serverBase.m_MoneyType = (TMoneyType)int.Parse(strList[8]);
      serverBase.m_LeastLevel = int.Parse(strList[9]);
      serverBase.m_State = (TGameServerState)int.Parse(strList[10]);
      m_CommDataBase.addServer(serverBase);
    }

    protected void didReceiveServerInfoCompletionMsg(List<string> strList, long receivedTimeTicks) {
      // Marks the end of the server list. This is the point where success, or lrEmptyAvatar,
      // reaches the delegate, with an empty message.
      m_Timer.clear();
      if (m_DelegateBase != null)
        m_DelegateBase.didReceiveSignInCompletion(m_CommDataBase.m_LoginResult,string.Empty);
    }
    
    void didReceivUserRegion(List<string> strList, long receivedTimeTicks) {
      // Region fields 1 and 2 replace the character's whole region value.
      TRegion m_Region = default(TRegion);
      m_Region.regionID = strList[1];
      m_Region.regionName = strList[2];
      m_CommDataBase.m_Character.m_Region = m_Region;
    }

    void didReceivUserConsortiaInfo(List<string> strList, long receivedTimeTicks) {
      TConsortiaInfo m_Consortia = default(TConsortiaInfo);
      // Field 1 is skipped; name, level and prestige come from fields 2 to 4.
      m_Consortia.Name = strList[2];
      m_Consortia.Level = int.Parse(strList[3]);
      m_Consortia.Prestige = int.Parse(strList[4]);
      m_CommDataBase.m_Character.m_Consortia = m_Consortia;
    }

    /// <summary>
    /// Binds each entrance tag to its handler on the default channel. With no dispatcher nothing is
    /// bound, and no message is ever handled.
    /// </summary>
    protected override void registerMsgProcs() {
      if (m_Dispatcher != null) {
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shLogon, didReceiveLogonMsg,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shGuideMessage, didReceiveGuideMessage,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shPromotions, didReceivePromotions,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shAvatarOverdueMessage, didReceiveDressExpired, 
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shRechargePropsInfo, didReceiveRechargeProps,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shPlayerInfo, didReceiveUserInfoMsg,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shPlayerRegion, didReceivUserRegion,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shConsortiaInfo, didReceivUserConsortiaInfo,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shAvatarStart,didReceiveAvatarStart,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shAvatarItem,didReceiveAvatarItem,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shAvatarEnd, didReceiveAvatarEnd,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shDressConfigUpdated,didReceiveDressConfigUpdated,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shError, didReceiveServerErrorMsg,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shServerInfo, didReceiveServerInfoMsg,
                                     DispatchMessage.TChannel.chDefault);
        m_Dispatcher.registerMsgProc(EntranceServerMsgType.shRefreshServersCompletion, didReceiveServerInfoCompletionMsg,
                                     DispatchMessage.TChannel.chDefault);
      }
    }

    /// <summary>
    /// Shared by the connect timer and the logon timer. mustRemove stays false, and processErr then
    /// clears the timer and reports lrTimeOut.
    /// </summary>
    protected void didReceiveTimeOut(string msgId,out bool mustRemove) {
      mustRemove = false;
      processErr(TLoginResult.lrTimeOut, GameMsgBase.csTimeOut);
    }

    /// <summary>
    /// With networking on, the timer advances and messages dispatch only while both dispatcher and
    /// client exist. With networking off, queued messages are still dispatched with the flag false,
    /// but no timeouts run. The out list is not used.
    /// </summary>
    public override void update(long msElapsed) {
      if (m_IsNeedNet) {
        if ((m_Dispatcher != null) && m_Client != null) {
          if (m_Timer != null) m_Timer.update(msElapsed);
          if (m_Dispatcher != null) {
            List<string> msgList;
            m_Dispatcher.dispatchMessage(true,out msgList);
          }
        }
      }else {
          if (m_Dispatcher != null) {
            List<string> msgList;
            m_Dispatcher.dispatchMessage(false,out msgList);
          }
      }
    }

    public override void didReceiveNetState(TNetStateInfo netStateInfo) {
      // Any state change ends the wait for a connection, so the connect timeout is dropped first.
      m_Timer.unregisterMsg(csConnectionTimer);
      if (netStateInfo.state == TNetState.nsConnected) {
        // Once connected, the login request goes out and a second timeout starts. A logon reply
        // clears that timeout; if none arrives it is reported the same way as the first.
        sendData(getEntranceLoginInfos(m_CommDataBase.m_LoginInfo));
        m_Timer.registerMsg(ChatServerMsgType.chLogon, didReceiveTimeOut, (int)TTimeConst.minutes * TTimeConst.csMsPerSec / 3);
      }

      // Every state other than none and connected counts as a network failure, with the state's
      // info text as the message.
      if (netStateInfo.state != TNetState.nsNone && netStateInfo.state != TNetState.nsConnected) {
        processErr(TLoginResult.lrNetError, netStateInfo.info);
      }
    }

    /// <summary>
    /// A subclass can override this to send a different list of login fields.
    /// </summary>
    protected virtual List<string> getEntranceLoginInfos(TLoginInfo info) {
      return EntranceClientMsgFormat.formatLoginInfos(info);
    }

    // Public members

    public override void closeComm() {
      // The delegate is dropped first, so nothing is reported back while the base class closes or
      // afterwards.
      setDelegateBase(null);
      base.closeComm();
    }

    /// <summary>
    /// Must run before signIn or any handler, because those use m_CommDataBase without a null
    /// check.
    /// </summary>
    public void initCustomInfos() {
      m_CommDataBase = new EntranceCommDataBase();
      m_CommDataBase.clear();
    }

    public void setDelegateBase(IEntranceCommDelegateBase delegateBase) {
      m_DelegateBase = delegateBase;
    }

    /// <summary>
    /// Returns an independent copy that a caller can keep after this object closes, or null before
    /// initCustomInfos has run.
    /// </summary>
    public EntranceCommDataBase cloneDataBase() {
      if (m_CommDataBase != null)
        return m_CommDataBase.deepCopy();
      return null;
    }

    /// <summary>
    /// Live shared data that keeps changing as handlers run, unlike the result of cloneDataBase.
    /// </summary>
    public EntranceCommDataBase refDataBase {
      get { return m_CommDataBase; }
    }

    public bool signIn(string hostName, int port, TLoginInfo info) {
      // Sign-in only starts from lrNone. A second call while signing in, or after any result,
      // returns false until clear resets the data.
      if (m_CommDataBase.m_LoginResult == TLoginResult.lrNone) {
        m_CommDataBase.m_LoginResult = TLoginResult.lrLogging;
        m_CommDataBase.m_LoginInfo = info;
        m_CommDataBase.m_HostName = hostName;
        m_CommDataBase.m_Port = port;
        // The timer is armed before connecting, so a connect that never reports a state still ends
        // with lrTimeOut once 20000 has elapsed.
        m_Timer.registerMsg(csConnectionTimer, didReceiveTimeOut, 20000);
        m_Client.connect(m_CommDataBase.m_HostName, m_CommDataBase.m_Port);
        return true;
      }
      return false;
    }
  }
}
