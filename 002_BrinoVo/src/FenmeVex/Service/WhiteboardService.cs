/*
 * Lazily created singleton that passes whiteboard and annotation commands for a call index, plus
 * the whiteboard URL prefix, straight to the Nemo service object. Unlike VideoService, these
 * methods dereference the factory result directly, so a null result throws NullReferenceException.
 * The three bool properties are only stored here, and nothing in this class reads them.
 */
using System;
using log4net;
using VellaLix.Service;

namespace FenmeVex.Service
{
    public class WhiteboardService
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger("WhiteboardService");
        /// <summary>
        /// Lazy&lt;T&gt; defers construction until the first GetService call and shares one
        /// instance afterwards.
        /// </summary>
        private static readonly Lazy<WhiteboardService> Lazy = new Lazy<WhiteboardService>(() => new WhiteboardService());

        public bool WhiteboardOpenBySelf { get; set; } = false;
        public bool WhiteboardCloseBySelf { get; set; } = false;
        public bool IsWhiteBoardAnnotationEnabled { get; set; } = true;

        #endregion

        #region Constructors

        private WhiteboardService()
        {
            
        }

        #endregion

        #region Methods

        public static WhiteboardService GetService()
        {
            return Lazy.Value;
        }

        public void StartWhiteboard(int callIndex,string data)
        {
            NemoServiceFactory.getNemoService().startWhiteboard(callIndex,data);
        }
        
        public void StopWhiteboard(int callIndex)
        {
            NemoServiceFactory.getNemoService().stopWhiteboard(callIndex);
        }

        public void StartAnnotation(int callIndex)
        {
            NemoServiceFactory.getNemoService().startAnnotation(callIndex);
        }

        public void SetWhiteBordUrlPrefix(string whiteBoardConfig)
        {
            NemoServiceFactory.getNemoService().setWhiteBordUrlPrefix(whiteBoardConfig);
        }

        #endregion
    }
}
