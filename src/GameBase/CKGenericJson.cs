/*
 * Unwraps a JSON envelope that holds either a result of type T or an error object, using LitJson
 * to map the text onto GenericResult<T, GenericError>. Both static helpers follow the same parsing
 * path. A thrown exception or a missing envelope yields an error string, and a present error
 * yields its message. Only a null error counts as success. ParseGenericJson returns the payload
 * and reports success through an out flag, while ToObject returns the flag and passes the payload
 * out. The helpers always parse the error as GenericError, whatever U is.
 */
using LitJson;
using System;
using System.Reflection;

namespace GameBase
{
    /// <summary>
    /// GenericResult
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class GenericResult<T, U>
    {
        /// <summary>
        /// result
        /// </summary>
        public T result = default(T);
        /// <summary>
        /// error
        /// </summary>
        public U error = default(U);
        /// <summary>
        /// id
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// 建立實體
        /// </summary>
        public GenericResult()
        {
        }
        /// <summary>
        /// 由JSON產生JSON物件
        /// </summary>
        /// <param name="jsonData"></param>
        /// <param name="errorString"></param>
        /// <param name="isResult"></param>
        /// <returns></returns>
        public static T ParseGenericJson(string jsonData, ref string errorString, out bool isResult)
        {
            // Stays default(T) unless the envelope parses with no error, so callers must check
            // isResult rather than the returned value.
            T result = default(T);
            isResult = false;
            try
            {
                GenericResult<T, GenericError> jsonResult = JsonMapper.ToObject<GenericResult<T, GenericError>>(jsonData);
                if (jsonResult != null)
                {
                    // Success depends only on the absence of an error object. A body with neither
                    // result nor error counts as success with a default result, because the error
                    // field starts as null.
                    isResult = jsonResult.error == null;
                    if (isResult)
                    {
                        result = jsonResult.result;
                    }
                    else
                    {
                        errorString = jsonResult.error.message;
                    }
                }
                else
                {
                    // A null envelope is reported with the shared unknown-error message.
                    errorString = GameMsgBase.csUnknownError;
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON or a type mismatch surfaces as the exception's message.
                // errorString is written only on failure, so on success it keeps whatever the
                // caller passed in.
                errorString = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// JsonData轉Object
        /// </summary>
        /// <param name="jsonData"></param>
        /// <param name="errorString"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool ToObject(string jsonData, ref string errorString, out T result)
        {
            // Same parsing rules as ParseGenericJson, but the success flag is the return value,
            // which suits use in an if-condition.
            result = default(T);
            bool isResult = false;
            try
            {
                GenericResult<T, GenericError> jsonResult = JsonMapper.ToObject<GenericResult<T, GenericError>>(jsonData);
                if (jsonResult != null)
                {
                    isResult = jsonResult.error == null;
                    if (isResult)
                    {
                        result = jsonResult.result;
                    }
                    else
                    {
                        errorString = jsonResult.error.message;
                    }
                }
                else
                {
                    errorString = GameMsgBase.csUnknownError;
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
            }
            return isResult;
        }
    }
    /// <summary>
    /// Generic Error.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class GenericError
    {
        /// <summary>
        /// Error code.
        /// </summary>
        public int code = 0;
        /// <summary>
        /// Error message.
        /// </summary>
        public string message = string.Empty;
        /// <summary>
        /// Extra data.
        /// </summary>
        public string data = string.Empty;
        /// <summary>
        /// 建立
        /// </summary>
        public GenericError()
        {
        }
    }
}
