/*
 * Provides the shared plumbing behind the Rx REST wrappers. It sends an HttpRequest through
 * HttpConnector, classifies the reply into a RestAPIResults code, and packs code, error body and
 * parsed data into RxHttpResult objects. Three blocking helpers return a raw string, a
 * JSON-deserialized object, or only a code, and matching observable helpers wrap them. The string
 * and object wrappers turn a missing response into OnError. A static LogoutSubject shared by every
 * instance feeds TakeUntil on each observable, so CancelAll ends them all at once.
 * GetRestResponseStatusCode chooses the code from the HTTP status and, for 400 and 403, from the
 * errorCode in the JSON error body.
 */
using log4net;
using Newtonsoft.Json;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;

namespace VellaLix.Service.RestAPI.Rx
{
    public class RxRestAPI
    {
        /// <summary>
        /// Encoding names passed around as strings; GetCallUrlInfo compares against EncodingUTF8 by
        /// exact string match to choose its encoding branch.
        /// </summary>
        public const String EncodingUTF8 = "UTF-8";
        public const String EncodingGB2312 = "GB2312";
        public const String EncodingGBK = "GBK";

        /// <summary>
        /// Pushes a value into the shared LogoutSubject, which completes every observable from the
        /// helpers below that is still running, across all instances. Subscriptions made later are
        /// unaffected because a plain Subject does not replay.
        /// </summary>
        public static void CancelAll()
        {
            LogoutSubject.OnNext(true);
        }

        /// <summary>
        /// Public and static, so subclasses log under the same "RxRestAPI" logger name.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger("RxRestAPI");
        /// <summary>
        /// Static, and so shared by every RxRestAPI instance; only the moment it emits matters, not
        /// the bool it carries.
        /// </summary>
        protected static ISubject<bool> LogoutSubject = new Subject<bool>();

        /// <summary>
        /// Set once by the constructor and read by subclasses to build each endpoint URI.
        /// </summary>
        protected RestUris uris;

        public RxRestAPI(RestUris uris)
        {
            this.uris = uris;
        }

        public RxHttpResult<string> GetStringResult(HttpRequest request)
        {
            // Blocks the calling thread until HttpConnector returns. A null response yields
            // NoResponse with no body and skips status classification.
            HttpResponse httpResponse = HttpConnector.sendExecute(request, 3, null);

            if (httpResponse == null)
            {
                Log.Warn("http response is null!");
                return new RxHttpResult<string>() { Code = RestAPIResults.NoResponse };
            }

            RxHttpResult<string> result = new RxHttpResult<string>() { Code = GetRestResponseStatusCode(httpResponse) };

            // serverData stays null when the response has no byte array, so an error reply without
            // a body leaves ErrorDataBuf null.
            string serverData = null;
            if (httpResponse.Data != null)
            {
                serverData = Encoding.UTF8.GetString(httpResponse.Data);
            }
            Log.Info("ToRxHttpResult, server data: " + serverData);
            // On failure the raw body goes to ErrorDataBuf so callers can read the server's error
            // JSON; Data stays null.
            if (result.Code != RestAPIResults.NoError)
            {
                result.ErrorDataBuf = serverData;
            }

            //============ Assemble JSON Data
            if (result.Code == RestAPIResults.NoError && (httpResponse.hasData()))
            {
                result.Data = serverData;
            }

            return result;
        }

        /// <summary>
        /// Json to object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        public RxHttpResult<T> GetObjectResult<T>(HttpRequest request)
        {
            // Same flow as GetStringResult, except that the success body is deserialized into T
            // with JsonUtil.toObject.
            HttpResponse httpResponse = HttpConnector.sendExecute(request, 3, null);

            if (httpResponse == null)
            {
                Log.Warn("http response is null!");
                return new RxHttpResult<T>() { Code = RestAPIResults.NoResponse };
            }

            //============ Get Error Code
            RxHttpResult<T> result = new RxHttpResult<T>() { Code = GetRestResponseStatusCode(httpResponse) };
            Log.Info(string.Format("ToRxHttpResult, server code: {0}", result.Code));

            // Here serverData starts as an empty string, so an error reply without a body leaves
            // ErrorDataBuf as "" rather than null.
            string serverData = "";
            if (httpResponse.hasData())
            {
                serverData = Encoding.UTF8.GetString(httpResponse.Data);
                Log.Info("ToRxHttpResult, server data: " + LogUtil.Base64Log(serverData));
            }
            if (result.Code != RestAPIResults.NoError)
            {
                result.ErrorDataBuf = serverData;
            }

            //============ Assemble JSON Data
            if (result.Code == RestAPIResults.NoError && (httpResponse.hasData()))
            {
                // On any failure or empty success, Data keeps default(T), such as 0 for int or
                // false for bool, so Code has to be checked before Data is used.
                result.Data = (T)JsonUtil.toObject<T>(Encoding.UTF8.GetString(httpResponse.Data));
            }

            return result;
        }

