// Temporary bridge for the REST branch only, until the engine facade (INemoService,
// NemoServiceFactory, NemoServiceImpl) is in the build: DbOperation.cs (DBAutoRecallInfo.Reset)
// asks the factory for the engine to store the recall info, NotificationMgr.cs to set the audio DRC gain
// a push message asks for. No engine exists on this branch, so
// getNemoService() has none to give. VellaLix.csproj compiles this file only while
// src/VellaLix/Service/INemoService.cs does not exist; at the merge it drops out by itself.
using VellaLix.Service.Types;

namespace VellaLix.Service
{
    public interface INemoService
    {
        void dbUpdateAutoRecallInfo(DBAutoRecallInfo info);
        void setAudioInDRCParam(int gain);
    }

    public class NemoServiceFactory
    {
        public static INemoService getNemoService()
        {
            return null;
        }
    }
}
