/*
 * Holds a face-detect display flag and forwards a request for an enterprise's face-detect ability
 * to the Nemo service. No result is returned to the caller.
 */
namespace FenmeVex.Service
{
    using log4net;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Timers;

    /// <summary>
    /// AI增强服务
    /// </summary>
    class FaceDetectService
    {
        private static readonly Lazy<FaceDetectService> Lazy = new Lazy<FaceDetectService>(() => new FaceDetectService());
        private static readonly ILog Log = LogManager.GetLogger("AiService");

        public static FaceDetectService GetService()
        {
            return FaceDetectService.Lazy.Value;
        }

        private FaceDetectService()
        {
        }
        public bool ShowFaceDetect { get; set; }

        public void RestGetFaceDetectAbility(string userProfileEnterpriseId)
        {
            // This call has no ?. guard, so a missing service throws NullReferenceException.
            VellaLix.Service.NemoServiceFactory.getNemoService().restGetFaceDetectAbility(userProfileEnterpriseId);
        }
       
    }
}
