/*
 * Drives the client side of account registration: UI field items check what the user types when
 * editing ends, and a MonoBehaviour sends those checks and the final registration to a server as
 * coroutines. TCheckItem trims the submitted text, skips a value already confirmed valid, and
 * passes the text to a delegate whose callback sets the valid flag and the hint. TVerifyCodeItem
 * sends the typed code together with the token from the last fetched image. RegisterComm stamps
 * each request kind with a section id from a TransactionId and runs the result callback only if
 * that id still matches the current one for its kind. UserAgreementArchive is a lazily created
 * singleton that caches the agreement text and its version in local files, and a newer downloaded
 * agreement overwrites both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameBase;

namespace Components.Register
{
    /// <summary>
    /// 隐私协议版本文件
    /// </summary>
    public class UserAgreementArchive
    {
        /// <summary>
        /// Both names pass through getValidFileName before any read or write; the agreement name
        /// without its extension also names the bundled default resource.
        /// </summary>
        private const string csVesionFileName = "registration-agreement-version.txt";
        private const string csAgreementFileName = "registration-agreement.txt";
        /// <summary>
        /// Created on the first read of Instance and kept afterwards.
        /// </summary>
        private static UserAgreementArchive m_archive = null;

        /// <summary>
        /// Starts at 1; the constructor overwrites it from the version file.
        /// </summary>
        private int m_Version = 1;
        public int Vesion
        {
            get { return m_Version; }
            // Writes the version file only when the value changes; a failed write is logged, and
            // the new in-memory value is kept anyway.
            set
            {
                if (m_Version != value)
                {
                    m_Version = value;
                    string err = string.Empty;
                    if (!TextFile.writeFile(GameBase.EngineImport.UnityImport.getValidFileName(csVesionFileName), m_Version.ToString(), false, out err))
                    {
                        TextLog.writeLine(TLogType.ltError, err);
                    }
                }
            }
        }
        private string m_Agreement = string.Empty;
        public string Agreement
        {
            get { return m_Agreement; }
            // Unlike Vesion, every assignment rewrites the file, even when the text is the same.
            set
            {
                m_Agreement = value;
                string err = string.Empty;
                if (!TextFile.writeFile(GameBase.EngineImport.UnityImport.getValidFileName(csAgreementFileName), m_Agreement, false, out err))
                {
                    TextLog.writeLine(TLogType.ltError, err);
                }
            }
        }

        /// <summary>
        /// Loads the version first, then the agreement; read errors are logged rather than thrown,
        /// so construction always completes.
        /// </summary>
        private UserAgreementArchive()
        {
            string tmpVersion = "1";
            string err;
            if (!TextFile.readFile(GameBase.EngineImport.UnityImport.getValidFileName(csVesionFileName), out tmpVersion, out err))
            {
                TextLog.writeLine(TLogType.ltError, err);
            }

            // If the text does not parse, TryParse sets m_Version to 0, so any positive server
            // version then counts as newer in DoUpdateUserAgreementVersion.
            int.TryParse(tmpVersion, out m_Version);

            if (!TextFile.readFile(GameBase.EngineImport.UnityImport.getValidFileName(csAgreementFileName), out m_Agreement, out err))
            {
                TextLog.writeLine(TLogType.ltError, err);
                // Falls back to the agreement text shipped as a Resources TextAsset when the local
                // copy cannot be read.
                m_Agreement = ReadDefaultArgreem();
            }
        }

        private string ReadDefaultArgreem()
        {
            // Resources.Load takes a path without an extension, so "registration-agreement.txt"
            // becomes "registration-agreement".
            string fileName = csAgreementFileName.Substring(0, csAgreementFileName.LastIndexOf('.'));
            TextAsset tmpAAgreement = Resources.Load<TextAsset>(fileName);

            string tmpAgreement = tmpAAgreement.text;
            // Unused assets are released only after the text has been copied into a string.
            Resources.UnloadUnusedAssets();

            return tmpAgreement;
        }

        public static UserAgreementArchive Instance
        {
            get
            {
                if (m_archive == null)
                {
                    m_archive = new UserAgreementArchive();
                }
                return m_archive;
            }
        }
    }

    /// <summary>
    /// Hint text plus an optional container; when Parent is set, setHintIsVisible toggles the
    /// container instead of the text's own object.
    /// </summary>
    [Serializable]
    public class THintItem
    {
        public Text Hint;
        public GameObject Parent;
    }

    /// <summary>
    /// Wraps one InputField and its hint; Init must run before use, because it captures the default
    /// colour and subscribes to the pointer-down and end-edit events.
    /// </summary>
    [Serializable]
    public class TCheckItem
    {
        /// <summary>
        /// 输入框对象节点
        /// </summary>
        public InputField InputFieldItem;

        /// <summary>
        /// 提示文本对象节点
        /// </summary>
        public THintItem TextHint;

        /// <summary>
        /// 按下输入框时，高亮输入框的颜色值
        /// </summary>
        public Color InputColor = new Color(1.0f, 0.96f, 0.7f, 1.0f);

        /// <summary>
        /// 返回输入框值
        /// </summary>
        public string InputValue
        {
            get 
            {
                string text = InputFieldItem.text;
                // Surrounding spaces are ignored; a null text passes through unchanged.
                text = text == null ? text : text.Trim();
                return text;
            }
        }

        /// <summary>
        /// 用户是否成功输入了匹配成功的如用户名的字符串信息
        /// </summary>
        public bool IsValid
        {
            // Set only through SetCheckResult and cleared on every new submission, so it reads
            // false while an asynchronous check is pending.
            get { return m_IsCheckValid; }
        }
        /// <summary>
        /// 可能不需要输入框确定按钮，系统根据延时做自动校验
        /// </summary>
        protected bool m_IsCheckValid = false;
        /// <summary>
        /// 用户最后主动结束输入的时间。
        /// 该时间内直接返回上次用户成功输入的值，不自动校验。
        /// 该时间外，处理需要匹配相应信息，如注册中的用户名等
        /// </summary>
        private float m_LastCheckTime_s = 0;
        /// <summary>
        /// 曾经最后用户主动输入的检查的时间间隔。
        /// 避免该时间内多次输入相同的值，检查机制会重复检查
        /// </summary>
        private float m_CheckInterval_s = 0.3f;

        /// <summary>
        /// Called with the submitted text and VerifyResultAction; when null, a submission only
        /// clears the valid flag and records the value.
        /// </summary>
        private CheckValidDelegate m_CheckDelegate;

        /// <summary>
        /// 匹配的字符串。通过该匹配，才会写入提示文本中。
        /// </summary>
        protected string m_SubmitValue = string.Empty;
        /// <summary>
        /// 输入框默认的颜色值。
        /// 由于需要对输入框高亮，需要记录默认颜色值
        /// </summary>
        protected Color m_DefaultInputColor;

        /// <summary>
        /// 需要在类初始化后，添加输入框等组件的回调函数。
        /// </summary>
        /// <param name="checkDelegate"></param>
        public virtual void Init(CheckValidDelegate checkDelegate)
        {
            // Captured before any highlight, because OnSubmitEvent restores this colour.
            m_DefaultInputColor = InputFieldItem.image.color;
            GameBase.EngineImport.UnityImport.AddUIEventTrigger(InputFieldItem.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerDown, OnPointerDownEvent);

            InputFieldItem.onEndEdit.AddListener(OnSubmitEvent);

            setHintIsVisible(false);

            m_CheckDelegate = checkDelegate;
        }

        protected virtual void OnPointerDownEvent(UnityEngine.EventSystems.BaseEventData eventData)
        {
            InputFieldItem.image.color = InputColor;
            setHintIsVisible(false);
        }


        protected virtual void OnSubmitEvent(string text)
        {
            InputFieldItem.image.color = m_DefaultInputColor;
            text = text == null ? text : text.Trim();
            // Writes the trimmed text back so the field shows exactly what gets checked.
            InputFieldItem.text = text;
            // A value already confirmed valid and submitted again unchanged (case-insensitive) is
            // not checked again.
            if (m_IsCheckValid && SysImport.strIsEqualIgnoreCase(text, m_SubmitValue))
            {
                return;
            }

            bool bSubmit = true;
            // Empty input clears validity and hides the hint without calling the delegate.
            if (string.IsNullOrEmpty(text))
            {
                m_IsCheckValid = false;
                bSubmit = false;
                setHintIsVisible(false);
            }
            else if (SysImport.strIsEqualIgnoreCase(text, m_SubmitValue))
            {
                // Resubmitting text that matches the last submission but is not yet valid: the
                // first repeat is checked and stamps the time; a further repeat less than 0.3 s
                // after that stamp just shows the existing hint. For example, a stamp at 5.0 and a
                // repeat at 5.2 skips the check, while a repeat at 5.4 checks again.
                if (m_LastCheckTime_s > 0 && Time.time - m_LastCheckTime_s < m_CheckInterval_s)
                {
                    bSubmit = false;
                    this.setHintIsVisible(true);
                }
                m_LastCheckTime_s = Time.time;
            }

            if (bSubmit)
            {
                processInputFieldSubmitEvent(text);
            }
        }

        protected virtual void processInputFieldSubmitEvent(string text)
        {
            // The flag is cleared and the value recorded before the call, so the callback's result
            // applies to this text.
            m_IsCheckValid = false;
            m_SubmitValue = text;
            if (m_CheckDelegate != null)
            {
                m_CheckDelegate(text, VerifyResultAction);
            }
        }

        /// <summary>
        /// Passed as the callback so an asynchronous result lands back on this item.
        /// </summary>
        protected void VerifyResultAction(bool isValid, string error)
        {
            this.SetCheckResult(isValid, error);
        }


        /// <summary>
        /// An invalid result shows the error as the hint, even if the error is empty; a valid
        /// result hides the hint.
        /// </summary>
        public virtual void SetCheckResult(bool isValid, string error)
        {
            m_IsCheckValid = isValid;
            if (!this.IsValid)
            {
               this.SetHint(error);
            }
            else
            {
                this.setHintIsVisible(false);
            }
        }

        public void SetHint(string hint)
        {
            // Without a hint object the message is not shown, and visibility is unchanged.
            if (TextHint != null)
            {
                TextHint.Hint.text = hint;
                this.setHintIsVisible(true);
            }
        }

        /// <summary>
        /// Resets the flag, the remembered value, the field text and the hint;
        /// TVerifyCodeItem.SetData calls it for each new image.
        /// </summary>
        public void Clear()
        {
            this.m_IsCheckValid = false;
            this.m_SubmitValue = String.Empty;
            this.InputFieldItem.text = String.Empty;

            this.TextHint.Hint.text = String.Empty;
            this.setHintIsVisible(false);
        }

        /// <summary>
        /// Toggles Parent when assigned, otherwise the Text's own GameObject.
        /// </summary>
        protected void setHintIsVisible(bool isVisible)
        {
            if (TextHint.Parent != null)
            {
                TextHint.Parent.SetActive(isVisible);
            }
            else
            {
                TextHint.Hint.gameObject.SetActive(isVisible);
            }
        }
    }

    /// <summary>
    /// 用来显示并输入验证码选项中的对象节点
    /// </summary>
    [Serializable]
    public class TVerifyCodeItem : TCheckItem
    {
        /// <summary>
        /// 动画控制器
        /// </summary>
        public Animator AnimatorController;
        /// <summary>
        /// 验证码的刷新按钮，当验证码质量不佳、无法识别、或需要切换验证码时。
        /// </summary>
        public Button ButtonRefresh;
        /// <summary>
        /// 客户端显示的验证码图片节点
        /// </summary>
        public RawImage CodeImage;
        /// <summary>
        /// 编辑器播放动画的参数数据。
        /// </summary>
        public string StateParameters = "Up";

        /// <summary>
        /// Last data given to SetData; its token goes with every submitted code.
        /// </summary>
        private TCodeData m_Data;
        /// <summary>
        /// Assigned only by the two-argument Init and invoked in processInputFieldSubmitEvent.
        /// </summary>
        private TVerifyCodeDelegate m_Action;

        public void Init(TVerifyCodeDelegate checkDelegate, UnityAction refreshDelegate)
        {
            // The base delegate stays null because submissions here go through m_Action instead.
            base.Init(null);
            m_Action = checkDelegate;
            ButtonRefresh.onClick.AddListener(refreshDelegate);
        }

        protected override void OnPointerDownEvent(UnityEngine.EventSystems.BaseEventData eventData)
        {
            base.OnPointerDownEvent(eventData);
        }

        protected override void OnSubmitEvent(string text)
        {
            this.SetIsUp(false);
            base.OnSubmitEvent(text);
        }

        /// <summary>
        /// Sends the code together with the token, so the server can match it to the image it
        /// issued; the token is empty until SetData has supplied data.
        /// </summary>
        protected override void processInputFieldSubmitEvent(string text)
        {
            m_IsCheckValid = false;
            m_SubmitValue = text;

            TCodeData data = new TCodeData();
            data.code = text;
            data.token = m_Data != null ? m_Data.token : string.Empty;
            m_Action(data, VerifyResultAction);
        }

        /// <summary>
        /// 客户端接收到验证码图片数据、token、key数据、后需要组织成数据结构传送给当前类
        /// </summary>
        /// <param name="data"></param>
        public void SetData(TCodeData data)
        {
            // A new image makes any earlier entry meaningless, so Clear resets the text, the hint
            // and the valid flag.
            m_Data = data;
            this.Clear();
            if (null != CodeImage)
            {
                // Null data also clears the displayed image.
                CodeImage.texture = m_Data == null ? null : m_Data.tex;
            }
        }

        /// <summary>
        /// 判断当前界面是否有验证码图片
        /// </summary>
        public bool HasCode
        {
            // True only after a successful image fetch, because downloadVerifyCode sets valid and
            // tex together.
            get { return m_Data != null && m_Data.valid && m_Data.tex != null; }
        }

        /// <summary>
        /// 注册时需要将当前数据中的token附加在注册请求下，服务器根据userName和token关联使用的验证码
        /// </summary>
        public string Token
        {
            // Reads m_Data directly, so call it only after SetData with non-null data.
            get { return m_Data.token; }
        }

        public void SetIsUp(bool isUp)
        {           
           
        } 

    }

    /// <summary>
    /// Copied by value into Register; Password holds plain text here and is hashed in Register, and
    /// Token is added to the request URL in DoRegister.
    /// </summary>
    public struct TRegisterData
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName;
        /// <summary>
        /// 明文密码
        /// </summary>
        public string Password;
        /// <summary>
        /// 身份证
        /// </summary>
        public string Identifer;
        /// <summary>
        /// 真实姓名
        /// </summary>
        public string RealName;
        /// <summary>
        /// 国别代码
        /// </summary>
        public string RegionCode;
        /// <summary>
        /// 性别
        /// </summary>
        public TSex Sex;

        /// <summary>
        /// 请求令牌
        /// </summary>
        public string Token;

        public void Clear()
        {
            UserName = string.Empty;
            Password = string.Empty;
            Identifer = string.Empty;
            RealName = string.Empty;
            RegionCode = string.Empty;
            // Sex resets to sxUnknown rather than to a default enum value.
            Sex = TSex.sxUnknown;

            Token = string.Empty;
        }
    }

    /// <summary>
    /// A MonoBehaviour so it can run each web request as a coroutine; the public Verify*, Register,
    /// UpdateUserAgreementVersion and RefreshVerifyCode methods start those coroutines and return
    /// at once.
    /// </summary>
    public class RegisterComm : MonoBehaviour
    {
        /// <summary>
        /// A region code equal to this value, ignoring case, selects the overseas action name and
        /// parameter list in Register.
        /// </summary>
        public const string csOverSeaCode = "43";

        /// <summary>
        /// 验证的用户名称相关API
        /// </summary>
        private const string csVerifyUserName = "username-suggests";
        /// <summary>
        /// 验证密码相关API----前端验证
        /// </summary>
        private const string csVerifyPassword = "valid-password?";
        /// <summary>
        /// 验证真实姓名相关API
        /// </summary>
        private const string csVerifyRealName = "valid-realname?";
        /// <summary>
        /// 验证用户标识相关API
        /// </summary>
        private const string csVerifyIdentifer = "valid-id-number?"; 

         // 协议版本判定
        private const string csUpdateUserAgreementVersion = "registration-agreement-version";

        // "user-register-activate"
        private const string csRegister = "user-register-activate";
        // "foreign-user-register-activate"
        private const string csRegisterOverSea = "foreign-user-register-activate";

        /// <summary>
        /// Keys of the JSON object built by getExtendInfo.
        /// </summary>
        private const string csGameSign = "gameSign";
        private const string csVersion = "version";
        private const string csUDID = "udid";
        /// <summary>
        /// Action name for code checks, also used as their transaction key.
        /// </summary>
        private const string csCheckVercode = "check-vercode";

        /// <summary>
        /// Action name of the code-refresh request and its transaction key.
        /// </summary>
        private const string csRefreshVerifyCodeKey = "must-with-vercode";

        /// <summary>
        /// 如果返回token随机数，则需要进行如下拼接获取验证码图片地址
        /// </summary>
        private const string csFetchCodeUrlFormate = "{0}?key={1}";

        /// <summary>
        /// 参与本人推介码的字符数
        /// </summary>
        private const int csRecommendLength = 0;

        /// <summary>
        /// Base endpoint for every action post; AgreementUrl is instead fetched directly as plain
        /// text.
        /// </summary>
        public string RegisterUrl = string.Empty;
        public string AgreementUrl = string.Empty;
        // 验证码的刷新资源地址
        public string FetchCodeUrl = string.Empty;

        /// <summary>
        /// GameSign and UDID are sent only inside the extra-info JSON.
        /// </summary>
        public string GameSign = string.Empty;
        public string UDID = string.Empty;
        // 验证码的刷新协议的时间间隔
        public float RefreshCodeIntervalInSceconds = 1.0f;

        /// <summary>
        /// Client version reported in the extra-info JSON.
        /// </summary>
        public string Version = "1.0.0";

        // 多线程问题，全局唯一id
        private TransactionId m_transactionId = new TransactionId();
        // 刷新验证码的客户端时间
        private float m_LastRefreshVerCodeTime = 0f;

        /// <summary>
        /// Posts the name with csRecommendLength as a string and reads availability from
        /// error.data.available. A network error, a parse exception or missing data all give
        /// isValid false with a message; a message is kept only for an unavailable name.
        /// </summary>
        private IEnumerator DoVerifyUserName(int secId, string userName, UnityAction<bool, string> verfyAction)
        {
            string errorString = string.Empty;
            bool isValid = false;

            var www = GenericRequestUtil.GetGenericPostWWW(RegisterUrl, csVerifyUserName, new object[] { userName, csRecommendLength.ToString() }, true);
            yield return www;
            if (www.error == null)
            {
                if (TextLog.canWriteLog(TLogType.ltAssert))
                {
                    TextLog.writeLine(TLogType.ltAssert, GenericRequestUtil.HeaderToString(www.responseHeaders));
                }

                TextLog.writeLine(TLogType.ltAssert, www.text);
                VerifyUserNameJsonResult data = null;
                try
                {
                    data = LitJson.JsonMapper.ToObject<VerifyUserNameJsonResult>(www.text);
                    // A missing error object throws inside the try, and the catch reports that
                    // exception's message.
                    if (data != null && data.error.data != null)
                    {
                        isValid = data.error.data.available;
                        if (!isValid)
                        {
                            errorString = data.error.message;
                        }
                    }
                    else
                    {
                        errorString = GameMsgBase.csUnknownError;
                    }
                }
                catch (Exception e)
                {
                    data = null;
                    errorString = e.Message;
                }
            }
            else
            {
                errorString = www.error;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }

            www.Dispose();
            www = null;

            // Stale responses are dropped: the callback runs only while secId still matches the id
            // recorded for this key, so an earlier, slower request cannot overwrite a newer
            // result.
            if ((null != verfyAction) && secId == m_transactionId.GetSectionId(csVerifyUserName))
            {
                verfyAction(isValid, errorString);
            }

        }

        private IEnumerator DoVerifyRealName(int secId, string realName, UnityAction<bool, string> verfyAction)
        {
            string errorString = string.Empty;

            bool isValid = false;

            WWW www = GenericRequestUtil.GetGenericPostWWW(RegisterUrl, csVerifyRealName, new object[] { realName }, false);
            yield return www;
            if (www.error == null)
            {
                TextLog.writeLine(TLogType.ltAssert, www.text);
                // Parses the body into isValid and writes any error text into errorString.
                GenericResult<bool, GenericError>.ToObject(www.text, ref errorString, out isValid);      
            }
            else
            {
                errorString = www.error;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            www.Dispose();
            www = null;

            // Same stale-response guard as the user-name check.
            if (m_transactionId.GetSectionId(csVerifyRealName) == secId && verfyAction != null )
            {
                verfyAction(isValid, errorString);
            }

        }

        private IEnumerator DoVerifyIdentifer(int secId, string id, UnityAction<bool, string> verfyAction)
        {
            string errorString = string.Empty;
            bool isValid = false;

            WWW www = GenericRequestUtil.GetGenericPostWWW(RegisterUrl, csVerifyIdentifer, new object[] { id }, false);
            yield return www;
            if (www.error == null)
            {
                TextLog.writeLine(TLogType.ltAssert, www.text);
                // Parses the body into isValid and writes any error text into errorString.
                GenericResult<bool, GenericError>.ToObject(www.text, ref errorString, out isValid);
            }
            else
            {
                errorString = www.error;
            }

            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            www.Dispose();
            www = null;

            // Same stale-response guard as the other checks.
            if (secId == m_transactionId.GetSectionId(csVerifyIdentifer) && verfyAction != null)
            {
                verfyAction(isValid, errorString);
            }
        }

        /// <summary>
        /// On success it fills data.text, sets changed, and stores the version before the text in
        /// the archive; on failure it only records the error in data.message.
        /// </summary>
        private IEnumerator downloadAgreement(TAgreementData data, int dstVersion)
        {
            data.changed = false;

            WWW www = new WWW(AgreementUrl);

            yield return www;
            if (www.error == null)
            {
                data.text = www.text;
                data.changed = true;
                UserAgreementArchive.Instance.Vesion = dstVersion;
                UserAgreementArchive.Instance.Agreement = www.text;
            }
            else { data.message = www.error; }

            www.Dispose();
            www = null;
        }

        /// <summary>
        /// Asks the server for the latest agreement version and downloads the text only if that
        /// version parsed and is greater than the cached one. For example, cached 2 and server 3
        /// downloads; server 2 leaves data.changed false and data.text empty.
        /// </summary>
        private IEnumerator DoUpdateUserAgreementVersion(int secId, UnityAction<TAgreementData> action)
        {
            TAgreementData data = new TAgreementData();

            bool isValid = false;
            int dstVersion = 0;

            WWW www = GenericRequestUtil.GetGenericPostWWW(RegisterUrl, csUpdateUserAgreementVersion, null, false);
            yield return www;
            if (www.error == null)
            {
                TextLog.writeLine(TLogType.ltAssert, www.text);
                isValid = GenericResult<int, GenericError>.ToObject(www.text, ref data.message, out dstVersion);
            }
            else
            {
                data.message = www.error;
            }
            www.Dispose();
            www = null;

            int currentVersion = UserAgreementArchive.Instance.Vesion;
            if (isValid && currentVersion < dstVersion)
            {
                // Waits for the nested download so the callback receives complete data.
                yield return StartCoroutine(downloadAgreement(data, dstVersion));
            }

            if (!string.IsNullOrEmpty(data.message))
            {
                TextLog.writeLine(TLogType.ltError, data.message);
            }

            // The callback receives data even on failure; callers read changed and message.
            if (secId == m_transactionId.GetSectionId(csUpdateUserAgreementVersion) && action != null)
            {
                action(data);
            }

        }

        /// <summary>
        /// Serialises GameSign, UDID and Version under the keys gameSign, udid and version;
        /// Register passes the result as the last request parameter.
        /// </summary>
        private string getExtendInfo()
        {
            LitJson.JsonData data = new LitJson.JsonData();
            data[csGameSign] = GameSign;
            data[csUDID] = UDID;
            data[csVersion] = Version;
            return LitJson.JsonMapper.ToJson(data);
        }

        private IEnumerator downloadVerifyCode(TCodeData data)
        {
            // Builds the image address from the key, e.g. FetchCodeUrl "img" and key "k1" give
            // "img?key=k1".
            string fetchVerCodeUrl = string.Format(csFetchCodeUrlFormate, FetchCodeUrl, data.key);
            WWW www = new WWW(fetchVerCodeUrl);
            yield return www;
            if (www.error == null)
            {
                // valid is set only here, together with the texture.
                data.tex = www.texture;
                data.valid = true;
            }
            else { data.message = www.error; }

            www.Dispose();
            www = null;
        }

        /// <summary>
        /// 刷新验证码数据
        /// 
        /// </summary>
        private IEnumerator DoRefreshVerifyCode(int sectionId, UnityAction<TCodeData> action)
        {
            // Runs in three steps: the token comes from the SET-COOKIE header, the key from the
            // response body, and the image from downloadVerifyCode. A missing cookie or token
            // gives csRegRefreshCodeError, and the image is fetched only when the key parsed.
            TCodeData data = new TCodeData();

            WWW www = GenericRequestUtil.GetGenericPostWWW(RegisterUrl, csRefreshVerifyCodeKey, null, true);
            yield return www;
            if (www.error == null )
            {
                if( TextLog.canWriteLog(TLogType.ltAssert))
                {
                    TextLog.writeLine(TLogType.ltAssert, GenericRequestUtil.HeaderToString(www.responseHeaders));
                }
            
                if (www.responseHeaders.ContainsKey("SET-COOKIE") && VerifyUser.getToken(www.responseHeaders["SET-COOKIE"], out data.token) )
                {
                    if (GenericResult<string, GenericError>.ToObject(www.text, ref data.message, out data.key))
                    {
                        yield return StartCoroutine(downloadVerifyCode(data));
                    }
                } 
                else {
                    data.message = GameMsgBase.csRegRefreshCodeError;
                }
            }
            else 
            { 
                data.message = www.error;
            }

            www.Dispose();
            www = null;

            if (!string.IsNullOrEmpty(data.message))
            {
                TextLog.writeLine(TLogType.ltError, data.message);
            }

            // Data is delivered even on failure; TVerifyCodeItem.HasCode tells whether an image
            // arrived.
            if (m_transactionId.GetSectionId(csRefreshVerifyCodeKey) == sectionId && action != null)
            {
                action(data);
            }
        }

        private IEnumerator DoVerifyCode(int sectionId, TCodeData data, UnityAction<bool, string> verfyAction)
        {
            // Adds the token to the post URL so the server can check the code against the image it
            // issued.
            string url = GenericRequestUtil.GetGenericPostUrl(RegisterUrl, data.token);
            WWW www = GenericRequestUtil.GetGenericPostWWW(url, csCheckVercode, new object[] { data.code }, true);
            yield return www;
            if (www.error == null && TextLog.canWriteLog(TLogType.ltAssert))
            {
                TextLog.writeLine(TLogType.ltAssert, GenericRequestUtil.HeaderToString(www.responseHeaders));
            }

            // Writes the verdict into the caller's data object, so data.valid and data.message
            // change on the passed instance.
            GenericResult<bool, GenericError>.ToObject(www.text, ref data.message, out data.valid);
            www.Dispose();
            www = null;

            if (verfyAction != null && m_transactionId.GetSectionId(csCheckVercode) == sectionId)
            {
                // Any failure reaches the callback as the generic csRegInvalidCode message rather
                // than the server text.
                verfyAction(data.valid, !data.valid ? GameMsgBase.csRegInvalidCode : String.Empty);
            }
        }

        /// <summary>
        /// 根据海外玩家和内地玩家的不同，分别构造不同的json协议
        /// </summary>
        /// <param name="isOverSea"></param>
        /// <param name="data"></param>
        /// <param name="actionKey"></param>
        /// <param name="parameters"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private IEnumerator DoRegister(bool isOverSea, TRegisterData data, string actionKey, object[] parameters, UnityAction<TRegisterResult> action)
        {
            string errorString = string.Empty;

            bool isValid = false;
            string url = GenericRequestUtil.GetGenericPostUrl(RegisterUrl, data.Token); 
            var www = GenericRequestUtil.GetGenericPostWWW(url, actionKey, parameters, true);
            yield return www;
            if( www.error == null )
            {
                if( TextLog.canWriteLog(TLogType.ltAssert))
                {
                    TextLog.writeLine(TLogType.ltAssert, GenericRequestUtil.HeaderToString(www.responseHeaders));
                }

                TextLog.writeLine(TLogType.ltAssert, www.text);
                GenericResult<bool, GenericError>.ToObject(www.text, ref errorString, out isValid);
            }
            else
            {
                errorString = www.error;
            }

            if( !string.IsNullOrEmpty(errorString) ) 
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            www.Dispose();
            www = null;


            if (action != null)
            {
                TRegisterResult rslt = new TRegisterResult();
                rslt.isSucc = isValid;
                rslt.userName = data.UserName;
                rslt.password = data.Password;
                rslt.message = !isValid ? errorString : string.Format(GameMsgBase.csRegSuccHint, data.UserName);

                action(rslt);
            }
       
        }

        /// <summary>
        /// 用户名验证
        /// 客户端需要针对返回数据进行处理， 失败则表明该用户名不允许注册
        /// </summary>
        /// <param name="userName">想要注册的用户名</param>
        /// <param name="verfyAction">当成功时的回调函数</param>
        public void VerifyUserName(string userName, UnityAction<bool, string> verfyAction)
        {
            // userName must be non-null; it is trimmed before the empty check, so an all-space
            // name counts as empty.
            userName = userName.Trim();
            TextLog.writeLineWithParams(TLogType.ltAssert, "VerifyUserName: {0}", userName);

            // 计算当前transaction的编号
            int secId = m_transactionId.CreateSectionId(csVerifyUserName);
            // The id is created even for empty input, so an empty name also stops any pending
            // server check from reaching its callback.
            if (!string.IsNullOrEmpty(userName))
            {
                StartCoroutine(DoVerifyUserName(secId, userName, verfyAction));
            }
            else if (verfyAction != null)
            {
                verfyAction(false, GameMsgBase.csRegEmptyUser);
            }

        }

        /// <summary>
        /// 注意：该协议客户端本地验证
        /// 密码验证，需要满足如下要求：
        /// 密码在6-12位之间
        /// 密码中需要必须含有a-z或A-Z
        /// 密码中需要含有0-9
        /// </summary>
        /// <param name="password"></param>
        /// <param name="error"></param>
        public static bool IsPasswordValid(string password, out string error)
        {
            TextLog.writeLine(TLogType.ltAssert, "VerifyPassword");
            error = string.Empty;
            if(string.IsNullOrEmpty(password))
            {
                error = GameMsgBase.csRegEmptyPassword;
                return false;
            }

            string pswLower = password.ToLower();
            bool isValid = Regex.IsMatch(pswLower, @"^[a-z0-9]{6,12}$")
                        && Regex.IsMatch(pswLower, @"\d")
                        && Regex.IsMatch(pswLower, @"[a-z]");

            if (!isValid)
            {
                error = GameMsgBase.csRegInvalidPassword;
            }
            return isValid;
        }

        /// <summary>
        /// 注意：该协议客户端本地验证
        /// 密码验证，需要满足如下要求：
        /// 密码在6-12位之间
        /// 密码中需要必须含有a-z或A-Z
        /// 密码中需要含有0-9
        /// </summary>
        /// <param name="password"></param>
        /// <param name="verfyAction"></param>
        public void VerifyPassword(string password, UnityAction<bool, string> verfyAction)
        {
            TextLog.writeLine(TLogType.ltAssert, "VerifyPassword");
            // Only advances the id for this key; the check itself is synchronous, so the callback
            // runs before the method returns.
            m_transactionId.CreateSectionId(csVerifyPassword);
            string error = string.Empty;
            bool isValid = IsPasswordValid(password, out error);

            if (verfyAction != null)
            {
                verfyAction(isValid, error);
            }
        }

        /// <summary>
        /// 验证真实姓名
        /// </summary>
        /// <param name="realName"></param>
        /// <param name="verfyAction"></param>
        public void VerifyRealName(string realName, UnityAction<bool, string> verfyAction)
        {
            // realName must be non-null; all-space input counts as empty and is reported without a
            // request.
            realName = realName.Trim();
            TextLog.writeLineWithParams(TLogType.ltAssert, "VerifyRealName: {0}", realName);
            int secId = m_transactionId.CreateSectionId(csVerifyRealName);
            if (!string.IsNullOrEmpty(realName))
            {
                StartCoroutine(DoVerifyRealName(secId, realName, verfyAction));
            }
            else if (verfyAction != null)
            {
                verfyAction(false, GameMsgBase.csRegEmptyRealName);
            }
        }

        /// <summary>
        /// 验证身份证号码
        /// </summary>
        /// <param name="id"></param>
        /// <param name="verfyAction"></param>
        public void VerifyIdentifer(string id, UnityAction<bool, string> verfyAction)
        {
            // id must be non-null; all-space input counts as empty and is reported without a
            // request.
            id = id.Trim();
            TextLog.writeLineWithParams(TLogType.ltAssert, "VerifyIdentifer: {0}", id);
            int secId = m_transactionId.CreateSectionId(csVerifyIdentifer);
            if (!string.IsNullOrEmpty(id))
            {
                StartCoroutine(DoVerifyIdentifer(secId, id, verfyAction));
            }
            else if (verfyAction != null)
            {
                verfyAction(false, GameMsgBase.csRegEmptyIdentifer);
            }
        }

        /// <summary>
        /// 验证用户填写的验证码是否输入有效
        /// </summary>
        /// <param name="data"></param>
        /// <param name="verfyAction"></param>
        public void VerifyCode(TCodeData data, UnityAction<bool, string> verfyAction)
        {
            // data must be non-null; its code and token are sent as they are, without trimming.
            TextLog.writeLineWithParams(TLogType.ltAssert, "VerifyCode: {0}, {1}", data.code, data.token);
            int secId = m_transactionId.CreateSectionId(csCheckVercode);
            StartCoroutine(DoVerifyCode(secId, data, verfyAction));
        }

        public void Register(TRegisterData data, UnityAction<TRegisterResult> action)
        {
            string reqData = getExtendInfo();

            // Lowercasing before hashing matches the lowercase check in IsPasswordValid, so
            // "Abc123" and "abc123" send the same MD5 hex string.
            string modifyPassword = MD5.getMD5StdHex32Str(data.Password.ToLower());

            TextLog.writeLineWithParams(TLogType.ltAssert, "Register: {0}, {1}, {2}, {3}, {4}, {5}", data.UserName, data.RealName, data.Identifer, data.RegionCode, data.Sex, reqData);

            // The overseas form sends sex as an integer string and the region code in place of the
            // real name and the ID number.
            bool isOverSea = SysImport.strIsEqualIgnoreCase(data.RegionCode, csOverSeaCode);
            object[] parameters = null;
            string actionKey = string.Empty;
            if (isOverSea)
            {
                actionKey = csRegisterOverSea;
                parameters = new object[] { data.UserName, modifyPassword, ((int)data.Sex).ToString(), data.RegionCode, reqData };
            }
            else
            {
                actionKey = csRegister;
                parameters = new object[] { data.UserName, modifyPassword, data.RealName, data.Identifer, reqData };
            }

            StartCoroutine(DoRegister(isOverSea, data, actionKey, parameters, action));
        }

        public void UpdateUserAgreementVersion(UnityAction<TAgreementData> action)
        {
            TextLog.writeLine(TLogType.ltAssert, "UpdateUserAgreementVersion");
            // 最近的事物编号
            int secId = m_transactionId.CreateSectionId(csUpdateUserAgreementVersion);
            StartCoroutine(DoUpdateUserAgreementVersion(secId, action));
        }

        /// <summary>
        /// Returns false without any request when called within RefreshCodeIntervalInSceconds of
        /// the last accepted call. With an interval of 1.0 and a call accepted at t=10.0, a call at
        /// 10.6 is refused and one at 11.0 goes ahead; a stored time of 0 means no earlier call.
        /// </summary>
        public bool RefreshVerifyCode(UnityAction<TCodeData> action)
        {
            TextLog.writeLine(TLogType.ltAssert, "RefreshVerifyCode");
            if (m_LastRefreshVerCodeTime != 0 && Time.time - m_LastRefreshVerCodeTime < RefreshCodeIntervalInSceconds)
            {
                return false;
            }
            else
            {
                m_LastRefreshVerCodeTime = Time.time;
                int secId = m_transactionId.CreateSectionId(csRefreshVerifyCodeKey);
                StartCoroutine(DoRefreshVerifyCode(secId, action));

                return true;
            }
        }

    }
}
