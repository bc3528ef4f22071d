/*
 * Runs a two-page registration form. Page 0 takes the user name, the password, the sex and, when
 * the oversea toggle is on, a verify code. Page 1 takes the identifier, the real name, a verify
 * code and acceptance of the user agreement. Each page's input items are registered with a
 * RegisterPage whose IsValid gates Next. Next on the last page, or on page 0 with oversea on,
 * builds a TRegisterData and sends it through RegisterComm. The reply is shown in
 * TRegisterNotification, whose buttons lead to a retry or to CompletionEvents, while Close, or
 * Prev on page 0, raise CancelEvents.
 */
namespace Components.Register {
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    [System.Serializable]
    public class TRegisterNotification {
        public GameObject    NotificationBox;
        public GameObject    NotificationSuccess;
        public GameObject    NotificationFailure;
        public Button        BtnRetry;
        public Button        BtnLogin;
        public Button        BtnSuccessClose;
        public Button        BtnFailureClose;
        public Text          TextSuccess;
        public Text          TextFailure;
        /// <summary>
        /// The last result is kept so that both success buttons can hand it back to the owner.
        /// </summary>
        private TRegisterResult m_Result;
        UnityAction<bool>                           m_FailureAction;
        UnityAction<TRegAction, TRegisterResult>    m_SuccessAction;

        public void Init(UnityAction<bool> failureAction, UnityAction<TRegAction, TRegisterResult> successAction) {
            BtnRetry.onClick.AddListener(OnBtnRetry);
            BtnFailureClose.onClick.AddListener(OnBtnFailureClose);
            BtnLogin.onClick.AddListener(OnBtnLogin);
            BtnSuccessClose.onClick.AddListener(OnBtnSuccessClose);
            m_FailureAction = failureAction;
            m_SuccessAction = successAction;
        }

        public void SetRegisterResult(TRegisterResult result) {
            m_Result = result;
            // Exactly one of the success and failure panes is active, and the message goes into
            // the text of that pane.
            NotificationSuccess.SetActive(result.isSucc);
            NotificationFailure.SetActive(!result.isSucc);
            if (result.isSucc)
                TextSuccess.text = result.message;
            else
                TextFailure.text = result.message;
        }

        public void SetActive(bool isActive) {
            NotificationBox.SetActive(isActive);
        }

        void OnBtnRetry() {
            // Retry and failure close share one callback, told apart by the flag: true asks the
            // owner to send the same registration again.
            m_FailureAction(true);
        }

        void OnBtnFailureClose() {
            m_FailureAction(false);
        }

        void OnBtnLogin() {
            // Both success buttons pass the stored result; only the action differs, auto login
            // here and nothing for close.
            m_SuccessAction(TRegAction.raAutoLogin, m_Result);
        }

        void OnBtnSuccessClose() {
            m_SuccessAction(TRegAction.raNothing, m_Result);
        }
    }

    /// <summary>
    /// These concrete subclasses of the generic UnityEvent let the events be serialized and wired
    /// in the inspector.
    /// </summary>
    [System.Serializable]
    public class TNewRegisterGenericEvents : UnityEngine.Events.UnityEvent<NewRegisterScenes> {
    }

    [System.Serializable]
    public class TNewRegisterResultEvents : UnityEngine.Events.UnityEvent<NewRegisterScenes, TRegAction, TRegisterResult> {
    }

    public class NewRegisterScenes : MonoBehaviour {
        public RegisterComm RegWWW;

        public GameObject[]     PageItems;

        public GameObject       AgreementPage;

        // Page 0
        public TCheckItem       CheckItemUser;
        public TPasswordItem    CheckItemPassword;
        public TVerifyCodeItem  CheckItemVerifyCode;
        public GameObject       FirstButtonVerifyCode;
        public Toggle ToggleOverSea;
        /// <summary>
        /// Name of the bool parameter on page 0's Animator that switches between the oversea and
        /// normal layouts.
        /// </summary>
        const string csOverseaState = "Oversea";

        public Toggle ToggleMale;

        public Button BtnPrev;
        public Button BtnNext;
        public Button BtnClose;

        // Page 1
        public TCheckItem       CheckItemIdentifer;
        public TCheckItem       CheckItemRealName;
        public TVerifyCodeItem  CheckItemVerifyCode_Page1;

        public Button           BtnAgreement;
        public Toggle           ToggleAgreement;
        public GameObject       AgreementWarning;
        public GameObject       ButtonVerifyCode1;

        public Button           BtnPrev1;
        public Button           BtnNext1;
        public Button           BtnClose1;


        public TAgreementItem           AgreementItem;
        public TRegisterNotification    NotificationBox;

