/*
 * Enums for video resolution steps numbered 0 to 5, AI layout modes and face-display modes, where
 * DISABLE aliases NONE and Badge and Text alias the upper-case members.
 */
namespace FenmeVex.Service
{
    public enum VideoResolution
    {
        P90 = 0,
        P180 = 1,
        P360 = 2,
        P720 = 3,
        P1080 = 4,
        P2160 = 5
    }

    public enum AiLayoutMode
    {
        NONE,
        LOCAL,
        GALLARY,
        LECTURE,
        DISABLE = NONE
    }

    //人脸显示模式
    public enum FaceInfoDisplayMode
    {
        BADGE,
        SCAN,
        Badge = BADGE,
        Text = SCAN,
    }
}
