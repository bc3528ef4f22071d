/*
 * Sends a create-avatar request to the account service and reports the outcome through
 * OnCreateResultEvent. Init must be called first to set the listener and the login, scene and
 * endpoint data. CreateAvatar then takes a new transaction id and runs doCreateAvatar as a
 * coroutine. The coroutine authenticates through VerifyUser, posts the chosen item ids and turns
 * the response into a TAvatarType. It raises the event only if no newer request has started in the
 * meantime.
 */
#region

using System;
using System.Collections;
using GameBase;
using UnityEngine;
using UnityEngine.Events;

#endregion

namespace Components.CreateAvatar
{
    public class CreateAvatarModel : MonoBehaviour
    {
        /// <summary>
        /// A concrete subclass is needed because Unity's generic UnityEvent is abstract.
        /// </summary>
        public class TOnCreateResultEvent : UnityEvent<TCreateAvatarResult>
        {
        }

        /// <summary>
        /// Request parameters. Being a struct, the copy handed to the coroutine is unaffected by a
        /// later Init.
        /// </summary>
        private struct TPostData
        {
            public string scene;
            public TLoginInfo info;
            public string url;
            public string ssoUrl;
        }

        private const string csCreateAvatar = "create-avatar";

        private TPostData m_PostData;

        [HideInInspector]
        public TOnCreateResultEvent OnCreateResultEvent = new TOnCreateResultEvent();

        /// <summary>
        /// Id of the latest request. A coroutine whose sectionID no longer matches is stale, and
        /// its result is dropped.
        /// </summary>
        private int m_TransactionId = -1;

        /// <summary>
        /// 发送调用账号中心接口
        /// </summary>
        private IEnumerator doCreateAvatar(int sectionID, TAvatarType avatar, TPostData postData)
        {
            var result = new TCreateAvatarResult();
            // Every failure path below only fills feedback and leaves valid false.
            result.valid = false;

            yield return StartCoroutine(VerifyUser.Instance.Authenticate(postData.ssoUrl, postData.info.userName,
                                                                         postData.info.password));

            // The transaction check also skips the post when a newer request started during
            // authentication. A stale request therefore lands in the else branch and is logged,
            // but it is not raised.
            if (VerifyUser.Instance.IsAuthenticate(postData.info.userName, postData.info.password) &&
                sectionID == m_TransactionId)
            {
                //账号服务接口
                string url = GenericRequestUtil.GetGenericPostUrl(postData.url,
                                                                  VerifyUser.Instance.GetToken(postData.info.userName));

                TextLog.writeLine(TLogType.ltAssert, url);

                string fullUrl = url;
                string methodName = csCreateAvatar;
                // 接口的参数
                var prms = new object[6];
                // Arguments are positional for the create-avatar method: user name, scene, then
                // the eye, skin, hair and cloth combine ids.
                prms[0] = postData.info.userName;
                prms[1] = postData.scene;
                prms[2] = avatar.eye.combineId;
                prms[3] = avatar.skin.combineId;
                prms[4] = avatar.hair.combineId;
                prms[5] = avatar.cloth.combineId;

                var connection = GenericRequestUtil.GetGenericPostWWW(fullUrl, methodName, prms, false);
                yield return connection;

                if (connection.error == null)
                {
                    TextLog.writeLine(TLogType.ltAssert, connection.text);

                    TCreateAvatarResponse[] response = null;

                    // feedback is passed by ref so the parser can leave error text in the result.
                    // The result becomes valid only if parsing succeeds and at least one item
                    // comes back.
                    if (
                        GenericResult<TCreateAvatarResponse[], GenericError>.ToObject(connection.text,
                                                                                       ref result.feedback,
                                                                                       out response))
                    {
                        if (response.Length > 0)
                        {
                            result.avatar = new TAvatarType();
                            result.valid = true;

                            foreach (TCreateAvatarResponse element in response)
                            {
                                TAvatarItem item = new TAvatarItem();

                                // Each returned id is split into the item's fields. The type and
                                // remaining time then come from the response element, and the item
                                // is placed in the slot for its type.
                                TAvatarDefinitions.parseCombineAvatarKey(element.id, ref item);

                                item.type = element.type;
                                item.remainTime = element.val_time;
                                result.avatar.setAvatarItemByCategory(item.type, item);
                            }
                        }
                    }
                }
                else
                {
                    result.feedback = connection.error;
                }

                connection.Dispose();
                connection = null;
            }
            else
            {
                result.feedback = GameMsgBase.csSSOLoginError;
            }

            // Only failures that carry text are logged; an invalid result with empty feedback is
            // silent.
            if (!result.valid && !string.IsNullOrEmpty(result.feedback))
            {
                TextLog.writeLine(TLogType.ltError, result.feedback);
            }

            // Checked again because another CreateAvatar may have started while the post was in
            // flight.
            if (sectionID == m_TransactionId)
            {
                OnCreateResultEvent.Invoke(result);
            }
        }

        public void Init(TLoginInfo info, string scene, UnityAction<TCreateAvatarResult> onCreateAction)
        {
            // Earlier listeners are removed, so only the callback from the latest Init receives
            // results.
            OnCreateResultEvent.RemoveAllListeners();
            OnCreateResultEvent.AddListener(onCreateAction);
            // Lowercased once here, so authentication, the IsAuthenticate check and the posted
            // user name all use the same form.
            info.userName = info.userName.ToLower();
            info.password = info.password.ToLower();
            m_PostData.scene = scene;
            m_PostData.url = "https://store.example/json/invoke";
            m_PostData.ssoUrl = "https://sso.example/sso/json/invoke";
            m_PostData.info = info;
        }

        //---------------------------------------------------------------------
        public void CreateAvatar(TAvatarType avatar)
        {
            // A new id makes any earlier request that is still running stale.
            m_TransactionId = TransactionId.GetNextTransactionId(m_TransactionId);
            StartCoroutine(doCreateAvatar(m_TransactionId, avatar, m_PostData));
        }
    }
}
