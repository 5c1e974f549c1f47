/*
 * Keeps one process-wide INemoService: createNemoService builds a NemoServiceImpl and stores it,
 * and getNemoService returns it until that instance reports shutdown.
 */
using VellaLix.Service.Types;

namespace VellaLix.Service {
    public class NemoServiceFactory
    {
        private static INemoService gNemoService;

        /// <summary>
        /// Each call overwrites the stored instance; the defaults are maxRecvVideoStreams 0,
        /// useHwCodec true and forceBaseRender false.
        /// </summary>
        public static INemoService createNemoService(INemoServiceObserver nemoObServer, string appDataPath, bool bDevEnv, WinDeviceType deviceType, int maxRecvVideoStreams = 0, bool useHwCodec = true, bool forceBaseRender = false)
        {
            gNemoService = new NemoServiceImpl(nemoObServer, appDataPath, bDevEnv, deviceType, maxRecvVideoStreams, useHwCodec, forceBaseRender);
            return gNemoService; 
        }   

        public static INemoService getNemoService()
        {
            // Returns null before any create call and after shutdown; a stored object that is not
            // a NemoServiceImpl makes the as-cast yield null, so the comparison is false and the
            // object is returned.
            if ((gNemoService as NemoServiceImpl)?.IsShutdown == true)
                return null;
            return gNemoService;
        }
    }
}
