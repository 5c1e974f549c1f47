/*
 * Converts objects to and from JSON with two serializers: Newtonsoft for general types, and
 * DataContractJsonSerializer in toJson2 and toObject2, which follows data-contract attributes.
 * Every method except toJson catches failures, logs them and returns a fallback value (default(T),
 * null or an empty string), so callers cannot tell a failure from a genuine null result.
 */
namespace VellaLix.Utils.Common
{
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using System.Runtime.Serialization.Json;
    using System.Text;

    public class JsonUtil
    {
        static log4net.ILog mLogger = log4net.LogManager.GetLogger("JsonUtil");

        public static string toJson(Object obj)
        {
            // Unlike the other methods, this one does not catch serialization exceptions.
            return JsonConvert.SerializeObject(obj);
        }

        public static T toObject<T>(String text)
        {
            try
            {
                // NullValueHandling.Ignore skips JSON nulls, so those members keep the values the
                // constructor gave them.
                return (T)JsonConvert.DeserializeObject(text, typeof(T), new JsonSerializerSettings {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception e)
            {
                // Failures are logged at Debug only, and default(T) is returned: null for
                // reference types, or 0 or false for value types.
                mLogger.Debug(e.StackTrace);
                mLogger.Debug("JsonConvert Text:" + text + ",type:" + typeof(T)?.Name);
            }
            return default(T);
        }

        public static T toAnonymousObject<T>(string text, T anonymouseObj)
        {
            try
            {
                // The template object only supplies the anonymous type's shape; its values are not
                // used as defaults.
                return JsonConvert.DeserializeAnonymousType(text, anonymouseObj, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                mLogger.Debug("toAnonymousObject Text:" + text + ",type:" + typeof(T)?.Name);
            }
            return default(T);
        }

        public static Object toObject(String text, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(text, type, new JsonSerializerSettings {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
                // This overload logs the failing text at Error level and returns null.
                mLogger.Error("JsonConvert Text:" + text + ",type:" + type?.Name);
            }

            return null;
        }

        public static String toJson2(Object obj)
        {
            String text = "";
            try
            {
                // A null obj makes GetType throw; that exception is caught here, and an empty
                // string is returned.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, obj);
                    // The serializer writes UTF-8 bytes, which are decoded here to a string.
                    text = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception e)
            {

                mLogger.Debug(e.StackTrace);
            }
            return text;
        }

        public static Object toObject2(String text, Type type)
        {
            Object result = null;
            try
            {
                // Parse failures are caught and return null; this includes null text, because
                // GetBytes throws inside the try.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(type);
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    result = serializer.ReadObject(stream);
                }
            }

            catch (Exception e)
            {
                mLogger.Debug(e.StackTrace);
            }
            return result;
        }
    }
}
