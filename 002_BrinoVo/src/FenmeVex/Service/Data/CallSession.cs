/*
 * Tracks one call: its SDK call info and index, UI flags, and a removal callback fired by an idle
 * counter. Callers invoke UnhanleTimeCount repeatedly. Once the call has spent 60 counts outside
 * the ringing, inited and answered states, RunRmvCallBack invokes mRmvCallBack once and clears it.
 * The three static flags are shared by every session rather than stored per call.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using WinXYSDK;

namespace FenmeVex.Service.Data
{
    public class CallSession
    {
        private const int UNHANLE_TIMEOUT = 60;
        private static ILog log = LogManager.GetLogger(typeof(CallSession).Name);

        public delegate void OnCallInfoRmvCallBack();

        /* 配对Nemo通话是否被激活 */
        public static bool mIsPairNemoConfActiveCall = false;
        /* 记录呼叫方是否来自天元 */
        public static bool mIsCallerFromBruce = false;
        /* 标志是否执行Caller替换 */
        public static bool mIsRunningCallReplace = false;

        public bool IsUnhandleTimeOut => mTimeCount >= UNHANLE_TIMEOUT;

        public WinXYSDK.CallInfoManaged mCallInfoManaged = null;
        public WinXYSDK.CallStateManaged mPreCallState = WinXYSDK.CallStateManaged.XY_CALL_BEGINNING;
        public int mCallIndex = -1;
        public bool mIsActiveCall = false;
        public bool mIsPopedWindow = false;
        public OnCallInfoRmvCallBack mRmvCallBack = null;
        public bool mIsNemoAddBruce = false;
        public bool mIsAutoAnswer = false;
        public bool mIsConfCall = false;
        public bool mIsCallAnswered = false;
        public CallUrlInfoResponse mIncomingCallUrlInfo = null;
        private int mTimeCount = 0;
        public CallPeerInfo mPeerCallInfo = null;

        public CallSession(WinXYSDK.CallInfoManaged callInfoManaged, int callIndex)
        {
            // This logs the default XY_CALL_BEGINNING, because mPreCallState is replaced with the
            // SDK state only afterwards.
            log.Info(string.Format("new CallSession info:callIndex:{0},mPreCallState:{1}", callIndex, mPreCallState));
            log.Info("new CallSession,info:"+JsonUtil.toJson(callInfoManaged));
            mCallInfoManaged = callInfoManaged;
            mCallIndex = callIndex;
            mPreCallState = callInfoManaged.callState;
        }

        /// <summary>
        /// Counts only while the call is in none of the ringing, inited or answered states, or has
        /// no SDK info. The callback fires on exactly the 60th count, and later counts only keep
        /// IsUnhandleTimeOut true.
        /// </summary>
        public void UnhanleTimeCount()
        {
            if (mCallInfoManaged != null && (mCallInfoManaged.callState == WinXYSDK.CallStateManaged.XY_CALL_RINGING || mCallInfoManaged.callState == WinXYSDK.CallStateManaged.XY_CALL_INITED || mCallInfoManaged.callState == WinXYSDK.CallStateManaged.XY_CALL_ANSWERED))
            {
                return;
            }

            mTimeCount++;
            if (mTimeCount == UNHANLE_TIMEOUT)
            {
                RunRmvCallBack();
            }
        }

        /// <summary>
        /// The field is cleared before the callback runs, so a second call, or a re-entrant one
        /// from inside the callback, does nothing.
        /// </summary>
        public void RunRmvCallBack()
        {
            if (mRmvCallBack != null)
            {
                var tmpCallBack = mRmvCallBack;
                mRmvCallBack = null;
                tmpCallBack();
            }
        }

        /// <summary>
        /// Peer-only sessions keep mCallIndex at -1 and mCallInfoManaged null, so UnhanleTimeCount
        /// always increments for them.
        /// </summary>
        public CallSession(CallPeerInfo peerCallInfo)
        {
            mPeerCallInfo = peerCallInfo;
        }

        /// <summary>
        /// Prefers the SDK remote name, then the peer display name, and otherwise returns an empty
        /// string.
        /// </summary>
        public string CallDisplayName
        {
            get
            {
                if (mCallInfoManaged != null)
                {
                    return mCallInfoManaged.remoteName;
                }
                else if (mPeerCallInfo != null)
                {
                    return mPeerCallInfo.DisplayName;
                }
                return string.Empty;
            }
        }
    }
}
