/*
 * Runs a shared whiteboard window in which local ink strokes are sent to a drawing service in
 * normalized coordinates, and strokes received from the server are drawn or erased on the same ink
 * canvas. Mouse handlers buffer points into batches of four. The first batch of a stroke goes out
 * as a start carrying color and width, later batches as continuations, and the button release as
 * the final continuation. While the toolbar is paused, the same messages are queued as DrawData
 * entries and replayed in order by SetPauseState. Server lines are keyed by sender id plus
 * sequence number, and their drawing attributes are remembered per key, so later point batches of
 * the same line extend one stroke.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using VellaLix.Module.WebSocket;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for WhiteboardWindow.xaml
    /// </summary>
    public partial class WhiteboardWindow : UICommons.Base.OWindow
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WhiteboardWindow).Name);
        /// <summary>
        /// Widths in device-independent units for the eraser tip, the pencil and the highlighter.
        /// They are applied to DefaultDrawingAttributes, whose width is also sent with each
        /// startDrawing.
        /// </summary>
        private const int ERASER_WIDTH = 25;
        private const int PENCIL_WIDTH = 2;
        private const int HIGHLIGHTER_WIDTH = 15;
        /// <summary>
        /// Size of the normalized coordinate space: a point on either axis is mapped to 0..RATIO
        /// regardless of the canvas size, so peers with different canvas sizes share positions.
        /// </summary>
        private const double RATIO = 1000d;
        /// <summary>
        /// Created in the Loaded handler. Until then it is null, and both IsAnnotationEnabled and
        /// SetAnnotationEnabled return early.
        /// </summary>
        private WhiteboardToolbar mToolbar = null;
        private StopShareToolbar mStopShareToolbar = null;
        /// <summary>
        /// Setting this before the toolbar exists is dropped entirely, and the stored value is not
        /// updated. After Loaded, setting it re-wires or detaches the canvas mouse handlers through
        /// SetAnnotationEnabled.
        /// </summary>
        public bool IsAnnotationEnabled
        {
            get
            {
                return isAnnotationEnabled;
            }
            set
            {
                if (mToolbar == null) return;
                isAnnotationEnabled = value;
                SetAnnotationEnabled(isAnnotationEnabled);
            }
        }
        /// <summary>
        /// Key under which server-drawn strokes store their line id as stroke property data. It
        /// lets later batches find the matching stroke to extend.
        /// </summary>
        private Guid mlinePropertyid = new Guid("10B8A7E4-AE32-40D6-82A2-6B8DFD3FEC27");
        /// <summary>
        /// Points of the current local stroke in ratio space that have not been sent yet. It is
        /// flushed whenever it reaches four points and once more on button release.
        /// </summary>
        private List<Point> mDrawingPointList = new List<Point>();
        /// <summary>
        /// Set to true once the user has drawn locally, so that server echoes carrying this
        /// client's own uid are skipped instead of being drawn twice. Only Reset sets it back to
        /// false.
        /// </summary>
        private bool mIgnoreSelfLineFromServer = false;
        /// <summary>
        /// True after startDrawing has gone out for the current stroke, so later batches go out as
        /// continueDrawing. It is cleared on button release and when a stroke is collected.
        /// </summary>
        private bool mIsFirstAlreadySend = false;
        /// <summary>
        /// Cleared on button press and set once a start message has been sent from the move
        /// handler. The release handler reads it to decide whether it still has to emit a start for
        /// a short stroke.
        /// </summary>
        private bool mIsStartSentThisStroke = false;
        /// <summary>
        /// Maps a server line id ("uid&amp;seq=N") to the color and width announced for that line.
        /// Later point batches of the same line, which carry no color or width, are drawn with
        /// these attributes.
        /// </summary>
        private Dictionary<string, DrawingAttributes> mlineDrawingAttributeDict = new Dictionary<string, DrawingAttributes>();
        /// <summary>
        /// Stored by SetResolution together with the server height; only the aspect ratio of the
        /// pair affects the canvas size.
        /// </summary>
        private int mWidthFromServer;
        private int mHeightFromServer;
        /// <summary>
        /// Fixed palette shared by both directions of color conversion: canvas Color to wire RGBA
        /// string and back. The White entry also marks erasing on the wire.
        /// </summary>
        private Dictionary<WhiteboardColorType, WhiteboardColorData> mColorDictionary = new Dictionary<WhiteboardColorType, WhiteboardColorData>();
        /// <summary>
        /// Invoked with true whenever the window returns to the Normal state.
        /// </summary>
        public Action<bool> BActiveUCToolBarChanged = null;
        /// <summary>
        /// True between a left button press inside the canvas and the release. The move handler
        /// ignores movement outside that span.
        /// </summary>
        private bool mMouseDowninBoder = false;
        private FenmeVex.Controls.ToolBarUC toolBarUC = null;
        /// <summary>
        /// When true, every outgoing drawing or clear message is queued in pauseDrawDataList
        /// instead of being sent.
        /// </summary>
        private bool isToolBarPaused = false;


        #region private class
        /// <summary>
        /// One queued outgoing message. A clear flag means clearWhiteboard, a non-empty colorStr
        /// means startDrawing, and anything else is a continueDrawing whose isCompleted tells
        /// whether it ends the stroke.
        /// </summary>
        private class DrawData
        {
            public string colorStr;
            public double width;
            public bool isCompleted;
            public bool isClearWhiteBord;
            public List<Point> pointDataList = new List<Point>();
            public DrawData()
            {
                isClearWhiteBord = false;
            }
        }
        #endregion


        private bool isAnnotationEnabled = true;
        /// <summary>
        /// Queue of messages held while paused. SetPauseState drains it in insertion order, so
        /// starts, continuations and clears reach the service in the sequence they were produced.
        /// </summary>
        private List<DrawData> pauseDrawDataList = new List<DrawData>();
        /// <summary>
        /// The whiteboard name is shown in the window body, and the business name becomes the title
        /// unless one of the customization keys below replaces it.
        /// </summary>
        public WhiteboardWindow(string businessName, string whiteBoradName)
        {
            InitializeComponent();
            Title = businessName;
            tbshowUser.Text = whiteBoradName;
            // Toolbars and canvas handlers are set up in Loaded rather than here, so they can be
            // owned by a window that already exists.
            Loaded += WhiteboardWindow_Loaded;
            Closing += WhiteboardWindow_Closing;
            // Must run before any color conversion, because every conversion method searches this
            // dictionary.
            InitializeColorDictionary();

            //客制化，更改名字
            if (!VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lanvonor"))
                    this.Title = Res.GetString("CUSTOM_RENREDEX_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lorlelia"))
                    this.Title = Res.GetString("CUSTOM_LORLELIA_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("valsaza"))
                    this.Title = Res.GetString("CUSTOM_VALSAZA_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("mitaro"))
                    this.Title = Res.GetString("CUSTOM_MITARO_TITLE");
            }
        }

        #region initialize
        /// <summary>
        /// Clears first so that a repeated call cannot throw on duplicate keys from Dictionary.Add.
        /// White is the only entry built with an explicit Color; the others presumably derive it
        /// from their RGBA string.
        /// </summary>
        private void InitializeColorDictionary()
        {
            mColorDictionary.Clear();
            mColorDictionary.Add(
                        WhiteboardColorType.White,
                        new WhiteboardColorData("#0", Colors.White));
            mColorDictionary.Add(
                        WhiteboardColorType.Yellow,
                        new WhiteboardColorData("#ffc766ff"));
            mColorDictionary.Add(
                        WhiteboardColorType.LightYellow,
                        new WhiteboardColorData("#ffc7667f"));
            mColorDictionary.Add(
                        WhiteboardColorType.Black,
                        new WhiteboardColorData("#181818ff"));
            mColorDictionary.Add(
                        WhiteboardColorType.LightBlack,
                        new WhiteboardColorData("#1818187f"));
            mColorDictionary.Add(
                        WhiteboardColorType.Blue,
                        new WhiteboardColorData("#2081bfff"));
            mColorDictionary.Add(
                        WhiteboardColorType.LightBlue,
                        new WhiteboardColorData("#2081bf7f"));
            mColorDictionary.Add(
                        WhiteboardColorType.Red,
                        new WhiteboardColorData("#ff6666ff"));
            mColorDictionary.Add(
                        WhiteboardColorType.LightRed,
                        new WhiteboardColorData("#ff66667f"));
        }
        #endregion
        #region set up UI
        /// <summary>
        /// Shows or hides the annotation toolbar and switches the canvas between drawing and inert.
        /// When enabling, it removes every handler before adding it again, so repeated calls, or a
        /// call after the Loaded handler already attached them, leave exactly one subscription
        /// each.
        /// </summary>
        private void SetAnnotationEnabled(bool enabled)
        {
            if (mToolbar == null) return;
            mToolbar.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
            if (!enabled)
            {
                // With editing off and the handlers detached, the user can neither draw nor send
                // anything until annotation is enabled again.
                mInkCanvas.EditingMode = InkCanvasEditingMode.None;
                mInkCanvas.Cursor = Cursors.Arrow;
                mInkCanvas.PreviewMouseLeftButtonDown -= inkCanvas_PreviewMouseLeftButtonDown;
                mInkCanvas.PreviewMouseMove -= inkCanvas_PreviewMouseMove;
                mInkCanvas.StrokeCollected -= inkCanvas_StrokeCollected;
                mInkCanvas.PreviewMouseLeftButtonUp -= inkCanvas_PreviewMouseLeftButtonUp;
                // Disabling annotation also tries to stop the shared whiteboard. StopSending only
                // acts when WhiteboardCloseBySelf is set.
                StopSending();
            }
            else
            {
                mInkCanvas.Cursor = Cursors.Pen;
                mInkCanvas.PreviewMouseLeftButtonDown -= inkCanvas_PreviewMouseLeftButtonDown;
                mInkCanvas.PreviewMouseMove -= inkCanvas_PreviewMouseMove;
                mInkCanvas.StrokeCollected -= inkCanvas_StrokeCollected;
                mInkCanvas.PreviewMouseLeftButtonUp -= inkCanvas_PreviewMouseLeftButtonUp;
                mInkCanvas.PreviewMouseLeftButtonDown += inkCanvas_PreviewMouseLeftButtonDown;
                mInkCanvas.PreviewMouseMove += inkCanvas_PreviewMouseMove;
                mInkCanvas.StrokeCollected += inkCanvas_StrokeCollected;
                mInkCanvas.PreviewMouseLeftButtonUp += inkCanvas_PreviewMouseLeftButtonUp;
                // Ink mode is set after the handlers are attached, so the first stroke in the new
                // mode is already tracked.
                mInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// Also drops the remembered line attributes, so a line id reused after a clear has to
        /// announce its color and width again before its points are drawn.
        /// </summary>
        public void onWhiteboardAllLinesCleared()
        {
            mInkCanvas.Strokes.Clear();
            mlineDrawingAttributeDict.Clear();
        }

        /// <summary>
        /// Applies one batch of points from the server. A batch whose color is White erases along
        /// its path; any other batch extends or creates the stroke for its line id. Batches from
        /// this client are skipped once it has drawn locally, since its own canvas already shows
        /// them.
        /// </summary>
        public void onWhiteboardLineDrawed(VellaLix.Module.WebSocket.DrawLineResponseData data)
        {
            // CurrentUid is the profile id with "@DESK" appended, compared without case against
            // the sender id.
            bool isselfId = CurrentUid.Equals(data.id, StringComparison.InvariantCultureIgnoreCase);
            log.Debug(string.Format("onWhiteboardLineDrawed,para---->mIgnoreSelfLineFromServer:{0},isselfId:{1}", mIgnoreSelfLineFromServer, isselfId));
            if (!mIgnoreSelfLineFromServer || !isselfId)
            {
                string lineColor = string.Empty;
                int lineWidth = 0;
                // For example, id "abc@DESK" with seq 3 gives the key "abc@DESK&seq=3", so every
                // batch of one line from one sender shares a key.
                string lineId = GetLineId(data.id, data.seq);

                // Only the batch that defines color and width, normally the first one of a line,
                // updates the attributes; later batches rely on what was stored here.
                if (data.IsColorAndWidthDefined(out lineColor, out lineWidth))
                {
                    UpdateLineDrawingAttributeDict(lineId, lineColor, lineWidth);
                }
                // A batch for a line whose attributes were never received cannot be drawn, so it
                // is logged and dropped.
                if (mlineDrawingAttributeDict.ContainsKey(lineId))
                {
                    System.Windows.Media.Color lineColorValue = mlineDrawingAttributeDict[lineId].Color;
                    if (lineColorValue == System.Windows.Media.Colors.White)
                    {
                        // Server widths are in ratio units. For example, a width of 25 on an
                        // 800-wide canvas becomes 25 * 800 / 1000 = 20 canvas units.
                        double eraserWidth = ConvertToCanvasValue(mlineDrawingAttributeDict[lineId].Width);
                        EraseLineByPointsFromServer(data.p, eraserWidth);
                    }
                    else
                    {
                        DrawLineByPointsFromServer(data.p, lineId);
                    }
                }
                else
                {
                    log.Error(string.Format("[Whiteboard] DrawLineResponseData error, the line not defined the color or width info. id = {0}, seq = {1}", data.id, data.seq));
                }
            }
        }

        /// <summary>
        /// Clears local strokes and resizes the canvas to the server aspect ratio. It also
        /// re-enables drawing of server lines sent under this client's own uid, so a resynchronized
        /// board shows them.
        /// </summary>
        public void Reset(int width, int height)
        {
            mIgnoreSelfLineFromServer = false;
            mInkCanvas.Strokes.Clear();
            // This changes the canvas size, which alters the results of every ratio and canvas
            // conversion that follows.
            SetResolution(width, height);
        }
        #endregion
        #region event
        /// <summary>
        /// The stop-share toolbar is created before the annotation toolbar because the annotation
        /// toolbar's Top is computed from the stop-share toolbar's height.
        /// </summary>
        private void WhiteboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeStopShareToolbar();
            InitializeToolbar();
            // Toggling Topmost on and then off raises the window above others without leaving it
            // pinned on top.
            Topmost = true;
            Topmost = false;

            mInkCanvas.Cursor = Cursors.Pen;
            mInkCanvas.UseCustomCursor = true;
            // These handlers are attached here and then removed and re-added by
            // SetAnnotationEnabled, which leaves one subscription each, or none if the service
            // reports annotation as disabled.
            mInkCanvas.PreviewMouseLeftButtonDown += inkCanvas_PreviewMouseLeftButtonDown;
            mInkCanvas.PreviewMouseMove += inkCanvas_PreviewMouseMove;
            mInkCanvas.StrokeCollected += inkCanvas_StrokeCollected;
            mInkCanvas.PreviewMouseLeftButtonUp += inkCanvas_PreviewMouseLeftButtonUp;

            SetAnnotationEnabled(WhiteboardService.GetService().IsWhiteBoardAnnotationEnabled);
        }

        /// <summary>
        /// Positions the stop-share toolbar at the top of the primary screen, centered
        /// horizontally. Its ShareStoped event is routed to the same path as the close button.
        /// </summary>
        private void InitializeStopShareToolbar()
        {
            mStopShareToolbar = new StopShareToolbar();
            mStopShareToolbar.ShareStoped += mStopShareToolbar_ShareStoped;
            mStopShareToolbar.Owner = this;
            mStopShareToolbar.ShowInTaskbar = false;
            mStopShareToolbar.WindowStartupLocation = WindowStartupLocation.Manual;
            mStopShareToolbar.Top = 0d;
            mStopShareToolbar.Left = SystemParameters.PrimaryScreenWidth / 2d - mStopShareToolbar.Width / 2d;
        }

        /// <summary>
        /// Creates and shows the annotation toolbar, centered horizontally below the stop-share
        /// toolbar. Its button and color events drive the canvas editing mode and ink color.
        /// </summary>
        private void InitializeToolbar()
        {
            mToolbar = new WhiteboardToolbar();
            mToolbar.ButtonClicked += mToolbar_ButtonClicked;
            mToolbar.ColorChanged += mToolbar_ColorChanged;
            mToolbar.Owner = this;
            mToolbar.ShowInTaskbar = false;
            mToolbar.WindowStartupLocation = WindowStartupLocation.Manual;
            // For example, with a stop-share toolbar 40 units high, the annotation toolbar sits at
            // 60 + 40 + 10 = 110.
            mToolbar.Top = 60d + mStopShareToolbar.Height + 10d;

            mToolbar.Left = SystemParameters.PrimaryScreenWidth / 2d - mToolbar.Width / 2d;
            mToolbar.Show();

        }

        /// <summary>
        /// Stopping the share goes through the close-button logic, including its confirmation
        /// prompt and permission check.
        /// </summary>
        void mStopShareToolbar_ShareStoped(object sender, EventArgs e)
        {
            BtnMainClose_Click(this, new RoutedEventArgs());
        }

        private void mToolbar_ColorChanged(object sender, ColorEventArgs e)
        {
            SetColorForInkCanvas();
        }

        /// <summary>
        /// Clear asks for confirmation; Eraser switches to point erasing; Pencil and Highlighter
        /// set their width. Any command other than Clear and Eraser also reapplies the toolbar
        /// color and returns to pen ink.
        /// </summary>
        private void mToolbar_ButtonClicked(object sender, ButtonClickEventArgs e)
        {
            if (e.CommandType == CommandType.Clear)
            {
                clearButton_Click(this, null);
            }
            else if (e.CommandType == CommandType.Eraser)
            {
                // In EraseByPoint mode the move and release handlers still send points, tagged
                // with the White color string, so peers erase along the same path.
                mInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                mInkCanvas.UseCustomCursor = false;
                EllipseStylusShape esshape = new EllipseStylusShape(ERASER_WIDTH, ERASER_WIDTH);
                mInkCanvas.EraserShape = esshape;
                // The default width is set to the eraser size because it is the width sent in
                // startDrawing, and receivers use it as the erase tip size.
                mInkCanvas.DefaultDrawingAttributes.Width = ERASER_WIDTH;
                mInkCanvas.DefaultDrawingAttributes.Height = ERASER_WIDTH;
            }
            else
            {
                mInkCanvas.DefaultDrawingAttributes.FitToCurve = true;
                if (e.CommandType == CommandType.Pencil)
                {
                    mInkCanvas.DefaultDrawingAttributes.Width = PENCIL_WIDTH;
                    mInkCanvas.DefaultDrawingAttributes.Height = PENCIL_WIDTH;
                }
                else if (e.CommandType == CommandType.Highlighter)
                {
                    mInkCanvas.DefaultDrawingAttributes.Width = HIGHLIGHTER_WIDTH;
                    mInkCanvas.DefaultDrawingAttributes.Height = HIGHLIGHTER_WIDTH;
                }

                // Reapplies the toolbar color, since the eraser path never changed it but the user
                // may have picked a new color in the meantime.
                SetColorForInkCanvas();
                mInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                mInkCanvas.Cursor = Cursors.Pen;
                mInkCanvas.UseCustomCursor = true;
            }
        }

        /// <summary>
        /// Runs when the canvas finishes a local ink stroke; strokes tagged with a server line id
        /// are skipped. The stroke itself was already sent by the mouse handlers, so this mainly
        /// resets the per-stroke send state.
        /// </summary>
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (!e.Stroke.ContainsPropertyData(mlinePropertyid)
                && mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
            {
                List<Point> pointDataList = new List<Point>();
                System.Windows.Input.StylusPointCollection stylusPointCollection = e.Stroke.StylusPoints;
                // Walks the stylus points from the last one backwards, stopping before index 0,
                // and keeps at most four points that are each more than 3 ratio units from the
                // previously kept one.
                for (int i = stylusPointCollection.Count - 1; i > 0; i--)
                {
                    Point temp = ConvertToRatioPoint(new Point(stylusPointCollection[i].X, stylusPointCollection[i].Y));
                    if (pointDataList.Count == 0)
                    {
                        pointDataList.Add(temp);
                    }
                    else
                    {
                        if (IsDistanceMatched(temp, pointDataList[pointDataList.Count - 1]))
                        {
                            pointDataList.Add(temp);
                        }
                    }
                    if (pointDataList.Count >= 4)
                    {
                        break;
                    }
                }
                // While paused, the tail points are queued as a completed continuation; the list
                // is not sent in the unpaused case.
                if (isToolBarPaused)
                {
                    DrawData drawData = new DrawData();
                    drawData.pointDataList = pointDataList;
                    drawData.isCompleted = true;
                    pauseDrawDataList.Add(drawData);
                }
                // Resets the start flag so the next stroke begins with startDrawing, and from now
                // on server echoes of this client's lines are ignored.
                mIsFirstAlreadySend = false;
                mIgnoreSelfLineFromServer = true;
                log.Info(string.Format("inkCanvas_StrokeCollected,set mIgnoreSelfLineFromServer:{0},mIsFirstAlreadySend:{1}", mIgnoreSelfLineFromServer, mIsFirstAlreadySend));
            }
        }

        /// <summary>
        /// Begins a new local stroke: it clears the point buffer, records the press point in ratio
        /// space and arms the move handler.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                mDrawingPointList.Clear();
                mIsStartSentThisStroke = false;
                Point p = e.GetPosition(mInkCanvas);
                Point ratioP = ConvertToRatioPoint(p);
                mDrawingPointList.Add(ratioP);
                mMouseDowninBoder = true;
            }
        }

        /// <summary>
        /// Accumulates pointer positions in ratio space while the left button is held in Ink or
        /// EraseByPoint mode. Every fourth kept point flushes the buffer as a start (first time in
        /// the stroke) or a continuation, sent at once or queued while paused.
        /// </summary>
        private void inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move with the button released ends tracking, so a press that began outside the
            // canvas cannot start sending points.
            if (e.LeftButton == MouseButtonState.Released)
            {
                mMouseDowninBoder = false;
            }
            if (!mMouseDowninBoder)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed
                && (mInkCanvas.EditingMode == InkCanvasEditingMode.Ink
                || mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint))
            {
                Point p = e.GetPosition(mInkCanvas);
                Point ratioP = ConvertToRatioPoint(p);
                // The buffer is empty right after a flush, so the first point after one is always
                // kept; later points are kept only when IsDistanceMatched reports more than 3
                // units of movement on some axis.
                if (mDrawingPointList.Count == 0)
                {
                    mDrawingPointList.Add(ratioP);
                }
                else
                {
                    if (IsDistanceMatched(ratioP, mDrawingPointList[mDrawingPointList.Count - 1]))
                    {
                        mDrawingPointList.Add(ratioP);

                    }
                }

                // Flushing clears the buffer, so each message carries a new set of four points and
                // consecutive batches do not overlap.
                if (mDrawingPointList.Count >= 4)
                {
                    List<Point> pointDataList = new List<Point>();
                    pointDataList.AddRange(mDrawingPointList);
                    mDrawingPointList.Clear();
                    if (!mIsFirstAlreadySend)
                    {
                        string colorStr = string.Empty;
                        if (mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                        {
                            colorStr = ConvertToRGBAColorString(mInkCanvas.DefaultDrawingAttributes.Color);
                        }
                        else if (mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                        {
                            // Erasing is sent as the White palette entry's string, which receivers
                            // treat as erase rather than draw.
                            colorStr = mColorDictionary[WhiteboardColorType.White].RgbaStr;
                        }
                        if (isToolBarPaused)
                        {
                            DrawData drawData = new DrawData();
                            drawData.colorStr = colorStr;
                            drawData.width = mInkCanvas.DefaultDrawingAttributes.Width;
                            drawData.pointDataList = pointDataList;
                            pauseDrawDataList.Add(drawData);
                        }
                        else
                        {
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.startDrawing(colorStr, (int)mInkCanvas.DefaultDrawingAttributes.Width, pointDataList);
                        }
                        // Both flags are set here: the first makes later batches continuations,
                        // the second tells the release handler that no start is still owed.
                        mIsFirstAlreadySend = true;
                        mIsStartSentThisStroke = true;
                    }
                    else
                    {
                        // A queued continuation has an empty colorStr, which is how SetPauseState
                        // tells it apart from a start.
                        if (isToolBarPaused)
                        {
                            DrawData drawData = new DrawData();
                            drawData.pointDataList = pointDataList;
                            drawData.isCompleted = false;
                            pauseDrawDataList.Add(drawData);
                        }
                        else
                        {
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.continueDrawing(pointDataList, false);
                        }
                    }
                    // Local drawing has begun, so server batches from this client's own uid are
                    // skipped from now on.
                    mIgnoreSelfLineFromServer = true;
                    log.Info(string.Format("inkCanvas_PreviewMouseMove,set mIgnoreSelfLineFromServer:{0},mIsFirstAlreadySend:{1}", mIgnoreSelfLineFromServer, mIsFirstAlreadySend));
                }
            }
        }

        /// <summary>
        /// Ends the local stroke: it sends the leftover buffered points plus the release point as
        /// the final continuation (isCompleted true). A stroke too short to reach four points gets
        /// a start message first, so the server never sees a continuation without a start.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint
                || mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
            {
                List<System.Windows.Point> pointDataList = new List<System.Windows.Point>();
                // Copies the buffer into a new list so the clear below does not empty the list
                // handed to the service or queued while paused.
                pointDataList.AddRange(mDrawingPointList);
                Point ratioP = ConvertToRatioPoint(e.GetPosition(mInkCanvas));
                pointDataList.Add(ratioP);
                // For example, a quick click leaves one press point plus the release point, which
                // are sent as a start and then again as the final continuation.
                if (!mIsStartSentThisStroke)
                {
                    string colorStr = mInkCanvas.EditingMode == InkCanvasEditingMode.Ink
                        ? ConvertToRGBAColorString(mInkCanvas.DefaultDrawingAttributes.Color)
                        : mColorDictionary[WhiteboardColorType.White].RgbaStr;
                    if (isToolBarPaused)
                    {
                        DrawData startData = new DrawData();
                        startData.colorStr = colorStr;
                        startData.width = mInkCanvas.DefaultDrawingAttributes.Width;
                        startData.pointDataList = new List<Point>(pointDataList);
                        pauseDrawDataList.Add(startData);
                    }
                    else
                    {
                        VellaLix.Service.NemoServiceFactory.getNemoService()?.startDrawing(colorStr, (int)mInkCanvas.DefaultDrawingAttributes.Width, new List<Point>(pointDataList));
                    }
                }
                // The final continuation is queued or sent after any start, which preserves
                // start-before-end order in both paths.
                if (isToolBarPaused)
                {
                    DrawData drawData = new DrawData();
                    drawData.pointDataList = pointDataList;
                    drawData.isCompleted = true;
                    pauseDrawDataList.Add(drawData);
                }
                else
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.continueDrawing(pointDataList, true);
                }
                // Resets the per-stroke state so the next press starts cleanly.
                mDrawingPointList.Clear();
                mIsFirstAlreadySend = false;
                mMouseDowninBoder = false;
            }
        }

        /// <summary>
        /// Erases along the server-supplied path. Each existing stroke is replaced by what
        /// GetEraseResult leaves of it under an ellipse of the given width, and strokes erased
        /// completely are dropped.
        /// </summary>
        private void EraseLineByPointsFromServer(WhiteboardPoint[] points, double eraserWidth)
        {
            List<Point> ePoints = new List<Point>();
            foreach (WhiteboardPoint p in points)
            {
                Point eraserPoint = ConvertToCanvasPoint(new Point(p.x, p.y));
                ePoints.Add(eraserPoint);
            }
            // A new collection is built and assigned at the end because the loop enumerates
            // mInkCanvas.Strokes, which cannot be modified during enumeration.
            StrokeCollection eraserHitStrokes = new StrokeCollection();
            EllipseStylusShape eraserShape = new EllipseStylusShape(eraserWidth, eraserWidth);
            foreach (Stroke stroke in mInkCanvas.Strokes)
            {
                StrokeCollection strokes = stroke.GetEraseResult(ePoints, eraserShape);
                if (strokes.Count > 0)
                {
                    eraserHitStrokes.Add(strokes);
                }
            }
            // Replacing the whole collection also drops any stroke the eraser path wholly covered,
            // since those return an empty result.
            mInkCanvas.Strokes = eraserHitStrokes;
        }

        /// <summary>
        /// Converts the batch to canvas coordinates and appends it to the existing stroke tagged
        /// with lineId. When no such stroke exists, it starts a new one with the attributes
        /// remembered for that line.
        /// </summary>
        private void DrawLineByPointsFromServer(WhiteboardPoint[] points, string lineId)
        {
            System.Windows.Input.StylusPointCollection pointCollection = new System.Windows.Input.StylusPointCollection();
            foreach (WhiteboardPoint p in points)
            {
                Point canvasP = ConvertToCanvasPoint(new Point(p.x, p.y));
                pointCollection.Add(new System.Windows.Input.StylusPoint(canvasP.X, canvasP.Y));
            }
            bool hasProperty = false;
            // Linear scan over all strokes; only the first stroke whose tag matches without case
            // receives the points.
            foreach (Stroke s in mInkCanvas.Strokes)
            {
                if (s.ContainsPropertyData(mlinePropertyid))
                {
                    object value = s.GetPropertyData(mlinePropertyid);
                    if (value != null)
                    {
                        if (value.ToString().Equals(lineId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            s.StylusPoints.Add(pointCollection);
                            hasProperty = true;
                            break;
                        }
                    }
                }
            }
            // onWhiteboardLineDrawed only calls this when the dictionary holds lineId, so the
            // indexer below finds the attributes.
            if (!hasProperty)
            {
                DrawingAttributes lineDrawingAttribute = mlineDrawingAttributeDict[lineId];
                Stroke newStroke = new Stroke(pointCollection, lineDrawingAttribute);
                newStroke.AddPropertyData(mlinePropertyid, lineId);
                mInkCanvas.Strokes.Add(newStroke);
            }
        }


        /// <summary>
        /// The toolbar's current color must be one of the palette keys, otherwise the dictionary
        /// lookup throws.
        /// </summary>
        private void SetColorForInkCanvas()
        {
            mInkCanvas.DefaultDrawingAttributes.Color = mColorDictionary[mToolbar.CurrentColor].Color;
        }

        /// <summary>
        /// Stops the shared whiteboard if the close was initiated here, clears the opened-by-self
        /// flag and discards any unsent paused messages.
        /// </summary>
        void WhiteboardWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopSending();
            WhiteboardService.GetService().WhiteboardOpenBySelf = false;
            pauseDrawDataList.Clear();
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }
        #endregion

        #region private method
        /// <summary>
        /// Sends stopWhiteboard only when the close was initiated locally, a call is active (index
        /// not -1), the account config enables whiteboard and the main view shows it. The
        /// close-by-self flag is reset whatever the outcome, so one close request triggers at most
        /// one stop.
        /// </summary>
        private void StopSending()
        {
            if (WhiteboardService.GetService().WhiteboardCloseBySelf)
            {
                if (CallService.GetService().CallIndex != -1)
                {
                    if(AccountService.GetService().ClientConfigs.enableWhiteboard && MainViewModel.GetInstance().ShowWhiteboard)VellaLix.Service.NemoServiceFactory.getNemoService()?.stopWhiteboard(CallService.GetService().CallIndex);
                }
                else
                {
                    log.Info("StopSendingContentExecute invalid call index");
                }
            }
            WhiteboardService.GetService().WhiteboardCloseBySelf = false;
        }

        /// <summary>
        /// Builds the line key that identifies one line across all its batches, for example
        /// "abc@DESK&amp;seq=3".
        /// </summary>
        private string GetLineId(string uid, int lineSeq)
        {
            return string.Format("{0}&seq={1}", uid, lineSeq);
        }

        /// <summary>
        /// Records the color and width announced for a server line, replacing any earlier entry
        /// with the same key. FitToCurve smooths the stroke, matching local pen ink.
        /// </summary>
        private void UpdateLineDrawingAttributeDict(string lineId, string definedColorStr, int definedWidth)
        {
            DrawingAttributes lineDrawingAttribute = new DrawingAttributes();
            lineDrawingAttribute.Color = ConvertToColor(definedColorStr);
            lineDrawingAttribute.Width = definedWidth;
            lineDrawingAttribute.Height = definedWidth;
            lineDrawingAttribute.FitToCurve = true;
            if (mlineDrawingAttributeDict.ContainsKey(lineId))
            {
                mlineDrawingAttributeDict[lineId] = lineDrawingAttribute;
            }
            else
            {
                mlineDrawingAttributeDict.Add(lineId, lineDrawingAttribute);
                log.Debug("UpdateLineDrawingAttributeDict,Add mlineDrawingAttributeDict:" + JsonUtil.toJson(mlineDrawingAttributeDict));
            }
        }

        /// <summary>
        /// Keeps one canvas dimension and recomputes the other so the canvas takes the server
        /// aspect ratio. The remembered server size is overwritten on every call.
        /// </summary>
        private void SetResolution(int width, int height)
        {
            mWidthFromServer = width;
            mHeightFromServer = height;
            // Cross-multiplication compares aspect ratios without dividing. For example, canvas
            // 800x600 against server 1600x900 gives 800*900 - 600*1600 = -240000, so the height
            // becomes 800*900/1600 = 450.
            double resultValue = mInkCanvas.Width * height - mInkCanvas.Height * width;
            // The tolerance of 1 leaves the canvas unchanged when the ratios already match up to
            // rounding.
            if (resultValue > 1)
            {
                mInkCanvas.Width = mInkCanvas.Height * width / height;
            }
            else if (resultValue < -1)
            {
                mInkCanvas.Height = mInkCanvas.Width * height / width;
            }
        }
        #endregion

        #region button click event
        private string CurrentUid
        {
            get { return string.Format("{0}@DESK", AccountService.GetService().UserProfile.id); }
        }

        /// <summary>
        /// Clearing happens only after the user confirms. This method sends or queues the request
        /// and does not clear the local canvas; that happens when onWhiteboardAllLinesCleared is
        /// called.
        /// </summary>
        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            var clearTitle = GetStringFromResource("WHITE_BOARD_CLEAR_TITLE");
            var clearMsg = GetStringFromResource("WHITE_BOARD_CLEAR_PROMPT");
            MessageBoxResult result = CustomMessageBox.Show(clearTitle, clearMsg, this);
            if (result == MessageBoxResult.OK)
            {
                if (isToolBarPaused)
                {
                    DrawData drawData = new DrawData();
                    drawData.isClearWhiteBord = true;
                    pauseDrawDataList.Add(drawData);
                }
                else
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.clearWhiteboard();
                }
            }
        }

        private string GetStringFromResource(string stringId)
        {
            return Res.GetString(stringId);
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            SwitchWindowState();
        }

        /// <summary>
        /// Minimized is ignored here; only Normal and Maximized toggle each other and swap the
        /// maximize button images.
        /// </summary>
        private void SwitchWindowState()
        {
            switch (WindowState)
            {
                case WindowState.Normal:
                    switch2MaxState();
                    break;
                case WindowState.Maximized:
                    switch2NormalState();
                    break;
                default:
                    break;
            }
        }

        private void switch2MaxState()
        {
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        private void switch2NormalState()
        {
            this.WindowState = WindowState.Normal;
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        /// <summary>
        /// Looks up a named Image inside the button's template and swaps its source to an
        /// application resource. If the template has no image with that name, nothing changes.
        /// </summary>
        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            System.Windows.Controls.Image image = button.Template.FindName(imageName, button) as System.Windows.Controls.Image;
            if (image != null)
            {
                image.Source = (System.Windows.Media.Imaging.BitmapImage)(Application.Current.FindResource(sourceName));
            }
        }

        /// <summary>
        /// A whiteboard opened by this client closes without prompting. Otherwise the close is
        /// refused when conference management has disabled the whiteboard, and needs confirmation
        /// when it has not.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            if (!WhiteboardService.GetService().WhiteboardOpenBySelf)
            {
                // A missing conference info or flag counts as not disabled and falls through to
                // the confirmation branch.
                if (MainViewModel.GetInstance().ConfMgmtInfo?.whiteboardIsDisabled?? false)
                {
                    var closeTitle = GetStringFromResource("WHITE_BOARD_CLOSE_TITLE");
                    var closeMsg = GetStringFromResource("WHITE_BOARD_CLOSE_NOPERMISSION");
                    MessageBoxResult result = CustomMessageBox.Show(closeTitle, closeMsg);
                }
                else
                {
                    var closeTitle = GetStringFromResource("WHITE_BOARD_CLOSE_TITLE");
                    var closeMsg = GetStringFromResource("WHITE_BOARD_CLOSE_PROMPT");
                    MessageBoxResult result = CustomMessageBox.Show(closeTitle, closeMsg, this);
                    if (result == MessageBoxResult.OK)
                    {
                        WhiteboardService.GetService().WhiteboardCloseBySelf = true;
                        this.Close();
                    }
                }

            }
            else
            {
                // Marking the close as self-initiated lets StopSending, run from Closing, tell the
                // server to stop the whiteboard.
                WhiteboardService.GetService().WhiteboardCloseBySelf = true;
                this.Close();
            }
        }
        #endregion

        #region convert
        /// <summary>
        /// Reports whether two ratio-space points are more than 3 units apart on either axis. For
        /// example, (10,10) and (12,14) match because dy is 4, while (10,10) and (12,13) do not.
        /// </summary>
        private bool IsDistanceMatched(Point srcPoint, Point targetPoint)
        {
            bool ret = false;
            double xdiff = srcPoint.X - targetPoint.X;
            double ydiff = srcPoint.Y - targetPoint.Y;

            if (xdiff < -3 || xdiff > 3 || ydiff < -3 || ydiff > 3)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Reverse palette lookup by exact Color. A color outside the palette yields an empty
        /// string, which is then sent as is.
        /// </summary>
        private string ConvertToRGBAColorString(Color color)
        {
            string rgbaStr = "";
            foreach (var d in mColorDictionary)
            {
                if (d.Value.Color == color)
                {
                    rgbaStr = d.Value.RgbaStr;
                    break;
                }
            }
            return rgbaStr;
        }

        /// <summary>
        /// Maps a wire color string back to a canvas Color: palette entries first, and otherwise
        /// the string is parsed as an HTML color.
        /// </summary>
        private Color ConvertToColor(string rgbaStr)
        {
            Color color = new Color();
            bool isfind = false;
            // A string made only of '#' and zeros is normalized to "#0", so any such variant
            // matches the White entry, which signals erasing.
            string rgbstr = rgbaStr.Replace("0", "");
            if (rgbstr.Equals("#"))
            {
                rgbstr = "#0";
            }
            else
            {
                rgbstr = rgbaStr;
            }
            foreach (var d in mColorDictionary)
            {
                if (d.Value.RgbaStr == rgbstr)
                {
                    color = d.Value.Color;
                    isfind = true;
                    break;
                }
            }
            // Strings outside the palette are parsed with System.Drawing.ColorTranslator and their
            // channels rearranged into a media Color.
            if (!isfind)
            {
                System.Drawing.Color dcolor = System.Drawing.ColorTranslator.FromHtml(rgbaStr);
                color = Color.FromArgb(dcolor.B, dcolor.A, dcolor.R, dcolor.G);
            }
            return color;
        }

        /// <summary>
        /// Maps canvas coordinates to the 0..RATIO range. For example, x = 200 on an 800-wide
        /// canvas becomes 200 * 1000 / 800 = 250.
        /// </summary>
        private Point ConvertToRatioPoint(Point point)
        {
            return new Point(point.X * RATIO / mInkCanvas.Width, point.Y * RATIO / mInkCanvas.Height);
        }

        /// <summary>
        /// Inverse of ConvertToRatioPoint for the current canvas size. For example, 250 on an
        /// 800-wide canvas returns 250 * 800 / 1000 = 200.
        /// </summary>
        private Point ConvertToCanvasPoint(Point point)
        {
            return new Point(point.X * mInkCanvas.Width / RATIO, point.Y * mInkCanvas.Height / RATIO);
        }

        /// <summary>
        /// Scales a length from ratio units by the canvas width only, so the height is not
        /// considered.
        /// </summary>
        private double ConvertToCanvasValue(double width)
        {
            return width * mInkCanvas.Width / RATIO;
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Switches between sending and queuing outgoing messages. Leaving the paused state replays
        /// every queued entry in order, as clear, start or continuation, and then empties the
        /// queue.
        /// </summary>
        public void SetPauseState(bool isPaused)
        {

            // The queue itself is the lock object, so the state change and the drain happen
            // together under this lock.
            lock (pauseDrawDataList)
            {
                isToolBarPaused = isPaused;
                // 发送工具栏暂停前保留的画图数据,增量下发
                if (!isToolBarPaused && pauseDrawDataList.Count > 0)
                {
                    foreach (var d in pauseDrawDataList)
                    {
                        if (d.isClearWhiteBord)
                        {
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.clearWhiteboard();
                        }
                        else
                        {
                            // An empty colorStr marks a continuation; isCompleted tells whether it
                            // was the stroke's final batch.
                            if (string.IsNullOrEmpty(d.colorStr))
                            {
                                VellaLix.Service.NemoServiceFactory.getNemoService()?.continueDrawing(d.pointDataList, d.isCompleted);
                            }
                            else
                            {
                                VellaLix.Service.NemoServiceFactory.getNemoService()?.startDrawing(d.colorStr, (int)d.width, d.pointDataList);
                            }
                        }
                    }
                    pauseDrawDataList.Clear();
                }
            }
        }

        /// <summary>
        /// Only a return to Normal is reported; minimizing or maximizing does not invoke the
        /// callback.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                BActiveUCToolBarChanged?.Invoke(true);
            }
        }
    }
}
