/*
 * Wraps GameAnalytics reporting in static helpers: each builds an event id by formatting one of
 * the constant templates with a scene, product, prop or identifier string, then sends it as a
 * design event, a business event in csMoneyType, or both. Money-bearing calls such as GameTax and
 * BuyDress send both unless isBusiness is false. They send nothing when the amount is not
 * positive. Two static flags make the first-login and first-game events fire once per run, since
 * nothing here sets them back to true.
 */
using UnityEngine;
using GameBase;

public class GAImportBase
{

    /// <summary>
    /// Currency code passed with every business event here, including GameTax, which refers to it
    /// through the class name.
    /// </summary>
    public const string csMoneyType = "USD";

    private const string csIslandSignIn = "SignIn:{0}";
    private const string csIslandSignOut = "SignOut:{0}";
    private const string csGameOver = "GameOver:{0}";
    private const string csStartRechargePropsScenes = "StartRechargePropsScenes";
    private const string csBuyRechargeProps = "BuyRechargeProps:{0}";
    private const string csFirstLoginEntrance = "FirstLoginEntrance";


    private const string csBindingActivity = "BindingActivity";

    private const string csRegisterStart = "RegisterStart";
    private const string csRegisterSucc = "RegisterSucc";

    private const string csFirstStartedGame = "FirstStartGame";
    private const string csGameCount = "GameCount:{0}";

    private const string csTax = "Tax:{0}";

    /// <summary>
    /// The category is appended straight after the prefix with no separator, so category C with
    /// combineId 7 gives CreateAvatarC:7.
    /// </summary>
    private const string csCreateAvatar = "CreateAvatar{0}:{1}";

    private const string csNewUser = "NewUser";

    private const string csBuyDress = "BuyDress:{0}";

    private const string csStartIap = "StartIap:{0}";
    private const string csIap = "Iap:{0}";

    private const string csReview = "Review:{0}";


    /// <summary>
    /// Puts the caller's identifier before one of the three suffixes below, so identifier X with
    /// csCPAGameLaunch gives X:Launch.
    /// </summary>
    private const string csCPAInfo = "{0}:{1}";
    private const string csCPAGameLaunch = "Launch";
    private const string csCPARegister = "Register";
    private const string csCPARecharge = "Recharge";

    private const string csBuyProp = "PropBuy:{0}";
    private const string csPropLaunch = "PropLaunch:{0}";
    private const string csPropReward = "PropReward:{0}:{1}";
    private const string csPropUpgrade = "PropUpgrade:{0}";
    private const string csProResurrection = "PropResurrection:{0}";
    private const string csPropRenewals = "PropRenewals:{0}";
    private const string csPropEquip = "PropEquip:{0}";

    /// <summary>
    /// Static, so it lasts for the whole run; StartGame and FirstLoginEntrance each set their flag
    /// to false on first use.
    /// </summary>
    private static bool g_isFirstStartedGame = true;
    private static bool g_FirstLogon = true;

    public static void FirstLoginEntrance()
    {
        if(g_FirstLogon)
        {
            g_FirstLogon = false;
            GA.API.Design.NewEvent(csFirstLoginEntrance);
        }
    }

    public static void StartRechargePropsScenes()
    {
        GA.API.Design.NewEvent(csStartRechargePropsScenes);
    }

    //运营事件：购买充值道具获得的金币数量
    public static void BuyRechargeProps(int propsId, int gold)
    {
        // The gold amount is sent as the business amount under csMoneyType, with the props id in
        // the event id.
        GA.API.Business.NewEvent(string.Format(csBuyRechargeProps, propsId), csMoneyType, gold);
    }


    // 调用：开始游戏（传入游戏房间类型，是否启动的为游戏内置的记录）
    public static void StartGame(string scenesId, bool isGameHistroy)
    {
        // The first call sends FirstStartGame whatever isGameHistroy is. Only non-history starts
        // are counted, so scenesId 3 gives GameCount:3.
        if (g_isFirstStartedGame)
        {
            g_isFirstStartedGame = false;
            GA.API.Design.NewEvent(csFirstStartedGame);
        }

        if (!isGameHistroy)
        {
            GA.API.Design.NewEvent(string.Format(csGameCount, scenesId));
        }
    }

    public static void BindingActivity()
    {
        GA.API.Design.NewEvent(csBindingActivity);
    }


