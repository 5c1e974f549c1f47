/*
 * Turns raw whiteboard WebSocket JSON into typed values. ParseCommandType reads only the command
 * type, so the caller can choose a handler. ConverterToStartOrStopData deserializes a START_STOP
 * message and returns null when nothing is parsed.
 */
using VellaLix.Utils.Common;
namespace VellaLix.Module.WebSocket
{
    public class WhiteboardJsonDataHelper
    {
        // 解析json所对应的的命令类型
        public static WhiteboardCommandType ParseCommandType(string jsonStr)
        {
            WhiteboardCommandType commandtype = WhiteboardCommandType.UNKNOWN;
            object jsonObj = JsonUtil.toObject(jsonStr, typeof(CommandTypeMetaData));
            if (jsonObj != null)
            {
                CommandTypeMetaData metaData = jsonObj as CommandTypeMetaData;
                // The numeric type must match a declared enum member. A type number the enum does
                // not define stays UNKNOWN, which the message switch ignores.
                if (metaData!=null && System.Enum.IsDefined(typeof(WhiteboardCommandType), (int)(metaData.type)))
                {
                    commandtype = (WhiteboardCommandType)System.Enum.ToObject(typeof(WhiteboardCommandType), metaData.type);
                }
            }           

            return commandtype;
        }

        // Json数据转换为STRAT_STOP类型的数据
        public static StartOrStopData ConverterToStartOrStopData(string jsonStr)
        {
            StartOrStopData startOrStopData = null;

            object jsonObj = JsonUtil.toObject(jsonStr, typeof(StartOrStopData));
            if (jsonObj != null)
            {
                startOrStopData = jsonObj as StartOrStopData;      
            }

            return startOrStopData;
        }

       
    }
}
