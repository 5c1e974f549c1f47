/*
 * Sends REST requests to server endpoints built by mUris and passes the results to mCallbacks.
 * Most features are a pair of methods: a public starter builds an HttpGet, HttpPut or HttpPost and
 * queues it with HttpConnector, and a private handler maps the status through
 * GetRestResponseStatusCode, decodes the body as UTF-8 JSON and forwards the parsed object or
 * null. The connection test has the most steps: connectTestRun starts probes, connectTestStart
 * sends them, and handleConnectTestResponse either resends or builds a report.
 * sendConnectTestReport uploads that report, and its handler resends it on error. Across runs, the
 * flow shares mConnectTestSeq and the accessoriesParse object stored on each configured test
 * entry.
 */
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace VellaLix.Module.RestAPI
{
	public partial class RestAPI
	{
		/// <summary>
		/// Starts one probe for each configured test that has a non-empty address and a null
		/// accessoriesParse. A non-null value means that test is still mid-retry, so it is skipped
		/// here. All probes in one run carry the same sequence, and the counter then goes up once,
		/// so a run at sequence 4 tags every probe 4 and the next run uses 5. If the config or its
		/// test list is missing or empty, nothing is sent and the counter is unchanged.
		/// </summary>
		public void connectTestRun()
		{
			log.Info("<--connectTestRun-->");
			var testSet = mUris?.mServerCofig?.connectionTest;
			
			if (testSet != null && testSet.Length > 0)
			{
				foreach (var test in testSet)
				{
					if (test.addr.Length > 0 && test.accessoriesParse == null)
					{
						ConnectTestCallBackData cbData = new ConnectTestCallBackData();
						cbData.testTarget = test;
						cbData.sequence = mConnectTestSeq;
						connectTestStart(cbData);
					}
				}
				mConnectTestSeq++;
			}
		}

		/// <summary>
		/// Sends one GET probe. On the first attempt it builds accessoriesParse from the string
		/// accessories. Later retries reuse that same object, so the remaining retry budget carries
		/// over between attempts.
		/// </summary>
		private void connectTestStart(ConnectTestCallBackData cbData)
		{
			bool isFrist = false;
			var test = cbData.testTarget;
			Uri reqUri = VellaLix.Utils.ResourceHelper.CreateUri(test.addr);

			HttpRequest request;
			if (test.accessoriesParse == null)
			{
				isFrist = true;
				test.accessoriesParse = new AccessoriesParse();
				int tmp = 0;
				// Proxy bypass is set only when the port string parses to a positive number equal
				// to the target URI's port. For example, "8080" against a target on port 8080
				// gives true, and against port 443 it gives false. An unparsable or zero value
				// leaves the AccessoriesParse default in place.
				if (Int32.TryParse(test.accessories?.bypassproxy_port, out tmp) && tmp > 0)
				{
					test.accessoriesParse.bypassproxy = reqUri.Port == tmp ? true : false;
				}
				// Retry count and duration are taken only when they parse to non-negative
				// integers; otherwise the defaults stay.
				if (Int32.TryParse(test.accessories?.retry_count, out tmp) && tmp >= 0)
				{
					test.accessoriesParse.retry_count = tmp;
				}
				if (Int32.TryParse(test.accessories?.retry_duration, out tmp) && tmp >= 0)
				{
					test.accessoriesParse.retry_duration = tmp;
				}
			}

			request = new HttpGet(reqUri);
			request.RespCallbackData = cbData;
			request.Bypassproxy = test.accessoriesParse.bypassproxy;
			log.Info("<--connectTestStart-->: retry: " + test.accessoriesParse.retry_count + ", sequence: " + cbData.sequence);
			// The budget drops by one on every send while it is positive. With retry_count 2, the
			// first send leaves 1, a failure resends and leaves 0, and the next failure is
			// reported, giving two sends in all. With 0 or 1 there is a single send.
			if (test.accessoriesParse.retry_count > 0)
			{
				test.accessoriesParse.retry_count -= 1;
            }
			log.Info(string.Format("connectTestStart,lx:{0}",mUris?.isRalvozoNetTest));
            // In the RalvozoNet mode the probe goes through sendExecuteOnSecondThread with a fixed
            // 1. Otherwise the timeout is integer-divided by 1000, so 2500 becomes 2. The last
            // argument is 0 on the first attempt or when retry_duration is not positive; otherwise
            // it is retry_duration times 1000, so 3 becomes 3000.
            if (mUris.isRalvozoNetTest)
			{
				HttpConnector.sendExecuteOnSecondThread(request, handleConnectTestResponse
											, 1
											);
			}
			else
            {
                HttpConnector.postExecuteOnSecondThread(request, handleConnectTestResponse
                                            , test.timeout / 1000
											, isFrist || test.accessoriesParse.retry_duration <= 0? 0: 
												test.accessoriesParse.retry_duration * 1000
											);
            }
		}

		/// <summary>
		/// Turns one probe response into a one-entry report that defaults to FAILURE with an empty
		/// reason. It then finds the first configured test with the same address. If none matches,
		/// it returns without reporting or resending.
		/// </summary>
		private void handleConnectTestResponse(HttpResponse httpResponse)
		{
			log.Info("<--connectTestResponse-->");

			ConnectTestCallBackData cbData = httpResponse.RespCallbackData as ConnectTestCallBackData;

			if (cbData == null)
			{
				log.Warn("connectTestResponse : RespCallbackData is null.");
				return;
			}

			ConnectTestResultReport reportResult = new ConnectTestResultReport();

			reportResult.sequence = cbData.sequence;
			reportResult.type = mUris.deviceType();
			reportResult.test = new ConnectTestResultReport.testResult[1];

            ConnectTestResultReport.testResult testRst = new ConnectTestResultReport.testResult();
            reportResult.test[0] = testRst;
            reportResult.test[0].addr = cbData.testTarget.addr;
			reportResult.test[0].result = "FAILURE";
			reportResult.test[0].reason = string.Empty;
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			connectionTestInfo testorg = null;
			foreach (var testInfo in mUris.mServerCofig.connectionTest)
			{
				if (testInfo.addr == reportResult.test[0].addr)
				{
					testorg = testInfo;
					break;
				}
			}

			if(testorg == null)
            {
				log.Info("connectTestResponse, can't find test url: " + reportResult.test[0].addr);
				return;
			}

			// Result rules: success with a body equal to the expected result gives OK. Success
			// with any other body, or with no body, gives UNPARSABLE_RESPONSE. NoResponse gives
			// TIMEOUT, and any other status gives UNREACHABLE.
			if (res == RestAPIResults.Success && httpResponse != null)
			{
				if (httpResponse.hasData())
				{
					var responsestr = Encoding.UTF8.GetString(httpResponse.Data);
					log.Info("connectTestResponse, responsestr: " + responsestr + ", test.result: " + testorg.test.result);

					// Plain ordinal string equality, so a body that differs only by case or
					// trailing whitespace counts as unparsable.
					if (responsestr == testorg.test.result)
					{
						reportResult.test[0].result = "OK";
					}
					else
					{
						reportResult.test[0].reason = "UNPARSABLE_RESPONSE";
					}
				}
				else
				{
					reportResult.test[0].reason = "UNPARSABLE_RESPONSE";
				}
			}
			else if (res == RestAPIResults.NoResponse)
			{
				reportResult.test[0].reason = "TIMEOUT";
			}
			else
			{
				reportResult.test[0].reason = "UNREACHABLE";
			}

			// A report is sent once the probe succeeds or the retry budget is spent. Resetting
			// accessoriesParse to null on the config entry lets the next connectTestRun start that
			// test again and re-read its accessories.
			if(reportResult.test[0].result == "OK" || cbData.testTarget.accessoriesParse.retry_count <= 0)
			{
				ConnectTestReportCallBackData cbReportData = new ConnectTestReportCallBackData();

				cbReportData.reportResult = reportResult;
				cbReportData.retry = 0;

				sendConnectTestReport(cbReportData);
				testorg.accessoriesParse = null;	
			}
			else if(cbData.testTarget.accessoriesParse.retry_count > 0 && reportResult.test[0].result != "OK")
			{
				// Resends with the same callback data, so the retry keeps its original sequence
				// and the budget already decremented in connectTestStart.
				connectTestStart(cbData);
			}
		}

		/// <summary>
		/// PUTs the report as JSON to the report URL. The callback data carries both the report and
		/// its retry counter, so the handler can resend the very same object.
		/// </summary>
		private void sendConnectTestReport(ConnectTestReportCallBackData reportResultData)
		{
			log.Info("reportResult, test url: " + reportResultData.reportResult.test[0].addr + ", result: " + reportResultData.reportResult.test[0].result);

			Uri uri = mUris.getConnectTestReportUrl();

			HttpPut request = new HttpPut(uri);

			log.Info("sendConnectTestReportUrl" + uri?.ToString());

			request.RespCallbackData = reportResultData;
			request.setData(JsonUtil.toJson(reportResultData.reportResult));

			HttpConnector.postExecute(request, handleConnectTestReportResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Success goes straight to mCallbacks. On any other status the report is resent while
		/// retry is at most 3. Since retry starts at 0, that allows up to four resends, five PUTs
		/// in all, before the final status is forwarded.
		/// </summary>
		private void handleConnectTestReportResponse(HttpResponse httpResponse)
		{
			if (httpResponse == null || !(httpResponse.RespCallbackData is ConnectTestReportCallBackData))
			{
				log.Warn("handleConnectTestReportResponse : httpResponse or RespCallbackData is null.");
				return;
			}
			
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			log.Info("<--handleConnectTestReportResponse, result: " + res.ToString() + " -->");

			if (res != RestAPIResults.Success)
			{
				ConnectTestReportCallBackData cbData = httpResponse.RespCallbackData as ConnectTestReportCallBackData;
				log.Info("<--handleConnectTestReportResponse, Code : " + httpResponse.Code +", retry: "+ cbData.retry + " -->");

				/**
				 *status Code 409 means this client should send test result with seqenguce as 0; 
				 */
				if (cbData.retry <= 3)
				{
					if (httpResponse.Code == 409)
					{
						// The shared counter is reset here too, so the next connectTestRun also
						// begins from sequence 0, not only this resent report.
						mConnectTestSeq = 0;
						cbData.reportResult.sequence = 0;
					}
					cbData.retry++;

					sendConnectTestReport(cbData);
					return;
				}
			}
			
			mCallbacks.onRestReportConnectionTestResponse(res);
		}

		/// <summary>
		/// Fetches the account number as a plain-text body.
		/// </summary>
		public void getNemoNumber()
		{
			log.Info("<--get nemo number-->");

			Uri uri = mUris.getNemoNumber();

			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleNemoNumberResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// On success the body must be a bare decimal integer, because int.Parse throws on anything
		/// else; it is stored both as the numeric userid and as the string provision id. On failure
		/// or an empty body, the callback receives an empty string.
		/// </summary>
		private void handleNemoNumberResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			
			string id = string.Empty;
			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				id = Encoding.UTF8.GetString(httpResponse.Data);
				mUris.userid = int.Parse(id);
				mProvision.id = id;
			}

			mCallbacks.onRestNemoNumberChanged(id, res);
		}

		public void getDeviceList()
		{
			log.Info("<--get device list-->");

			Uri uri = mUris.getDevicesList();
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleDeviceListResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// The callback gets a null list when the request fails or the body is empty.
		/// </summary>
		private void handleDeviceListResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			List<UserDevice> userDeviceList = null;
			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);

				userDeviceList = (List<UserDevice>)JsonUtil.toObject(buf, typeof(List<UserDevice>));
			}

			mCallbacks.onRestUserDeviceListChanged(userDeviceList, res);
		}

		/// <summary>
		/// Shares handleCallUrlInfo, so this result reaches mCallbacks tagged NORMAL, the same as
		/// getCallUrlInfo.
		/// </summary>
		public void getUserIdCallUrlInfo(String userId)
        {
			log.Info("<--getUserIdCallUrlInfo--> userId :" + userId);

			Uri uri = mUris.getCallUriInfoWithUserId(userId);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCallUrlInfo
										, 3
										, null
										, true
										);
		}

		public void getShareConferenceInfo(String mConferenceNumber)
		{
			log.Info("<--getShareConferenceInfo--> ConferenceNumber :" + mConferenceNumber);

			Uri uri = mUris.getShareConference(mConferenceNumber);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleShareConferenceInfo
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Both branches query the same URL and differ only in how the result is tagged: NORMAL for
		/// a conference replace and INCOMING otherwise.
		/// </summary>
		public void getIncomingCallUrlInfo(string callUrl, bool isConfReplace)
		{
			log.Info("<--getIncomingCallUrlInfo--> callUrl :" + callUrl);

			Uri uri = mUris.getIncomingCallUriInfo(callUrl);
			HttpGet request = new HttpGet(uri);

			if (isConfReplace)
				HttpConnector.postExecute(request, handleReplaceIncomingCallUrlInfo
										, 3
										, null
										, true
										);
			else
				HttpConnector.postExecute(request, handleIncomingCallUrlInfo
										, 3
										, null
										, true
										);
		}
		/// <summary>
		/// Uses the same URL builder as getIncomingCallUrlInfo but reports through its own
		/// onRestMeetingUserUrlInfo callback.
		/// </summary>
		public void getMeetingUserUrlInfo(string callUrl)
		{
			log.Info("<--getMeetingUserUrlInfo--> callUrl :" + callUrl);

			Uri uri = mUris.getIncomingCallUriInfo(callUrl);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleMeetingUserUrlInfo
										, 3
										, null
										, true
										);
		}

		private void handleMeetingUserUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			CallUrlInfoResponse callUrlInfo = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleMeetingUserUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));

				callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
			}

			mCallbacks.onRestMeetingUserUrlInfo(callUrlInfo, res);
		}

		/// <summary>
		/// Reached only for conference replacement; it tags the result NORMAL rather than INCOMING.
		/// </summary>
		private void handleReplaceIncomingCallUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			CallUrlInfoResponse callUrlInfo = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleReplaceIncomingCallUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));

				callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
			}

			mCallbacks.onRestCallUrlInfo(CallInfoType.NORMAL, callUrlInfo, res);
		}


		private void handleIncomingCallUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			CallUrlInfoResponse callUrlInfo = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleIncomingCallUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));

				callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
			}

			mCallbacks.onRestCallUrlInfo(CallInfoType.INCOMING, callUrlInfo, res);
		}

		/// <summary>
		/// Percent-encodes the number using its GB2312 bytes before it goes into the URI. A space
		/// becomes "+", and each non-ASCII character becomes its GB2312 byte escapes.
		/// </summary>
		public void getCallUrlInfo(string number)
		{
			string enCodeNumber = System.Web.HttpUtility.UrlEncode(number, System.Text.Encoding.GetEncoding("GB2312"));

			log.Info("getCallUrlInfo <--get call url info --> number :" + LogUtil.Base64Log(number) + ", encodeNumber:" + LogUtil.Base64Log(enCodeNumber));

			Uri uri = mUris.getCallUriInfo(enCodeNumber, string.Empty);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCallUrlInfo
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Encodes the number the same way as getCallUrlInfo but builds the URL with
		/// getSDKCallUriInfo. It shares the NORMAL-tagged handler.
		/// </summary>
		public void sdkGetCallUrlInfo(string number)
		{
			string enCodeNumber = System.Web.HttpUtility.UrlEncode(number, System.Text.Encoding.GetEncoding("GB2312"));

			log.Info("sdkGetCallUrlInfo <--get call url info --> number :" + LogUtil.Base64Log(number) + ", encodeNumber:" + LogUtil.Base64Log(enCodeNumber));

			Uri uri = mUris.getSDKCallUriInfo(enCodeNumber, string.Empty);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCallUrlInfo
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Common handler for the number, user-id and SDK lookups. The parsed object is null on
		/// failure or an empty body.
		/// </summary>
		private void handleCallUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			CallUrlInfoResponse callUrlInfo = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleCallUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));

				callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
			}

			mCallbacks.onRestCallUrlInfo(CallInfoType.NORMAL, callUrlInfo, res);
		}

		/// <summary>
		/// Unlike getCallUrlInfo, the number is passed to the URI builder without GB2312 URL
		/// encoding. The result is tagged PAIRQUERY.
		/// </summary>
		public void getCallUrlInfoFromPairDev(string number)
		{
			log.Info("<--get call url info from pair dev--> number :" + LogUtil.Base64Log(number));

			Uri uri = mUris.getCallUriInfo(number, string.Empty);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCallUrlInfoFromPairDev
										, 3
										, null
										, true
										);
		}

		private void handleCallUrlInfoFromPairDev(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			CallUrlInfoResponse callUrlInfo = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("<--get call url info from pair dev--> buf :" + LogUtil.Base64Log(buf));

				callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
			}

			mCallbacks.onRestCallUrlInfo(CallInfoType.PAIRQUERY, callUrlInfo, res);
		}

		/// <summary>
		/// The callback receives only the parsed object, which is null on failure or an empty body,
		/// and not the status. The body is logged as plain text here, while the other handlers wrap
		/// it in Base64Log.
		/// </summary>
		private void handleShareConferenceInfo(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			ShareConferenceInfoResponse shareConferenceInfo = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("<--get shareConference info --> buf :" + buf);

				shareConferenceInfo = (ShareConferenceInfoResponse)JsonUtil.toObject(buf, typeof(ShareConferenceInfoResponse));
			}

			mCallbacks.onRestShareConferenceInfo(shareConferenceInfo);
		}

		/// <summary>
		/// The body sends scheduledEventId instead of passwd only when the event id is non-empty
		/// and the password is non-null and empty. A null password makes the lifted comparison
		/// false. For example, ("123", "", "ev1") sends {"number":"123","scheduledEventId":"ev1"},
		/// while ("123", null, "ev1") sends {"number":"123","passwd":""}.
		/// </summary>
		public void validateCalleePassword(string number, string password, string scheduledEventId = null)
		{
			log.Info("<--validate callee password-->, number=" + number+",scheduledEventId="+scheduledEventId);

			Uri uri = mUris.getValidatePwd();
			string requestBody = string.Empty;

			if (!string.IsNullOrEmpty(scheduledEventId) && password?.Length < 1)
			{
				requestBody = JsonConvert.SerializeObject(new
				{
					number = number ?? "",
					scheduledEventId = scheduledEventId ?? ""
				});
			}
			else
			{
				requestBody = JsonConvert.SerializeObject(new { number = number ?? "", passwd = password ?? "" });
			}

			HttpRequest request = new HttpPut(uri);
			request.setData(requestBody);

			HttpConnector.postExecute(request, handleValidatePWResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Forwards only the status code result; the body is not read.
		/// </summary>
		private void handleValidatePWResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			mCallbacks.onRestValidatePasswordResult(res);
		}

		public void getCloudMeetingShareCnt()
		{
		}

		/// <summary>
		/// Either branch passes uid through unchanged, so the default -1 reaches
		/// getCloudMettingRoomsList as is.
		/// </summary>
		public void getCloudMeetingList(int uid = -1)
		{
			log.Info("<--get cloud meeting list-->");

			Uri uri;
			if (uid == -1)
			{
				uri = mUris.getCloudMettingRoomsList(-1);
			}
			else
			{
				uri = mUris.getCloudMettingRoomsList(uid);
			}
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCloudMeetingList
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// The list is null when the request fails or the body is empty.
		/// </summary>
		private void handleCloudMeetingList(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			List<CloudMeetingRoom> myCloudMeetingList = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleCloudMeetingList:" + LogUtil.Base64Log(buf));

				myCloudMeetingList = (List<CloudMeetingRoom>)JsonUtil.toObject(buf, typeof(List<CloudMeetingRoom>));
			}

			mCallbacks.onRestCloudMeetingListChanged(myCloudMeetingList, res);
		}

		public void getCloudMeetingConfig(string cloudMeetingNumber)
		{
			log.Info("<--get cloud meeting config--> cloudMeetingNumber: " + cloudMeetingNumber);

			Uri uri = mUris.getCloudMettingRoomConfig(cloudMeetingNumber);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCloudMeetingConfigResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// The config is null when the request fails or the body is empty.
		/// </summary>
		private void handleCloudMeetingConfigResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			CloudMeetingRoom cloudMeetingConfig = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("<--get cloud meeting config --> buf :" + LogUtil.Base64Log(buf));

				cloudMeetingConfig = (CloudMeetingRoom)JsonUtil.toObject(buf, typeof(CloudMeetingRoom));
			}

			mCallbacks.onRestCloudMeetingConfigResult(cloudMeetingConfig, res);
		}


		public void getErrorCodePath()
		{
			log.Info("<--get ErrorCode Path-->");

			Uri uri = mUris.getErrorCodeUrl();
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleErroCodePathResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Nothing is sent to mCallbacks. Only a successful, parsable response triggers the
		/// download of the error-code file from the returned link and version through the ErrorCode
		/// singleton.
		/// </summary>
		private void handleErroCodePathResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleErroCodePathResponse Data:" + LogUtil.Base64Log(buf));

				ErrorCodeResource responseData = (ErrorCodeResource)JsonUtil.toObject(buf, typeof(ErrorCodeResource));

				if (responseData != null)
					ErrorCode.GetInstance().DownloadErrorCodeFile(responseData.link, responseData.version);

			}
		}

		public void getCircleOfNemo(string nemoId)
		{
			log.Info("<--get circle--> nemo id: " + nemoId);

			Uri uri = mUris.getCircleOfNemo(nemoId);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleCirCleNemoResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// Only the status is logged. The parsed ServerConfigResponse is not stored or forwarded.
		/// </summary>
		private void handleCirCleNemoResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				ServerConfigResponse responseData = (ServerConfigResponse)JsonUtil.toObject(buf, typeof(ServerConfigResponse));
			}
			log.Info("handleCirCleNemoResponse res: " + res.ToString());
		}
		/// <summary>
		/// The version query combines the given platform with this room's serial number
		/// mNemoRoomSn.
		/// </summary>
		public void getLatestVersion(string platform)
		{
			log.Info("<--get lastest version-->");

			Uri uri = mUris.getVersion(platform, mNemoRoomSn);
			HttpGet request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleSWVersionResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// The version object is null when the request fails or the body is empty.
		/// </summary>
		private void handleSWVersionResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			VersionResponse swVersion = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("handleSWVersionResponse Data:" + LogUtil.Base64Log(buf));

				swVersion = (VersionResponse)JsonUtil.toObject(buf, typeof(VersionResponse));
			}

			mCallbacks.onRestUpgradeEvent(swVersion, res);
				
		}

		/// <summary>
		/// POSTs the locally stored contacts version for the current provision id, wrapped as a
		/// one-element JSON array such as "[{...}]".
		/// </summary>
		public void getEnterpriseContacts()
		{
			Uri uri = mUris.getEnterContactUrl();
			HttpRequest request = new HttpPost(uri);

			EnterpriseContactVersion contactver = mDbMgr.getContactsVersion(mProvision.id);

			string body = "[" + JsonUtil.toJson(contactver) + "]";

			request.setData(body);

			log.Info("<--get enterprise contacts--> msgBody: " + body);

			HttpConnector.postExecute(request, handleEntContResponse
										, 3
										, null
										, true
										);
		}

		/// <summary>
		/// The response is null when the request fails or the body is empty.
		/// </summary>
		private void handleEntContResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			EntContResponse response = null;

			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);

				response = (EntContResponse)JsonUtil.toObject(buf, typeof(EntContResponse));
			}

			mCallbacks.onRestEnterpriseContactsResult(response, res);
		}

		/// <summary>
		/// Wipes all stored enterprise contact versions and contact info when the stored version is
		/// missing, has a null or empty userID, has a null enterpriseId, or has vs equal to 0.
		/// </summary>
		private void checkContactVersion()
        {
			EnterpriseContactVersion contactVer = mDbMgr.getContactsVersion(mProvision.id);

			if (contactVer == null ||
				contactVer.userID == null || contactVer.enterpriseId == null || contactVer.userID == string.Empty ||
				contactVer.vs == 0)
			{
				mDbMgr.clearAllEntConVer();
				mDbMgr.clearAllEntConInfo();
			}
		}

	
		public void checkRecordAuth(string conferenceNo)
        {
			log.Info("<--checkRecordAuth--> conferenceNo: " + conferenceNo);
			Uri uri = mUris.getRecordAuthorUrl(conferenceNo);
			HttpRequest request = new HttpGet(uri);

			HttpConnector.postExecute(request, handleRecordAuthResponse, 3, null, true);
		}

		/// <summary>
		/// recordInfo starts as a fresh RecordAuthor, so on failure the callback receives a default
		/// object rather than null.
		/// </summary>
		private void handleRecordAuthResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			log.Info("handleRecordAuthResponse res: " + res.ToString());
			RecordAuthor recordInfo = new RecordAuthor();
			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("<--check Record Auth info --> buf :" + buf);
				recordInfo = (RecordAuthor)JsonUtil.toObject(buf, typeof(RecordAuthor));
			}

			mCallbacks.onRestRecordAuthResult(recordInfo, res);
		}

		/// <summary>
		/// Passes 10 where the other requests in this class pass 3 in the same argument position.
		/// </summary>
		public void checkChargeStorage(string recordingUrl)
		{
			log.Info("<--checkChargeStorage--> recordingUrl: " + recordingUrl);
            Uri uri = mUris.getChargeStorageUrl(recordingUrl);
            HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleChargeStorageResponse, 10, null, true);
		}

		/// <summary>
		/// On success the body is parsed as ChargeStorage. On failure with a body, it is parsed as
		/// an error response; developerMessage is copied into owner and the whole error object is
		/// attached. Otherwise the callback gets a default ChargeStorage.
		/// </summary>
		private void handleChargeStorageResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);

			log.Info("handleChargeStorageResponse res: " + res.ToString());
			ChargeStorage chargeInfo = new ChargeStorage();
			if ((res == RestAPIResults.Success) && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				chargeInfo = (ChargeStorage)JsonUtil.toObject(buf, typeof(ChargeStorage));
				
			}
			else if (res != RestAPIResults.Success && httpResponse != null && httpResponse.hasData())
			{
				var buf = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("get developerMessage data is: " + buf);
				RestAPIExecptionResponse data = (RestAPIExecptionResponse)JsonUtil.toObject(buf, typeof(RestAPIExecptionResponse));
				if (data != null)
				{
					chargeInfo.owner = data.developerMessage;
					chargeInfo.APIExecption = data;
				}
			}
			mCallbacks.onRestChargeStorageResult(chargeInfo, res);
		}


		/// <summary>
		/// PUTs a DisplayNameData holding one DisplayName whose value is the new name. This relies
		/// on DisplayNameData creating its fields list itself.
		/// </summary>
		public void SetDisplayName(string name, bool isManualSet = false)
		{
			log.Info("<--SetDisplayName--> name: " + name);

			Uri uri = mUris.getSetDisplayNameUserprofileUrl();
			HttpRequest request = new HttpPut(uri);

			DisplayNameData nameData = new DisplayNameData();
			DisplayName displayName = new DisplayName();

			displayName.value = name;
			nameData.fields.Add(displayName);

			string body = VellaLix.Utils.Common.JsonUtil.toJson(nameData);

			request.setData(body);

			HttpConnector.postExecute(request, (HttpResponse httpResponse) =>{
				RestAPIResults res = GetRestResponseStatusCode(httpResponse);
				// The callback receives the status and the isManualSet flag before any logging. On
				// failure the response body is decoded only for the log.
				mCallbacks.onRestSaveDisplayName(res, isManualSet);
				log.Info("handlSetDisplayNameResponse res: " + res.ToString());
				if (res != RestAPIResults.Success && httpResponse != null)
				{
					var buf = Encoding.UTF8.GetString(httpResponse.Data);
					log.Info("SetDisplayName error:handlSetDisplayNameResponse data is: " + buf);
				}
				
            }, 3, null, true);
		}

		/// <summary>
		/// POSTs to the hands-up URL with no body.
		/// </summary>
		public void handsUp(string conferenceNo)
		{
			log.Info("<--handsUp--> conferenceNo: " + conferenceNo);
			var uri = mUris.getHandsUpUrl(conferenceNo);
			HttpRequest request = new HttpPost(uri);
			HttpConnector.postExecute(request, handleHandsUpResponse, 3, null, true);
		}

		/// <summary>
		/// Only logs the mapped status; no callback is raised.
		/// </summary>
		private void handleHandsUpResponse(HttpResponse httpResponse)
		{
			RestAPIResults res = GetRestResponseStatusCode(httpResponse);
			log.Info("handleHandsUpResponse res: " + res.ToString());
		}
	}
}
