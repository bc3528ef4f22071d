/*
 * Shows one player's name, region, money, grade and experience, and plays the money, experience
 * and character animations. UpdateInfo stores the player data and refreshes each field. AddMoney
 * changes both the display and that stored data. Start disables the component when a required text
 * or image is unassigned.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using RoomPlayerData;
using GameBase;


public class RoomPlayerInfoSprite : MonoBehaviour {

    public Text textName;
    public Text textRegion;
    public DigitSprite textMoney;      
    public Image ExpProgerss;          
    public Text textGrade;             
    public Text AddExpValue;           
    public Text curExp;                
    public Animator upgradeEffect;     // 升级特效
    public CombineCharacter Character;
    public Animator moneyAniamtor;



    private TCharacterBase m_playerInfo;

    void Start()
    {
        if (textName == null || textRegion == null || textMoney == null || ExpProgerss == null || textGrade == null)
        {
            Debug.Log("player info sprite error!");
            enabled = false;
        }
    }

    public void UpdateMoney(long money)
    {
        textMoney.Value = money;
    }

    /// <summary>
    /// Fires Enlarge, waits 0.167 s, scrolls the digits from the current value to current + change
    /// over 0.3 s, then fires Deflation.
    /// </summary>
    private IEnumerator PlayAddMoney(long changeMoney)
    {
        moneyAniamtor.SetTrigger("Enlarge");

        yield return new WaitForSeconds(0.167f);

        yield return StartCoroutine(CoroutineAnimCreator.DigitSpriteNumScroll(textMoney, textMoney.Value, textMoney.Value + changeMoney, 0.3f));

        moneyAniamtor.SetTrigger("Deflation");
    }

    /// <summary>
    /// The animated path changes the value through the scroll coroutine, the other path adds
    /// directly. The stored player data is updated in both cases.
    /// </summary>
    public void AddMoney(long changeMoney, bool isAnim)
    {
        if(!string.IsNullOrEmpty(textName.text))
        {
            Debug.Log(string.Format("name:{0}\tlocalMoney:{1}\tchangeMoney:{2}", textName.text, textMoney.Value, changeMoney));
        }
        if (isAnim)
        {
            StartCoroutine(PlayAddMoney(changeMoney));
        }
        else
        {
            textMoney.Value += changeMoney;
        }
        if(m_playerInfo != null)
        {
            m_playerInfo.updateMoney(changeMoney);
        }
    }

    public void UpdateGrade(TGrade grade)
    {
        if (textGrade != null)
        {
            textGrade.text = grade.grade.ToString();
        }
        if (ExpProgerss != null)
        {
            // Fill is curExp / upgradeExp in float, so 30 / 120 gives 0.25 and the text shows it
            // in "P" format, such as 25.00 %. A zero upgradeExp yields Infinity or NaN rather than
            // an exception.
            ExpProgerss.fillAmount = grade.curExp * 1.0f / grade.upgradeExp;
        }
        if (curExp != null)
        {
            curExp.text = (grade.curExp * 1.0f / grade.upgradeExp).ToString("P");
        }
    }

    public void UpdateInfo(TCharacterBase playerInfo)
    {
        m_playerInfo = playerInfo;
        textName.text = playerInfo.m_Name;
        textRegion.text = playerInfo.m_Region.regionName;
        UpdateGrade(playerInfo.m_Grade);

        UpdateMoney(playerInfo.m_Chip);

        if (Character != null)
        {
            // The avatar is rebuilt when invalid or when the sex changed; otherwise it is updated
            // in place.
            if(!Character.isValid || Character.sex != playerInfo.m_Sex)
            {
                Character.createAvatar(playerInfo.m_Sex, playerInfo.m_Avatar);
            }
            else
            {
                Character.updateAvatar(playerInfo.m_Avatar);
            }
        }
    }

    public void PlayerOut()
    {
        textName.text = string.Empty;
        textRegion.text = string.Empty;
        textMoney.ClearValue();
        textGrade.text = string.Empty;
        ExpProgerss.fillAmount = 0;
        if (curExp != null)
        {
            curExp.text = string.Empty;
        }
    }

    /// <summary>
    /// A grade rise shows the upgrade text, effect and sound. A gain within the same grade shows
    /// the experience difference. Otherwise the text keeps its last content. After 0.833 s the text
    /// hides and the new grade is applied.
    /// </summary>
    public IEnumerator PlayGradeExpAnimation(TGrade oldGrade, TGrade newGrade)
    {
        AddExpValue.gameObject.SetActive(true);
        if (IsUpdateGrade(oldGrade, newGrade))
        {
            AddExpValue.text = string.Format("升级了！");
            upgradeEffect.SetTrigger("Play");
            AudioSourceMgr.instance().playUpgrade();
        }
        else if (IsGainExperience(oldGrade, newGrade))
        {
            AddExpValue.text = string.Format("经验+{0}", newGrade.curExp - oldGrade.curExp);
        }
        Animator ani = AddExpValue.GetComponent<Animator>();
        ani.SetTrigger("Play");

        yield return new WaitForSeconds(0.833f);

        AddExpValue.gameObject.SetActive(false);
        UpdateGrade(newGrade);
    }

    private bool IsGainExperience(TGrade oldGrade, TGrade updateGrade)
    {
        return oldGrade.grade == updateGrade.grade
            && oldGrade.curExp < updateGrade.curExp;
    }

    private bool IsUpdateGrade(TGrade oldGrade, TGrade updateGrade)
    {
        return updateGrade.grade > oldGrade.grade;
    }

    /// <summary>
    /// Queues a random "win" clip with a 0.5 s crossfade. An invalid character skips it.
    /// </summary>
    public void PlayWinerAnimation()
    {
        if (!Character.isValid)
        {
            return;
        }
        AnimationClip clip = Character.refCharacterCfg.getRandomAnimation(Character.IsRobot, "win");
        Character.crossFadeQueued(clip, 0.5f);
    }
    /// <summary>
    /// Queues a random idle clip with a 0.1 s crossfade, and skips it when the character is
    /// invalid.
    /// </summary>
    public void PlayIdleAnimation()
    {
        if (!Character.isValid)
        {
            return;
        }
        AnimationClip clip = Character.refCharacterCfg.getRandomAnimation(Character.IsRobot, LandlordAvatarsCfgs.AvatarAnimations[(int)LandlordAvatarsCfgs.TAVATARANIMATION.IDLE]);
        Character.crossFadeQueued(clip, 0.1f);
    }
}
