/*
 * Shows a single clothing item on a preview avatar. SetCloth stores the gender and item and starts
 * a short frame countdown. Update then builds the avatar with only that cloth and gives it this
 * object's layer. It then recentres the avatar vertically.
 */
using UnityEngine;

using GameBase;
using GameBase.Avatar;

public class PropClothPhoto : MonoBehaviour
{
    private const int csWaitFrameCount = 1;

    public BaseCharacter Character;

     
    
    private TSex         m_Gender;
    private TAvatarItem  m_Item;
    /// <summary>
    /// -1 means nothing is pending, while 0 up to csWaitFrameCount counts Updates since SetCloth.
    /// With a wait of 1, the avatar is built on the second Update after SetCloth.
    /// </summary>
    private int          m_ChangedFlag = -1;

    public void SetCloth(TSex gender, TAvatarItem item)
    {
        m_Gender = gender;
        m_Item = item;
        m_ChangedFlag = 0;
    }
    
    void resetPosition()
    {
        if (m_ChangedFlag >= 0)
        {
            Character.transform.localPosition = Vector3.zero;
            // Only the height is shifted: since localPosition was zeroed first, the centre of the
            // rendered bounds ends up at the height of the parent's origin.
            Vector3 vmove = Character.transform.position - Character.refCharacter.renderer.bounds.center;
            vmove.x = vmove.z = 0.0f;
            Character.transform.position += vmove;
        }
    }
	
    
    void Update()
    {
        if (m_ChangedFlag >= 0)
        {
            if (m_ChangedFlag >= csWaitFrameCount)
            {
                Character.transform.localPosition = Vector3.zero;
                
                // 创建衣服
                TAvatarType attype = new TAvatarType();
                attype.setAvatarItemByCategory("cloth", m_Item);

                // Gives the avatar root this object's layer before the avatar is created.
                Character.gameObject.layer = base.gameObject.layer;
                Character.createAvatar(m_Gender, attype);
                Character.Init(false);
                
                resetPosition();
                
                m_ChangedFlag = -1;
            }
            else
            {
                ++m_ChangedFlag;
            }
        }
    }
}