        public TNewRegisterGenericEvents StartEvents = new TNewRegisterGenericEvents();
        public TNewRegisterGenericEvents CancelEvents = new TNewRegisterGenericEvents();
        public TNewRegisterResultEvents  CompletionEvents = new TNewRegisterResultEvents();

        /// <summary>
        /// One RegisterPage per PageItems entry, built in InitPages; each tracks which check items
        /// must be valid for its page.
        /// </summary>
        RegisterPage[]  Pages;
        /// <summary>
        /// Index of the visible page. It starts at 0, is set to -1 after a successful registration
        /// so that every page is hidden, and drops below 0 when Prev is used on page 0.
        /// </summary>
        int                 activityIndex;

        void Awake() {
            if (FirstButtonVerifyCode != null) {
                FirstButtonVerifyCode.SetActive(false);
            }
            if (ButtonVerifyCode1 != null) {
                ButtonVerifyCode1.SetActive(false);
            }
        }

        // Use this for initialization
        void Start() {

            // Listeners on StartEvents run before any button or check item is wired.
            StartEvents.Invoke(this);
            // The CanvasGroup is used to block all input on the form while a register request is
            // waiting for its reply.
            m_CanvasGroup = GetComponent<CanvasGroup>();
            if (m_CanvasGroup == null)
                m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();

            // Each check item is given the matching RegisterComm validator, so its input is
            // validated by RegisterComm.
            CheckItemUser.Init(new CheckValidDelegate(RegWWW.VerifyUserName));
            CheckItemPassword.Init(new CheckValidDelegate(RegWWW.VerifyPassword));
            // Both verify code items use OnBtnRefeshCode for their refresh action, and a refresh
            // clears and refills both of them.
            CheckItemVerifyCode.Init(new TVerifyCodeDelegate(RegWWW.VerifyCode), OnBtnRefeshCode);
            ToggleOverSea.onValueChanged.AddListener(OnToggleOverSeaValueChanged);
            BtnPrev.onClick.AddListener(OnPrevPageClicked);
            BtnNext.onClick.AddListener(OnNextPageClicked);
            BtnClose.onClick.AddListener(OnBtnClose);

            CheckItemIdentifer.Init(new CheckValidDelegate(RegWWW.VerifyIdentifer));
            CheckItemRealName.Init(new CheckValidDelegate(RegWWW.VerifyRealName));
            CheckItemVerifyCode_Page1.Init(new TVerifyCodeDelegate(RegWWW.VerifyCode), OnBtnRefeshCode);
            BtnPrev1.onClick.AddListener(OnPrevPageClicked);
            BtnNext1.onClick.AddListener(OnNextPageClicked);
            BtnClose1.onClick.AddListener(OnBtnClose);
            BtnAgreement.onClick.AddListener(OnBtnAgreementClicked);
            AgreementItem.Init(OnRefuseAgreementPage, OnAccepteAgreementPage);
            ToggleAgreement.onValueChanged.AddListener(OnToggleAgreementValueChanged);
            NotificationBox.Init(OnRegFailure, OnRegSuccess);
            


            InitPages();
        }


        void InitPages() {

            // A verify code is requested right away, so one is ready whichever page needs it
            // first.
            OnBtnRefeshCode();

            SetActivePage();
            SetOverSeaAnimator(ToggleOverSea.isOn);

            AgreementPage.SetActive(false);
            NotificationBox.SetActive(false);

            // Pages is sized from PageItems, but page 1 is filled in below, so at least two page
            // objects are needed.
            Pages = new RegisterPage[PageItems.Length];
            for (int i = 0; i < PageItems.Length; i++) {
                Pages[i] = new RegisterPage();
            }

            // Page 0
            Pages[0].SetCheckItemEffective(CheckItemUser, true);
            Pages[0].SetCheckItemEffective(CheckItemPassword, true);
            // The page 0 verify code counts toward validity only in oversea mode;
            // OnToggleOverSeaValueChanged keeps this in step with the toggle.
            if (ToggleOverSea.isOn)
                Pages[0].SetCheckItemEffective(CheckItemVerifyCode, true);

            // Page 1
            Pages[1].SetCheckItemEffective(CheckItemIdentifer, true);
            Pages[1].SetCheckItemEffective(CheckItemRealName, true);
            Pages[1].SetCheckItemEffective(CheckItemVerifyCode_Page1, true);

            UpdateAgreementWarning();

        }

        void OnToggleOverSeaValueChanged(bool isCheck) { 
            SetOverSeaAnimator(isCheck);
            Pages[0].SetCheckItemEffective(CheckItemVerifyCode, isCheck);
            // When oversea mode is switched on and page 0 has no code yet, a fresh one is fetched
            // so the now-required field can be filled.
            if (isCheck && CheckItemVerifyCode.HasCode == false ) {
                OnBtnRefeshCode();
            }
        }