        /// <summary>
        /// Reports only the status code. The body is decoded just for the log, and neither a
        /// payload nor ErrorDataBuf is filled.
        /// </summary>
        public RxHttpResult GetNoDataResult(HttpRequest request)
        {
            HttpResponse httpResponse = HttpConnector.sendExecute(request, 3, null);

            if (httpResponse == null)
            {
                Log.Warn("http response is null!");
                return new RxHttpResult() { Code = RestAPIResults.NoResponse };
            }

            //============ Get Error Code
            RxHttpResult result = new RxHttpResult() { Code = GetRestResponseStatusCode(httpResponse) };
            Log.Info(string.Format("ToRxHttpResult, server code: {0}", result.Code));

            string serverData = httpResponse.Data != null ? Encoding.UTF8.GetString(httpResponse.Data) : null;
            Log.Info("ToRxHttpResult, server data: " + LogUtil.Base64Log(serverData));

            return result;
        }

        public IObservable<RxHttpResult<string>> GetStringResultObservable(HttpRequest request)
        {
            // Observable.Create defers the blocking request until subscription, and each new
            // subscription sends the request again.
            return Observable.Create<RxHttpResult<string>>(observer =>
                                {
                                    RxHttpResult<string> result = GetStringResult(request);
                                    // Only a null response becomes OnError with a generic
                                    // exception. Any other code, including HTTP errors, goes
                                    // through OnNext followed by OnCompleted, so subscribers must
                                    // inspect Code to detect server-side failures.
                                    if (result.Code == RestAPIResults.NoResponse)
                                    {
                                        observer.OnError(new Exception("response is null!"));
                                    }
                                    else
                                    {
                                        observer.OnNext(result);
                                        observer.OnCompleted();
                                    }
                                    // There is nothing to release on unsubscribe; the request has
                                    // already finished by the time this line runs.
                                    return Disposable.Empty;
                                })
                                .TakeUntil(LogoutSubject);
        }

        /// <summary>
        /// Typed counterpart of GetStringResultObservable, with the same deferral, error and
        /// cancellation behaviour.
        /// </summary>
        public IObservable<RxHttpResult<T>> GetObjectResultObservable<T>(HttpRequest request)
        {
            return Observable.Create<RxHttpResult<T>>(observer =>
                                {
                                    RxHttpResult<T> result = GetObjectResult<T>(request);
                                    if (result.Code == RestAPIResults.NoResponse)
                                    {
                                        observer.OnError(new Exception("response is null!"));
                                    }
                                    else
                                    {
                                        observer.OnNext(result);
                                        observer.OnCompleted();
                                    }
                                    return Disposable.Empty;
                                })
                                .TakeUntil(LogoutSubject);
        }

        public IObservable<RxHttpResult> GetNoDataResultObservable(HttpRequest request)
        {
            // Observable.Return takes an already computed value. GetNoDataResult therefore runs
            // and blocks when this method is called rather than on subscription, and a NoResponse
            // result is emitted normally instead of as an error.
            return Observable.Return(GetNoDataResult(request)).TakeUntil(LogoutSubject);
        }

        public static RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                Log.Info("GetRestResponseStatusCode httpResponse is null");
                return RestAPIResults.NoResponse;
            }

            // Any status from 200 to 299 counts as success without the body being read.
            int httpCode = httpResponse.Code;
            if (httpCode >= 200 && httpCode < 300)
            {
                return RestAPIResults.NoError;
            }

