/*
 * Buys one avatar dress item inside a coroutine. It authenticates the stored login through
 * VerifyUser, posts the dress id with the user name and game sign, and turns the reply into a
 * TBuyDressResult. m_TransactionId ties each coroutine to the latest BuyProduct call: a purchase
 * superseded before authentication finishes does not post, and a superseded purchase never reports
 * its result.
 */
using UnityEngine.Events;
using System.Collections;
using UnityEngine;
using GameBase;

namespace Generic.Store
{

	public class DressStore : MonoBehaviour
	{
		private struct TPostData
		{
			public TLoginInfo info;
			public string url;
			public string ssoUrl;
			public string gameSign;
		}

		private const string csBuyAvatarItem = "buy-avatar-component-by-game-type";

		private TPostData m_PostData;

		/// <summary>
		/// Holds -1 until the first purchase.
		/// </summary>
		private int m_TransactionId = -1;

		private IEnumerator doBuyProduct(int sectionID, string dressId, TPostData postData, UnityAction<TBuyDressResult> OnBuyResultEvent)
		{
			TBuyDressResult result = default(TBuyDressResult);
			result.valid = false;

			yield return StartCoroutine(GameBase.VerifyUser.Instance.Authenticate(postData.ssoUrl, postData.info.userName, postData.info.password));
			// The request is skipped when authentication failed or a newer purchase has started;
			// both cases set the SSO login error as feedback.
			if (GameBase.VerifyUser.Instance.IsAuthenticate(postData.info.userName, postData.info.password) && sectionID == m_TransactionId)
			{
				string url = GenericRequestUtil.GetGenericPostUrl(postData.url, VerifyUser.Instance.GetToken(postData.info.userName));
				TextLog.writeLine(TLogType.ltAssert, postData.url);
				WWW connect = GenericRequestUtil.GetGenericPostWWW(url, csBuyAvatarItem, new object[] { postData.info.userName, dressId, postData.gameSign });
				yield return connect;
				if (connect.error == null)
				{
					TextLog.writeLine(TLogType.ltAssert, connect.text);
					TBuyDressResponse jsonResult;
					// When the reply parses, the combined id fills the item and the result carries
					// type, remaining time, money and message; otherwise feedback keeps whatever
					// ToObject left in it.
					if (GameBase.GenericResult<TBuyDressResponse, GameBase.GenericError>.ToObject(connect.text, ref result.feedback, out jsonResult))
					{
						TAvatarDefinitions.parseCombineAvatarKey(jsonResult.id, ref result.item);
						result.item.type = jsonResult.type;
						result.item.remainTime = jsonResult.val_time;
						result.valid = true;
						result.remainMoney = jsonResult.remainMoney;
						result.feedback = jsonResult.message;
					}
				}
				else
				{
					result.feedback = connect.error;
				}
				connect.Dispose();
				connect = null;
			}
			else
			{
				result.feedback = GameMsgBase.csSSOLoginError;
			}

			// Only failures that carry feedback are logged.
			if (!result.valid && !string.IsNullOrEmpty(result.feedback))
			{
				TextLog.writeLine(TLogType.ltError, result.feedback);
			}
			if (sectionID == m_TransactionId)
				OnBuyResultEvent(result);
		}

		public void Init(TLoginInfo info)
		{
			// User name and password are stored lowercased.
			info.userName = info.userName.ToLower();
			info.password = info.password.ToLower();
			string root = "http://shop.store.example/";
			m_PostData.url = root + "json/invoke";
			m_PostData.ssoUrl = "https://api.store.example/sso/json/invoke";
			m_PostData.info = info;
			m_PostData.gameSign = TOnlineGameInfos.instance().gameSign;
		}

		/// <summary>
		/// Replaces the transaction id on each call, so only the newest purchase's callback fires.
		/// </summary>
		public void BuyProduct(string id, UnityAction<TBuyDressResult> OnBuyResultEvent)
		{
			m_TransactionId = TransactionId.GetNextTransactionId(m_TransactionId);
			StartCoroutine(doBuyProduct(m_TransactionId, id, m_PostData, OnBuyResultEvent));
		}
	}
}
