/*
 * Provides a singleton that relays a capability-changed signal to subscribers through an Rx
 * Subject, plus a small holder for one forced-layout target. UpdatePidDevCapability pushes a null
 * item to whoever is subscribed at that moment. ForcedLayoutElement is filled by Set, reset by
 * Clear and checked by IsValid.
 */
namespace FenmeVex.Service
{
	using log4net;
	using FenmeVex.Util;
	using System;
    using System.Collections.Concurrent;
    using System.Reactive.Subjects;
    using WinXYSDK;
	public class FECCService
	{
		private static readonly ILog Log = LogManager.GetLogger("FECCService");

		private static readonly Lazy<FECCService> Lazy = new Lazy<FECCService>(() => new FECCService());

        /// <summary>
        /// A plain Subject keeps no past items, so subscribers added later see only later signals.
        /// </summary>
        private readonly Subject<object> PidDevCapabilitySubj = new Subject<object>();

        public static FECCService GetService()
		{
			return FECCService.Lazy.Value;
		}

        private FECCService()
        {

        }

        #region UPDATE EVENT FOR PIDDEVCAP FROM UC SDK

        public void UpdatePidDevCapability()
        {
            PidDevCapabilitySubj.OnNext(null);
        }

        /// <summary>
        /// Dispose the returned handle to stop receiving. The item passed to OnNext is always null,
        /// since only UpdatePidDevCapability pushes to this subject.
        /// </summary>
        public IDisposable SubscribePidDevCapabilityEvent(Action<object> OnNext)
        {
            return PidDevCapabilitySubj.Subscribe(OnNext);
        }

        #endregion
    }

	public class ForcedLayoutElement
    {
        public static readonly string SELF_URL = "localpreview@self";

        private uint mSessionId = 0;

        private AVSessionTypeManaged mSessionType = default(AVSessionTypeManaged);

        private uint mForcedCap = 0;

        private string mCalluri = string.Empty;

		public uint SessionId
		{
			get
			{
				return this.mSessionId;
			}
		}

		public AVSessionTypeManaged SessionType
		{
			get
			{
				return this.mSessionType;
			}
		}

		public uint ForcedCap
		{
			get
			{
				return this.mForcedCap;
			}
		}

		public string CallUri
		{
			get
			{
				return this.mCalluri;
			}
		}
		public bool IsVideoMute { get; set; } = false;

		/// <summary>
		/// Replaces every field at once; feccOri is stored as ForcedCap.
		/// </summary>
		public void Set(uint sessionId, AVSessionTypeManaged sessionType, string callUri, uint feccOri, bool isVideoMute)
        {
            this.mSessionId = sessionId;
            this.mSessionType = sessionType;
            this.mCalluri = callUri;
            this.mForcedCap = feccOri;
			this.IsVideoMute = isVideoMute;
		}

        public void Clear()
        {
            this.mSessionId = 0;
            this.mSessionType = default(AVSessionTypeManaged);
            this.mCalluri = string.Empty;
            this.mForcedCap = 0;
			this.IsVideoMute = false;
		}

        /// <summary>
        /// Returns false after Clear because the call URI is then empty. After Set with a non-empty
        /// URI it returns true.
        /// </summary>
        public bool IsValid()
        {
            return this.mSessionId >= 0 && !string.IsNullOrEmpty(this.mCalluri);
        }
    }
}
