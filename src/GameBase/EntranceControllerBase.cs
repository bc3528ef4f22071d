/*
 * Connects the entrance comm object to the entrance scene. init makes this controller the delegate
 * of both, and update ticks them in that order. Sign-in results pass from the comm side to the
 * scene. When the scene finishes, the controller hands a copy of the sign-in data to its own
 * delegate.
 */
using UnityEngine;

namespace GameBase {
  public class EntranceControllerBase : IControllerBase, IEntranceCommDelegateBase, IEntranceSceneBaseDelegate {
    protected EntranceCommBase m_EntranceCommBase;
    protected IEntranceSceneBase m_EntranceSceneBase;
    protected IEntranceControllerDelegate m_Delegate;
    
    public void setDelegate(IEntranceControllerDelegate ctrlDelegate) {
      m_Delegate = ctrlDelegate;
    }

    public EntranceCommDataBase requireCloneData() {
      if (m_EntranceCommBase != null)
        return m_EntranceCommBase.cloneDataBase();
      return null;
    }

    public void signIn(TLoginInfo loginInfo) {
      if (m_EntranceCommBase != null) {
        // Host and port come from global config. The false that signIn returns when a sign-in is
        // already under way is ignored.
        m_EntranceCommBase.signIn(Configs.g_EntranceHost, TOnlineGameInfos.instance().port, loginInfo);
      }
    }

    public void requireSceneCompletion(IEntranceSceneBase scene, TGameServerBase joinedServer) {
      EntranceCommDataBase cloneDate = null;
      // Data is copied only when a server was joined; otherwise the delegate gets null together
      // with a false flag.
      if ((m_EntranceCommBase != null) && joinedServer != null)
        cloneDate = m_EntranceCommBase.cloneDataBase();

      if (m_Delegate != null)
        m_Delegate.didReceiveExitEntrance(this, joinedServer != null, joinedServer, cloneDate);
    }

    public void close() {
      // The comm is closed before the scene is unlinked; closing it clears its delegate, so no
      // late result can reach the scene.
      if (m_EntranceCommBase != null) {
        m_EntranceCommBase.closeComm();
        m_EntranceCommBase = null;
      }

      if (m_EntranceSceneBase != null) {
        m_EntranceSceneBase.setDelegateBase(null);
        m_EntranceSceneBase = null;
      }
    }

    public virtual void updateDressConfig() {
    }
    
    // From IEntranceCommDelegateBase
    public void didReceiveSignInCompletion(TLoginResult result, string info) {
      if (m_EntranceSceneBase != null)
        m_EntranceSceneBase.didReceiveSignInCompletion(result, info);
    }

    // From IControllerBase
    public override void update(long msElapsed) {
      if (m_EntranceCommBase != null)
        m_EntranceCommBase.update(msElapsed);

      if (m_EntranceSceneBase != null) 
        m_EntranceSceneBase.update(msElapsed);
    }

    public void init(CommBase commBase, IEntranceSceneBase sceneBase) {
      // A CommBase of any other type throws InvalidCastException here, while null passes through
      // as null.
      m_EntranceCommBase = (EntranceCommBase)commBase;
      m_EntranceSceneBase = sceneBase;
      if (m_EntranceCommBase != null)
        m_EntranceCommBase.setDelegateBase(this);
      if (m_EntranceSceneBase != null)
        m_EntranceSceneBase.setDelegateBase(this);
    }
  }
}
