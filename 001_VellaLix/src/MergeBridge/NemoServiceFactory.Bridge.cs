// Temporary bridge for the REST branch only, until the engine facade (INemoService,
// NemoServiceFactory, NemoServiceImpl) is in the build: DbOperation.cs (DBAutoRecallInfo.Reset)
// asks the factory for the engine to store the recall info. No engine exists on this branch, so
// getNemoService() has none to give. VellaLix.csproj compiles this file only while
// src/VellaLix/Service/INemoService.cs does not exist; at the merge it drops out by itself.
using VellaLix.Service.Types;

namespace VellaLix.Service
{
    public interface INemoService
    {
        void dbUpdateAutoRecallInfo(DBAutoRecallInfo info);
    }

    public class NemoServiceFactory
    {
        public static INemoService getNemoService()
        {
            return null;
        }
    }
}
