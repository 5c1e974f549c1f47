/*
 * Holds call statistics split into the people stream and the content stream. Each stream has its
 * own audio and video arrays for receiving and for sending, while network figures and encryption
 * details sit beside them. The nested classes only carry values. Every array and object reference
 * starts as null, so a reader must check each level before it walks down to codec or bitrate
 * values.
 */
using System;

namespace VellaLix.Service.Types
{
    public class StatisticsInfo
    {
        /// <summary>
        /// people and content share the MediaInfo shape, so code that summarises one stream also
        /// works for the other.
        /// </summary>
        public MediaInfo people;
        public MediaInfo content;
        public NetworkInfo networkInfo;
        public EncryptType encryptType;
        /// <summary>
        /// This string sits next to the EncryptType object, and each is set on its own.
        /// </summary>
        public String encrypt;

        public class VideoRxInfo
        {
            public String codecType;
            public String disName;
            public int actBw;
            public int frameRate;
            public String resolution;
            public String participantId;
        }

        public class VideoTxInfo
        {
            public String codecType;
            public int actBw;
            public int frameRate;
            public String resolution;
        }

        public class AudioInfo
        {
            public String codecType;
            public String disName;
            public int actBw;
        }

        public class MediaInfo
        {
            public AudioInfo[] audioRxInfo;
            public AudioInfo[] audioTxInfo;

            public VideoRxInfo[] videoRxInfo;
            public VideoTxInfo[] videoTxInfo;

        }

        public class NetworkInfo
        {
            public int rtt;
            public int rxDetectBw;
            public int rxJitter;
            public int rxLost;
            public int txDetectBw;
            public int txJitter;
            public int txLost;
        }

        public class EncryptType
        {
            public String pAEncrypt;
            public String pVEncrypt;
            public String cAEncrypt;
            public String cVEncrypt;
        }

    }
}
