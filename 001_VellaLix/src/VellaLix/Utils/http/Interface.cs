/*
 * Declares a request contract: a byte payload, plus whether one exists.
 */
namespace VellaLix.Utils.http
{
    interface Request
    {
        byte[] getData();
        bool hasData();
    }
}
