/*
 * Connects the game to a remote store service: product listing, purchase-permission checks and
 * receipt reporting, with each result passed back through an IGenericStoreScenes listener. Each
 * public request copies the current SSO credentials, registers a fresh section id for its
 * operation name, and starts a coroutine. The coroutine authenticates through VerifyUser, posts a
 * JSON call with GenericRequestUtil and parses the reply with GenericResult. The listener is
 * notified only if the section id still matches, so a newer request of the same kind silences
 * older ones. Fetched products are cached for lookups by id or index.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using GameBase.EngineImport;
using GameBase;
using System.Collections;

namespace Generic.Store
{
    /// <summary>
    /// All requests and callbacks run on Unity coroutines owned by this component, so they stop if
    /// the component or its GameObject is destroyed or disabled.
    /// </summary>
    public class GenericStore : MonoBehaviour,IGenericStore
    {
        /// <summary>
        /// These three strings are both the operation names sent to the service and the keys under
        /// which sectionMap stores the latest section id for that operation.
        /// </summary>
        private const string csBuyProduct = "cash-trade";
        private const string csGetProducts = "get-products";
        private const string csBuyPermission = "can-pay";

		/// <summary>
		/// When false, Awake overwrites StoreUrl and SsoUrl with fixed endpoints; when true, the
		/// values set in the inspector are kept.
		/// </summary>
		public bool m_IsEditor;
        private IGenericStoreScenes scenes;
		/// <summary>
		/// Static, so one counter hands out section ids to every GenericStore instance; it starts
		/// at 0 and only grows.
		/// </summary>
		static int g_SectionId;
		/// <summary>
		/// Last product list the service returned successfully; null until the first successful
		/// fetch, and kept unchanged when a later fetch fails.
		/// </summary>
		private TProduct[] products;
		
        
        public string StoreUrl = string.Empty;
        public string SsoUrl = string.Empty;
		/// <summary>
		/// Maps each operation name to the section id of its newest request; an older coroutine
		/// whose id no longer matches skips its request or its callback.
		/// </summary>
		private Dictionary<string,int> sectionMap = new Dictionary<string,int>();
        private string userName = string.Empty;
        private string userPassword = string.Empty;
		/// <summary>
		/// Only ever cleared here, after a buy-product reply has been reported; IsVerifyingReceipt
		/// exposes it.
		/// </summary>
		private bool m_IsVerifyingReceipt;
        
		#region 构造函数

        // Use this for initialization
        void Awake()
        {
            
			// Runs before any request can be made, so every coroutine sees the final URLs.
			if(!m_IsEditor) {
				StoreUrl = "https://api.store-service.example/mobile-store/json/invoke";
		        SsoUrl = "https://api.store-service.example/sso/json/invoke";
			}

            TextLog.writeLine(TLogType.ltAssert, "StoreUrl: " + StoreUrl);
            TextLog.writeLine(TLogType.ltAssert, "SsoUrl: " + SsoUrl);

		}
        #endregion

		#region 属性、索引器

		/// <summary>
		/// Replaces any earlier id for the key, e.g. two GetProducts calls store 0 then 1 under
		/// "get-products", so the first coroutine finds 1 and gives up.
		/// </summary>
		private int createSection(string key)
		{
			sectionMap[key] = sectionID;
			return sectionMap[key];
		}

		/// <summary>
		/// Post-increment: returns the current counter and then advances it, so no two calls get
		/// the same id.
		/// </summary>
		private static int sectionID {
			get {
				return g_SectionId++;
			}
		}
		
		
		/// <summary>
		/// -1 marks a key that was never registered; issued ids start at 0, so -1 never matches a
		/// live request.
		/// </summary>
		private int getSectionId(string key)
		{
			if(sectionMap.ContainsKey(key))
				return sectionMap[key];
			return -1;
		}

        #endregion

        #region 私有方法

        /// <summary>
        /// Posts "can-pay" with user name, store type and product id; if the server grants
        /// permission it moves on to doPurchaseProduct, otherwise it reports a failed receipt
        /// result.
        /// </summary>
        private IEnumerator doVerifyBuyPermission(int sectionID,string userName, string password, string productIdentifer)
        {
            string errorString = string.Empty;
            bool isDone = false;
            TProductBuyPermission receiptResult = null;
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(SsoUrl, userName, password));

            // A stale section id takes this else branch too, so a superseded request logs the SSO
            // login error even if authentication succeeded.
            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == getSectionId(csBuyPermission))
            {
				string url = GenericRequestUtil.GetGenericPostUrl(StoreUrl,VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, url);

                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csBuyPermission,new object[]{userName,TStoreType.csAppStore,productIdentifer},false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);

					bool isResult;
					receiptResult = GenericResult<TProductBuyPermission, GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);
					// Success needs both a parsed reply and a non-null payload; errorString may
					// have been filled by the parser.
					isDone = isResult && receiptResult != null;
                    
                }
                else
                {
                    errorString = www.error;
                }

                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }
            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            // Only the newest permission request with a listener attached reports back; stale ones
            // just end after logging.
            if (sectionID == getSectionId(csBuyPermission) && scenes != null)
            {
                if (!isDone)
                {
                    scenes.didReceiveReceiptResult(false, null, errorString);
                }
                else
                {
                    // isDone guarantees receiptResult is non-null here; result false carries the
                    // server's own message to the listener.
                    if (!receiptResult.result)
                    {
                        scenes.didReceiveReceiptResult(false, null, receiptResult.message);
                    }
                    else
                    {
                        doPurchaseProduct(productIdentifer);
                    }
                }
            }
        }
		
		/// <summary>
		/// 购买产品
		/// </summary>
		private IEnumerator doBuyProduct(int sectionID,string userName,string password,string productIdentifer, string receipt)
		{
			// Sends the receipt to the service under "cash-trade" and always reports a
			// TReceiptResult to the listener, building one locally when none was parsed.
			string errorString = string.Empty;
			TReceiptResult receiptResult = null;
            
			yield return StartCoroutine(VerifyUser.Instance.Authenticate(SsoUrl,userName, password));
            
			if (VerifyUser.Instance.IsAuthenticate(userName,password) && sectionID == getSectionId(csBuyProduct))
			{
				string url = GenericRequestUtil.GetGenericPostUrl(StoreUrl,VerifyUser.Instance.GetToken(userName));
				TextLog.writeLine(TLogType.ltAssert,url);

				WWW www = GenericRequestUtil.GetGenericPostWWW(url,csBuyProduct,new object[]{userName,TStoreType.csAppStore,receipt},false);
				yield return www;
                if (www.error == null)
				{
					TextLog.writeLine(TLogType.ltAssert,www.text);

					bool isResult;
                    receiptResult = GenericResult<TReceiptResult, GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);

				}
				else
				{
					errorString = www.error;
				}
				
				www.Dispose();
				www = null;
			}
			else
			{
				errorString = GameMsgBase.csSSOLoginError;
			}

			// No parsed reply, whether from network, parse or login failure, is reported as
			// psTimeOut with the collected error text.
			if(receiptResult == null) {
				receiptResult = new TReceiptResult();
				receiptResult.message = errorString;
				receiptResult.status = TReceiptStatus.psTimeOut;
				receiptResult.productId = productIdentifer;
			}
			
			// Guarantees the listener always sees which product the receipt was for, even if the
			// server omitted it.
			if(string.IsNullOrEmpty(receiptResult.productId)) {
                receiptResult.productId = productIdentifer;
            }
			

			if (!string.IsNullOrEmpty(errorString))
			{
				TextLog.writeLine(TLogType.ltError, errorString);
			}
			
			if (sectionID == getSectionId(csBuyProduct) && scenes != null)
			{

                // A raw status of 0 is treated as success as well as psSucc.
                if (receiptResult.status == TReceiptStatus.psSucc || (int)receiptResult.status == 0)
                {
                    processPendingReceipt(receipt);
                }

				// Cleared before the callback, so a listener reading IsVerifyingReceipt during the
				// callback sees false.
				m_IsVerifyingReceipt = false;
				scenes.didReceiveReceiptResult(true,receiptResult,errorString);
			}
		    
		}
        /// <summary>
        /// 官网服务器现在支持的产品列表
        /// </summary>
        private IEnumerator doGetProducts(string purchaseType, int sectionID, string userName, string password)
        {
            
            // Fetches the product list for purchaseType and reports it; isValid tells the listener
            // whether the list just came from the server.
            string errorString = string.Empty;
            bool isValid = false;
            yield return StartCoroutine(VerifyUser.Instance.Authenticate(SsoUrl, userName, password));

            if (VerifyUser.Instance.IsAuthenticate(userName, password) && sectionID == getSectionId(csGetProducts))
            {
				string url = GenericRequestUtil.GetGenericPostUrl(StoreUrl,VerifyUser.Instance.GetToken(userName));
                TextLog.writeLine(TLogType.ltAssert, url);

                WWW www = GenericRequestUtil.GetGenericPostWWW(url, csGetProducts,new object[]{userName,purchaseType},false);
                yield return www;
                if (www.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, www.text);

					bool isResult;

					TProduct[] tempProducts = GenericResult<TProduct[], GenericError>.ParseGenericJson(www.text, ref errorString, out isResult);
					// Only a successful, non-null parse replaces the cache, so on failure the
					// listener receives the previous list (possibly null) with isValid false.
					if(isResult && tempProducts != null) {
						products = tempProducts;
						isValid = true;
					}
                    
                }
                else
                {
                    errorString = www.error;
                }

                www.Dispose();
                www = null;
            }
            else
            {
                errorString = GameMsgBase.csSSOLoginError;
            }
            if (!string.IsNullOrEmpty(errorString))
            {
                TextLog.writeLine(TLogType.ltError, errorString);
            }
            // Superseded fetches do not call back, so only the latest GetProducts call reaches the
            // listener.
            if (sectionID == getSectionId(csGetProducts) && scenes != null)
            {
                scenes.didReceiveProducts(isValid, products, errorString);
            }
        }
		#endregion

        #region 静态区 (包括静态变量，静态事件，静态自定义事件，静态方法)

        #endregion

        #region IStore 成员

        public IGenericStoreScenes Scenes
        {
			get { return scenes; }
            set { scenes = value; }
        }

        /// <summary>
        /// 登录SSO账号
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        public void SetCurrentUser(string name, string password)
        {
            userName = name;
            userPassword = password;
        }

        public bool IsVerifyingReceipt
        {
            get { return m_IsVerifyingReceipt;}
        }

        /// <summary>
        /// 在产品列表中 寻找产品
        /// </summary>
        public int IndexOf(string productIdentifer)
        {
			// Linear scan returning the first index whose id matches under
			// SysImport.strIsEqualIgnoreCase; -1 when the list is empty, missing or has no match.
			if(products != null && products.Length > 0) 
			{
				for(int i = 0 ; i < products.Length ; i ++)
				{
					if(SysImport.strIsEqualIgnoreCase(productIdentifer, products[i].id)) {
						return i;
					}
				}
			}			
            return -1;
        }
        /// <summary>
        /// 获取产品
        /// </summary>
        public TProduct GetProduct(string productIdentifer)
        {
			// IndexOf only returns indexes inside the cached array, so this access is in range.
			int index = IndexOf(productIdentifer);
			if(index >= 0)
			{
				return products[index];
			}
            return null;
        }
        public TProduct GetProduct(int index)
        {
			// Out-of-range or negative indexes and a missing list all give null rather than
			// throwing.
			if(products != null && index>=0 && index < products.Length) {
				return products[index];
			}
            return null;
        }
        public int GetProductCount()
        {
			if(products != null)
				return products.Length;
			return 0;
		}

        /// <summary>
        /// 请求产品
        /// </summary>
        public void GetProducts(string purchaseType, bool isRefresh)
        {
			// 如果不是刷新&&已经有产品
			if(!isRefresh && products != null && products.Length > 0) {
				// Without isRefresh, a non-empty cache is answered at once and synchronously, with
				// no network call and no new section id.
				if(scenes != null)
					scenes.didReceiveProducts(true,products,string.Empty);
				return;
			}
			
			// Registering here, before the coroutine starts, is what makes any still-running fetch
			// stale.
			int sectionID = createSection(csGetProducts);
			// Local copies are passed by ref, so CorrectSSOLoginInfo can adjust them without
			// changing the stored credentials.
			string userName = this.userName;
			string userPassword = this.userPassword;
			
			GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref userPassword);
			StartCoroutine(doGetProducts(purchaseType, sectionID, userName, userPassword));
        }
        /// <summary>
        /// 购买产品
        /// </summary>
        public void BuyProduct(string purchaseType, string productIdentifer)
        {
            // Purchasing starts with a permission check; the actual purchase step follows only
            // after the server grants it.
            doVerifyBuyPermission(productIdentifer);
        }
        /// <summary>
        /// 校验当前账户是否购买过内购
        /// </summary>
        public void VerifyCurrentReceipt()
        {
        }

        
        #endregion

        #region 以下是Store方法的Generic版本
        
        
        /// <summary>
        /// Same pattern as GetProducts: new section id, corrected local credentials, then the
        /// coroutine; the log line runs before any network work.
        /// </summary>
        private void doVerifyBuyPermission(string productIdentifer)
        {
            int sectionID = createSection(csBuyPermission);

			string userName = this.userName;
			string userPassword = this.userPassword;
			
			GenericRequestUtil.CorrectSSOLoginInfo(ref userName, ref userPassword);
            StartCoroutine(doVerifyBuyPermission(sectionID, userName, userPassword, productIdentifer));
            TextLog.writeLine(TLogType.ltAssert, "doVerifyBuyPermission: " + productIdentifer);
        }
        private void doPurchaseProduct(string productIdentifer)
        {
            // Marks the start of a permitted purchase by passing the product id to the listener.
            if (scenes != null)
            {
                Scenes.didEncashStart(productIdentifer);
            }
        }
        private void processPendingReceipt(string receipt)
        {
            
        }
        private bool canMakePayments()
        {
            return true;
        }
        
		/// <summary>
		/// 是否已经拉下产品列表
		/// </summary>
        private bool isStoreProductsInitialized()
        {
            // Same test as isProductsInitialized: a null or empty list counts as not loaded.
            return products != null && products.Length > 0;
        }
        
        private bool isValidStoreProduct(string productIdentifer)
        {
            return true;
        }
        
		/// <summary>
		/// 产品列表是否已经准备好
		/// </summary>
		private bool isProductsInitialized()
		{
			return products != null && products.Length > 0;
		}
        #endregion
    }
    #region 和服务器进行交互的数据结构

	/// <summary>
	/// Plain field bag filled from the "get-products" reply by GenericResult.ParseGenericJson;
	/// field names must match the JSON keys.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true,Feature="all", ApplyToMembers = true)]
	public class TProduct
	{
	
		public string id = string.Empty;
		public string name = string.Empty;
		public string description = string.Empty;
		/// <summary>
		/// 兑换的游戏货币类型： gold/cash
		/// </summary>
		public string payType = string.Empty;
		/// <summary>
		/// 格式化好的价格信息： 比如 10类型: gold 格式化后： 10金币
		/// </summary>
		public string formattedPrice = string.Empty;
		
		/// <summary>
		/// Numeric price; formattedPrice holds the display text.
		/// </summary>
		public double price;
		
		/// <summary>
		/// 图片
		/// </summary>
		public string picture = string.Empty;
		
		/// <summary>
		/// 赠送的微信数量
		/// </summary>
		public long wx;
		
		/// <summary>
		/// 促销类型
		/// </summary>
		public TPromotionsType promotionsType;
		/// <summary>
		/// 促销需要的户口中优惠的微信数量
		/// </summary>
		public int promotionsMoney;
		/// <summary>
		/// 促销描述信息
		/// </summary>
		public string promotionsDesc = string.Empty;
		
	}

	/// <summary>
	/// Parsed from the "cash-trade" reply, or built by doBuyProduct with psTimeOut when no reply
	/// could be parsed.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true,Feature="all", ApplyToMembers = true)]
	public class TReceiptResult
    {
		public string productId = string.Empty;
		public TReceiptStatus status;
        /// <summary>
        /// 充值后的微信值
        /// </summary>
        public long wx;
        /// <summary>
        /// 服务器端返回错误信息
        /// </summary>
        public string message = string.Empty;
    }
	/// <summary>
	/// Parsed from the "can-pay" reply; result decides whether the purchase proceeds, and message
	/// is shown to the listener on refusal.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true,Feature="all", ApplyToMembers = true)]
	public class TProductBuyPermission
	{
		public bool result;
		public string productId = string.Empty;

		public string message = string.Empty;
	}

	/// <summary>
	/// 商店类型
	/// </summary>
	public class TStoreType
	{
        /// <summary>
        /// 苹果的In App Store
        /// </summary>
        public const string csAppStore = "app-store";
	}

    #endregion
}
