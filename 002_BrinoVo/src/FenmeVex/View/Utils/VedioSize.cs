using FenmeVex.ViewModel;
namespace FenmeVex.View.Utils
{
    /// <summary>
    /// Members run from highest to lowest resolution: P1080 is 0 and P180 is 3.
    /// </summary>
    public enum VedioSize
    {
        /// <summary>
        /// 1080P
        /// </summary>
        P1080,  
        /// <summary>
        /// 720P
        /// </summary>
        P720,   
        /// <summary>
        /// 360P
        /// </summary>
        P360,   
        /// <summary>
        /// 180P
        /// </summary>
        P180   
    }
}