        void SetOverSeaAnimator(bool isOn) {
            // Any change of layout first resets the page 0 verify code item with SetIsUp(false)
            // before the animator switches state.
            CheckItemVerifyCode.SetIsUp(false);
            Animator animator = PageItems[0].GetComponent<Animator>();
            animator.SetBool(csOverseaState, isOn);
        }

        void OnToggleAgreementValueChanged(bool isCheck) { 
            UpdateAgreementWarning();
        }

        void OnBtnRefeshCode() {
            // Both code inputs are cleared only when RefreshVerifyCode returns true; the new code
            // data arrives later in didReceiveRefreshVerifyCode, which gives it to both items.
            if (RegWWW.RefreshVerifyCode(didReceiveRefreshVerifyCode)) {
                CheckItemVerifyCode.Clear();
                CheckItemVerifyCode_Page1.Clear();
            }
        }

        void OnBtnAgreementClicked() {
            // Page 1 is hidden while the agreement is open. The cached text is shown at once, and
            // didReceiveAgreementChanged replaces it only if the page is still open and the server
            // reports a change.
            PageItems[1].SetActive(false);
            AgreementPage.SetActive(true);
            AgreementItem.SetText(UserAgreementArchive.Instance.Agreement);
            RegWWW.UpdateUserAgreementVersion(didReceiveAgreementChanged);
        }

        /// <summary>
        /// Refusing the agreement unchecks the toggle, so page 1 cannot pass validation until the
        /// agreement is accepted again.
        /// </summary>
        void OnRefuseAgreementPage() {
            AgreementPage.SetActive(false);
            ToggleAgreement.isOn = false;
            PageItems[1].SetActive(true);
            AgreementPage.SetActive(false);
            UpdateAgreementWarning();
        }

        void OnAccepteAgreementPage() {
            AgreementPage.SetActive(false);
            ToggleAgreement.isOn = true;
            PageItems[1].SetActive(true);
            UpdateAgreementWarning();
        }

        void UpdateAgreementWarning() {
            AgreementWarning.SetActive(!ToggleAgreement.isOn);
        }

        void OnBtnClose() {
            CancelEvents.Invoke(this);
        }

        void OnPrevPageClicked() {
            GameBase.TextLog.writeLine(GameBase.TLogType.ltAssert, "OnPrevPageClicked  activityIndex = " + activityIndex);
            
            // Going back from page 1 to 0 shows page 0 again and reapplies the oversea animator
            // state, because the page object was reactivated. Going back from 0 gives -1, which
            // cancels the whole form instead of changing page.
            activityIndex--;
            if (activityIndex >= 0) {
                SetActivePage();
                if (activityIndex == 0) { 
                    SetOverSeaAnimator(ToggleOverSea.isOn);
                }
            }
            else if (activityIndex < 0) {
                CancelEvents.Invoke(this);
            }
        }

        bool getPageIsValid(int index) { 
            if (index < 0 || index >= PageItems.Length) { 
                return false;
            }
            bool result = Pages[index].IsValid;
            // Page 1 also requires the agreement toggle, on top of its check items.
            if (index == 1) { 
                result = result && ToggleAgreement.isOn;
            }
            return result;
        }

        void OnNextPageClicked() {
            GameBase.TextLog.writeLine(GameBase.TLogType.ltAssert, "OnNextPageClicked activityIndex = " + activityIndex);
            // This guard stops Next from acting after a success (index -1) or after the form was
            // cancelled from page 0.
            if (activityIndex < 0 || activityIndex >= PageItems.Length) {
                GameBase.TextLog.writeLine(GameBase.TLogType.ltError, "OnNextPageClicked Error: " + activityIndex);
                return;
            }
            if (getPageIsValid(activityIndex)) {
                // In oversea mode the form registers straight from page 0 and skips page 1. With
                // two pages and oversea off, a valid page 0 moves to page 1, and a valid page 1
                // registers because 1 + 1 >= 2.
                if (activityIndex == 0 && ToggleOverSea.isOn) {
                    ProcessRegister();
                }
                else if (activityIndex + 1 >= PageItems.Length) {
                    ProcessRegister();
                }
                else {
                    activityIndex++;
                    SetActivePage();

                    // On arrival at page 1, a code is fetched if its verify item has none.
                    if (activityIndex == 1 && CheckItemVerifyCode_Page1.HasCode == false) {
                        OnBtnRefeshCode();
                    }
                }
            }
            else {
                GameBase.TextLog.writeLine(GameBase.TLogType.ltAssert, "OnNextPageClicked: Invalid.");
            }
        }

