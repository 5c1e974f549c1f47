/*
 * Routes a numeric level and tag to the log4net logger named by the tag: 0 is error, 1 warn, 2
 * info and 3 debug, and any other level is dropped without logging.
 */
namespace VellaLix.Utils.Common
{
    public class SdkLog
    {
        public static void log(int level, string tag, string text)
        {
            var logger = log4net.LogManager.GetLogger(tag);
            switch (level)
            {
                case 3: // debug
                    logger.Debug(text);
                    break;
                case 2: // info
                    logger.Info(text);
                    break;
                case 1: // warn
                    logger.Warn(text);
                    break;
                case 0: // error
                    logger.Error(text);
                    break;


                default:
                    break;
            }
        }
    }
}