            // errorCode stays -1 when there is no body or the parse yields null, and -1 matches
            // none of the specific cases below.
            int errorCode = -1;
            if (httpResponse.hasData())
            {
                try
                {
                    String s = Encoding.UTF8.GetString(httpResponse.Data);
                    Log.Info("GetRestResponseStatusCode exception data is: " + s);
                    RestAPIExecptionResponse response = (RestAPIExecptionResponse)JsonUtil.toObject(s, typeof(RestAPIExecptionResponse));
                    if (response != null)
                    {
                        errorCode = response.errorCode;
                    }
                }
                catch (Exception e)
                {
                    // A body that cannot be parsed short-circuits to ServerError before the status
                    // is examined, even for 400, 401 or 403.
                    Log.Info("GetRestResponseStatusCode exception : " + e);
                    return RestAPIResults.ServerError;
                }
            }
            switch (httpCode)
            {
                // 401 maps to one result regardless of the error code in the body.
                case 401:
                    return RestAPIResults.E_401_InvalidConfPassword;
                case 400:
                    {
                        // Both 400 and 403 refine the result by errorCode, and the same number can
                        // mean different things. 2030 gives PasswordExpired under 400 but
                        // PhoneNumberError under 403. An unknown code or -1 here falls to
                        // E_400_Error.
                        switch (errorCode)
                        {
                            case 1000003:
                                return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                            case 1000004:
                                return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                            case 2025:
                                return RestAPIResults.E_400_2025_permission_expired;
                            case 2030:
                                return RestAPIResults.E_400_2030_PasswordExpired;
                            case 2034:
                                return RestAPIResults.E_400_2034_ActivationCodeError;
                            case 2037:
                                return RestAPIResults.E_400_2037_BindCodeError;
                            case 2004:
                                return RestAPIResults.E_400_2004_Emptyaccount;
                            case 2009:
                                return RestAPIResults.E_400_2009_PHONE_Need_CountryCode;
                            case 3080:
                                return RestAPIResults.E_400_3080_InvalidPassword;
                            case 3069:
                                return RestAPIResults.E_400_3069_enterprise_forbid_change_name;
                            case 3903:
                                return RestAPIResults.E_400_3903_NotEnterpriseMeeting;
                            case 3904:
                                return RestAPIResults.E_400_3904_NoStorageSpace;
                            // 700001 and 700002 both map to the same result.
                            case 700001:
                            case 700002:
                                return RestAPIResults.E_400_700001_TouchLicenseInvalid;
                            case 700003:
                                return RestAPIResults.E_400_700003_TouchLicenseUsed;
                            case 600001:
                                return RestAPIResults.E_40X_600001_EmailExist;
                            case 639:
                                return RestAPIResults.USER_CONF_STORAGE_EXCEED;
                            case 640:
                                return RestAPIResults.DEP_CONF_STORAGE_EXCEED;
                            case 641:
                                return RestAPIResults.ENT_CONF_STORAGE_EXCEED;
                            case 90002:
                                return RestAPIResults.invalid_token;
                            case 90003:
                                return RestAPIResults.invalid_grant;
                            case 467:
                                return RestAPIResults.RECORD_EXCEED_CONCURRENCY_LIMIT;
                            default:
                                return RestAPIResults.E_400_Error;
                        }
                    }
                case 403:
                    {
                        // Under 403, an unknown code or -1 becomes E_403_UserPasswordError.
                        // 1000003 and 600001 map to the same results they get under 400.
                        switch (errorCode)
                        {
                            case 1000003:
                                return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                            case 2001:
                                return RestAPIResults.E_403_2001_InvalidAccountPsw;
                            case 2008:
                                return RestAPIResults.E_403_2008_InvalidDeviceSn;
                            case 2009:
                                return RestAPIResults.E_403_2009_TooManyCountCode;
                            case 2018:
                                return RestAPIResults.E_403_2018_NotEnterpriseUser;
                            case 2024:
                                return RestAPIResults.E_403_2024_LOGIN_LICENSE_MAX_COUNT_EXCEED;
                            case 2030:
                                return RestAPIResults.E_403_2030_PhoneNumberError;
                            case 2032:
                                return RestAPIResults.E_403_2032_AlreadyRegistered;
                            case 2033:
                                return RestAPIResults.E_403_2033_PhoneNumberNull;
                            case 2034:
                                return RestAPIResults.E_403_2034_VertifyCodeError;
                            case 2035:
                                return RestAPIResults.E_403_2035_MaxRequestTimes;
                            case 2036:
                                return RestAPIResults.E_403_2036_NotRegistered;
                            case 2040:
                                return RestAPIResults.E_403_2040_PasswordExpired;
                            case 2043:
                                return RestAPIResults.E_403_2043_TwoStepVerify;
                            case 3080:
                                return RestAPIResults.E_403_3080_InvalidPassword;
                            case 4101:
                                return RestAPIResults.E_403_4101_MaxRequestTimes;
                            case 4102:
                                return RestAPIResults.E_403_4102_VerifyCodeSendOver5TimesPer24H;
                            case 4103:
                                return RestAPIResults.E_403_4103_PswErrorOver5Times;
                            case 4104:
                                return RestAPIResults.E_403_4104_PasswordError;
                            case 600001:
                                return RestAPIResults.E_40X_600001_EmailExist;
                            default:
                                return RestAPIResults.E_403_UserPasswordError;
                        }
                    }
                case 410:
                    return RestAPIResults.E_410_VersionTooLow;
                // 402 and every other unlisted non-2xx status, such as 404 or 500, end as
                // ServerError.
                case 402:
                default:
                    return RestAPIResults.ServerError;
            }
        }
    }
	
	/// <summary>
	/// Adds the typed payload; the helpers set Data only on success with a body, and otherwise it
	/// keeps default(T).
	/// </summary>
	public class RxHttpResult<T> : RxHttpResult
    {
        public T Data;
    }

    /// <summary>
    /// Used on its own by GetNoDataResult. Code holds NoResponse or the result of
    /// GetRestResponseStatusCode, and ErrorDataBuf holds the raw error body when a helper sets it.
    /// </summary>
    public class RxHttpResult
    {
        public RestAPIResults Code;
        public String ErrorDataBuf;

        public bool IsNoError()
        {
            return Code == RestAPIResults.NoError;
        }
    }

    public class RxHttpException : Exception
    {
        /// <summary>
        /// The message carries the enum member name of the code, so code NoResponse gives
        /// "RxHttpException: NoResponse".
        /// </summary>
        public RxHttpException(RestAPIResults code) : base("RxHttpException: " + Enum.GetName(typeof(RestAPIResults), code))
        {
        }
    }
}
