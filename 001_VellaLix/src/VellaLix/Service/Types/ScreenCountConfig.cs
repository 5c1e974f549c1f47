/*
 * Holds the screen count for a display setup, starting at 1.
 */
namespace VellaLix.Service.Types
{
    public class ScreenCountCofig
    {
        public int screenNum = 1;
    }
}
