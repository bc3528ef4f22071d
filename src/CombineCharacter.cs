/*
 * Builds and configures a seat's character avatar on top of AvatarBase and marks robot players by
 * their outfit. createAvatar and createRandomAvatar record the seat first. doOnGenerator then
 * finds the attachment points, hands the stored event delegate to the model's CharacterCfg and
 * turns the avatar by that seat's angle offset. setDelegate may run before or after generation,
 * and clearAll detaches the delegate before the base cleanup.
 */
using UnityEngine;
using GameBase;
using GameBase.Avatar;

public class CombineCharacter : GameBase.Avatar.AvatarBase {

	private int m_SeatFlag = 0;
    public static readonly string csRobotDressId = "maleGeneric/cloth_5/mat0";

    private IAvatarsEvent m_Delegate = null;
    CharacterCfg m_AvatarCfg = null;
    TAvatarLocations m_Locations = new TAvatarLocations();
    object m_RefObjParam = null;
    int m_IntParam = 0;
    private UnityEngine.Vector3 m_SrcPosition = UnityEngine.Vector3.zero;
    private UnityEngine.Vector3 m_SrcEulerAngles = UnityEngine.Vector3.zero;
    /// <summary>
    /// Set once, so the first position and rotation stay the reference for every later generation.
    /// </summary>
    private bool m_IsSavedSrcInfo = false;

    private void initDefaultTransform() {
        if (!m_IsSavedSrcInfo) {
            m_IsSavedSrcInfo = true;
            m_SrcPosition = this.transform.position;
            m_SrcEulerAngles = this.transform.eulerAngles;
        }
    }
    protected override void doOnGenerator()
    {
        m_Locations.findLocations(m_Character.transform);
        initDefaultTransform();
        m_AvatarCfg = m_Character.GetComponent<CharacterCfg>();
        m_AvatarCfg.setDelegate(m_Delegate);
        // The offset is added to the saved rotation, not the current one, so regenerating does not
        // stack turns: saved (0,90,0) plus offset (0,180,0) gives (0,270,0) every time.
        this.transform.eulerAngles = m_SrcEulerAngles + m_AvatarCfg.getAngleOffset(m_SeatFlag);
        m_AvatarCfg.reset();
    }
    public override void clearAll()
    {
        m_Locations.clear();
        if (m_AvatarCfg != null)
        {
            m_AvatarCfg.setDelegate(null);
            m_AvatarCfg = null;
        }
        base.clearAll();
    }
    /// <summary>
    /// Builds an item of the given category from the fixed robot outfit key.
    /// </summary>
    public static GameBase.TAvatarItem getRobotAvatarItem(GameBase.TSex sx, string category)
    {
        GameBase.TAvatarItem ret = new GameBase.TAvatarItem();
        ret.clear();
        ret.type = category;
        GameBase.TAvatarDefinitions.parseCombineAvatarKey(csRobotDressId, ref ret);
        return ret;
    }
    public bool getPlayerIsRobot(GameBase.TAvatarType avatarType)
    {
        if (avatarType == null) return false;
        // A player counts as a robot when the cloth combine id equals the robot outfit key,
        // ignoring case. A null type is never a robot.
        return GameBase.SysImport.strIsEqualIgnoreCase(csRobotDressId, avatarType.cloth.combineId);
    }
    public bool IsRobot{ get{ return getPlayerIsRobot(m_AvatarType); } }
    public bool updateAvatar(GameBase.TAvatarType avatarType)
    {
        return base.updateAvatar(avatarType, !getPlayerIsRobot(avatarType));
    }
    public void createAvatar(GameBase.TSex gender, GameBase.TAvatarType avatarType, int seatFlag = 0)
    {
        m_SeatFlag = seatFlag;
        base.createAvatar(gender, avatarType, !getPlayerIsRobot(avatarType));
    }
    public void createRandomAvatar(GameBase.TSex gender, int seatFlag = 0)
    {
        m_SeatFlag = seatFlag;
        base.createRandomAvatar(gender, true);
    }
    public void setDelegate(IAvatarsEvent eventDelegate)
    {
        m_Delegate = eventDelegate;
        if (m_AvatarCfg != null)
        {
            // Passed on at once when a model exists; otherwise doOnGenerator applies it later.
            m_AvatarCfg.setDelegate(m_Delegate);
        }
    }
    public int intParam { get { return m_IntParam; } set { m_IntParam = value; } }
    public object refObjParam { get { return m_RefObjParam; } set { m_RefObjParam = value; } }
    public TAvatarLocations Locations { get { return m_Locations; } }
    public CharacterCfg refCharacterCfg { get { return m_AvatarCfg; } }
}