    public static void RegisterStart()
    {
        GA.API.Design.NewEvent(csRegisterStart);
    }

    public static void RegisterSucc()
    {
        GA.API.Design.NewEvent(csRegisterSucc);
    }


    public static void GameTax(string scenesId, int tax, bool isBusiness = true)
    {
        // Zero or negative tax sends nothing. Tax 30 with isBusiness true sends a business event
        // Tax:<scenesId> for 30 and a design event with value 30.0; with isBusiness false only the
        // design event is sent.
        if (tax > 0)
        {
            // 运营
            if (isBusiness)
            {
                Debug.Log("scenesId:" + scenesId);
                GA.API.Business.NewEvent(string.Format(csTax, scenesId), GAImportBase.csMoneyType, tax);
            }

            GA.API.Design.NewEvent(string.Format(csTax, scenesId), System.Convert.ToSingle(tax));
        }
    }

    public static GA_User.Gender SexToGender(TSex sx)
    {
        // Any TSex other than sxFemale and sxMale falls through the switch and stays Unknown.
        GA_User.Gender gender = GA_User.Gender.Unknown;
        switch (sx)
        {
            case TSex.sxFemale:
                {
                    gender = GA_User.Gender.Female;
                    break;
                }
            case TSex.sxMale:
                {
                    gender = GA_User.Gender.Male;
                    break;
                }
        }

        return gender;
    }

    public static void CreateAvatar(TSex sx, TAvatarType avatarType)
    {
        // Sends NewUser once, then one zero-valued event per mesh category carrying that
        // category's combineId.
        GA.API.Design.NewEvent(csNewUser);

        foreach(string category in TAvatarDefinitions.MeshCategories)
        {
            TAvatarItem item = avatarType.getAvatarItemByCategory(category);
            GA.API.Design.NewEvent(string.Format(csCreateAvatar, category, item.combineId), 0f);
        }
    }

    public static void BuyDress(string dressId, long price, bool isBusiness = true)
    {
        // A non-positive price returns before anything is sent.
        if (price <= 0)
        {
            return;
        }

        if (isBusiness)
        {
            // Convert.ToInt32 throws OverflowException for a price above int.MaxValue, and that
            // happens before the design event is sent.
            GA.API.Business.NewEvent(string.Format(csBuyDress, dressId), csMoneyType, System.Convert.ToInt32(price));
        }

        GA.API.Design.NewEvent(string.Format(csBuyDress, dressId), System.Convert.ToSingle(price));
    }

    public static void StartIap(string productId)
    {
        GA.API.Design.NewEvent(string.Format(csStartIap, productId));
    }

    public static void Iap(string productId, float price)
    {
        // Only a design event carrying the price is sent; no business event is recorded here.
        GA.API.Design.NewEvent(string.Format(csIap, productId), price);
    }

    public static void SignIn(string scenesId)
    {
        GA.API.Design.NewEvent(string.Format(csIslandSignIn, scenesId));
    }

	public static void SignOut(string scenesId)
	{
		GA.API.Design.NewEvent(string.Format(csIslandSignOut, scenesId));
	}

	public static void GameOver(string scenesId)
	{
		GA.API.Design.NewEvent(string.Format(csGameOver, scenesId));
	}

    public static void Review(bool isReviewed)
    {
        // The bool is formatted as True or False, giving Review:True or Review:False; PropReward
        // formats its isSucc the same way.
        GA.API.Design.NewEvent(string.Format(csReview, isReviewed));
    }

    public static void CPAGameLaunch(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csCPAInfo, identifer, csCPAGameLaunch));
    }

    public static void CPARecharge(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csCPAInfo, identifer, csCPARecharge));
    }

    public static void CPARegister(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csCPAInfo, identifer, csCPARegister));
    }

    public static void BuyProp(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csBuyProp, identifer));
    }

    public static void PropLaunch(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csPropLaunch, identifer));
    }

    public static void PropReward(string identifer, bool isSucc)
    {
        GA.API.Design.NewEvent(string.Format(csPropReward, identifer, isSucc));
    }

    public static void PropUpgrade(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csPropUpgrade, identifer));
    }

    public static void ProResurrection(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csProResurrection, identifer));
    }

    public static void PropRenewals(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csPropRenewals, identifer));
    }

    public static void PropEquip(string identifer)
    {
        GA.API.Design.NewEvent(string.Format(csPropEquip, identifer));
    }

}