        void SetActivePage() {
            for (int i = 0; i < PageItems.Length; i++) {
                PageItems[i].SetActive(activityIndex == i);
            }
        }

        void ProcessRegister() {
            // The user name and password are always sent. Page 0 adds a fixed region code, the sex
            // and page 0's token. Page 1 adds the identifier, the real name and page 1's token, so
            // the data depends on the page that was active when this ran.
            TRegisterData regData = default(TRegisterData);
            regData.Clear();
            regData.UserName = CheckItemUser.InputValue;
            regData.Password = CheckItemPassword.InputValue;
            if (activityIndex == 0) {
                regData.RegionCode = "43";
                regData.Sex = ToggleMale.isOn ? GameBase.TSex.sxMale : GameBase.TSex.sxFemale;
                regData.Token = CheckItemVerifyCode.Token;
            }
            else if (activityIndex == 1) {
                regData.Identifer = CheckItemIdentifer.InputValue;
                regData.RealName = CheckItemRealName.InputValue;
                regData.Token = CheckItemVerifyCode_Page1.Token;
            }

            // Input stays blocked until didReceiveRegister turns raycasts back on.
            m_CanvasGroup.blocksRaycasts = false;
            RegWWW.Register(regData, didReceiveRegister);
        }

        private CanvasGroup m_CanvasGroup;


        public  void didReceiveRegister(TRegisterResult result) {
            // After a success every page is hidden, so only the notification shows. After a
            // failure the current page and activityIndex stay as they are, so a retry rebuilds the
            // same request.
            m_CanvasGroup.blocksRaycasts = true;
            if (result.isSucc) {
                activityIndex = -1;
                SetActivePage();
            }
            NotificationBox.SetActive(true);
            NotificationBox.SetRegisterResult(result);
        }

        public void didReceiveAgreementChanged(TAgreementData data) {
            // Late replies are ignored once the agreement page has been closed.
            if (AgreementPage.activeSelf && data.changed) {
                AgreementItem.SetText(data.text);
            }
        }

        public void OnFirstVerifyCodeButtonClicked() {
            CheckItemVerifyCode.SetIsUp(true);
        }


        public void OnSecondVerifyCodeButtonClicked() {
            CheckItemVerifyCode_Page1.SetIsUp(true);
        }

        public void didReceiveRefreshVerifyCode(TCodeData data) { 
            // One code result fills both verify items, so both pages always hold the same code
            // data.
            CheckItemVerifyCode.SetData(data);
            CheckItemVerifyCode_Page1.SetData(data);
        }

        public void OnRegFailure(bool isRetry) {
            NotificationBox.SetActive(false);
            if (isRetry) {
                // A retry calls ProcessRegister again, which reads the current inputs and blocks
                // input once more.
                ProcessRegister();
            }
        }

        public void OnRegSuccess(TRegAction action, TRegisterResult result) {
            NotificationBox.SetActive(false);
            // The box is closed before CompletionEvents fire, and listeners receive the form, the
            // chosen action and the stored result.
            CompletionEvents.Invoke(this, action, result);
        }

        /// <summary>
        /// Name of the prefab loaded from Resources by createRegister.
        /// </summary>
        static string csRegisterPrefab = "RegisterRoot";

        /// <summary>
        /// Returns null when registerUrl is empty; the other arguments are not checked. The prefab
        /// root must carry both NewRegisterScenes and RegisterComm, and the URLs are set right
        /// after instantiation, before Start wires the form to RegisterComm.
        /// </summary>
        public static NewRegisterScenes createRegister(string gameSign, string udid, string registerUrl, string agreementUrl, string fetchCodeUrl) {
            if (string.IsNullOrEmpty(registerUrl)) {
                GameBase.TextLog.writeLine(GameBase.TLogType.ltError, "registerUrl is empty!");
                return null;
            }
            GameObject prefabRoot = Resources.Load<GameObject>(csRegisterPrefab);
            GameObject newGameObject = GameObject.Instantiate(prefabRoot) as GameObject;

            NewRegisterScenes scenes = newGameObject.GetComponent<NewRegisterScenes>();

            RegisterComm regComm = scenes.GetComponent<RegisterComm>();
            regComm.GameSign = gameSign;
            regComm.UDID = udid;
            regComm.RegisterUrl = registerUrl;
            regComm.AgreementUrl = agreementUrl;
            regComm.FetchCodeUrl = fetchCodeUrl;

            return scenes;
        }

        public static void closeRegister(NewRegisterScenes sender) {
            // RegWWW is cleared before the object is destroyed.
            sender.RegWWW = null;
            Destroy(sender.gameObject);
        }
    }
}
