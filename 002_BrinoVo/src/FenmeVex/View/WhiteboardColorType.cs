/*
 * Whiteboard palette: four colours, each with a light variant, plus white.
 */
namespace FenmeVex.View
{
    public enum WhiteboardColorType
    {
        Yellow,
        LightYellow,
        Black,
        LightBlack,
        Blue,
        LightBlue,
        Red,
        LightRed,
        White
    }
}
