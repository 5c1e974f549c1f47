/*
 * Generic holder exposing one public field for a result of any type.
 */
namespace VellaLix.Utils.Common
{
    public class ResultWrapper<ResultT>
    {
        public ResultT result;
    }
}
