/*
 * Runs a borderless WPF overlay whose InkCanvas carries shared-screen annotations in both
 * directions. On the side not sending content, mouse input becomes points on a 0–1000 grid of the
 * canvas. These go to the Nemo service in batches of up to four: the first batch opens a line with
 * color and width, and the last closes it with an end flag. Remote fragments arrive in
 * onWhiteboardLineDrawed and are buffered under a uid-and-sequence line id until a point with zero
 * w ends the line; on the sending side the line is then drawn, or erased if white. An
 * AnnotationToolbar window, created on load and owned by this window, picks tool and color. While
 * sending an item of category 4 or 5, a background loop keeps this window owned by, and sized to,
 * the captured window.
 */
using log4net;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using UICommons.Base;
using Image = System.Drawing.Image;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using System.Windows.Forms;
using FenmeVex.Common;
using FenmeVex.ViewModel.Data;
using FenmeVex.ViewModel;
using System.Drawing.Imaging;
using System.Windows.Interop;
using log4net.Repository.Hierarchy;
using System.Web;
using FenmeVex.View;
using VellaLix.Utils.Common;
using System.Threading;
using WinXYSDK;
using HWND = System.IntPtr;
using System.Runtime.InteropServices;
using VellaLix.Utils;
using static UICommons.Base.Utils;
using VellaLix.Module;

namespace FenmeVex.View
{
    /// <summary>
    /// AnnotationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AnnotationWindow 
    {
        /// <summary>
        /// Tool widths before scaling. SetDrawAttributes stores the raw value as the width sent
        /// with new lines and divides it by the current scale for the local pen; ERASER_WIDTH also
        /// sizes the local eraser ellipse.
        /// </summary>
        private const int ERASER_WIDTH = 30;
        private const int PENCIL_WIDTH = 3;
        private const int HIGHLIGHTER_WIDTH = 18;

        private static log4net.ILog log = log4net.LogManager.GetLogger("AnnotationWindow");
        private AnnotationToolbar mToolbar;
        private StopShareToolbar mStopShareToolbar;
        private int mWidthFromServer;
        private int mHeightFromServer;
        /// <summary>
        /// Fixed key under which strokes built from server data store their line id.
        /// DrawLineByPointsFromServer matches on it to extend an existing stroke, and
        /// inkCanvas_StrokeCollected skips strokes that carry it.
        /// </summary>
        private Guid mlinePropertyid = new Guid("10B8A7E4-AE32-40D6-82A2-6B8DFD3FEC27");
        /// <summary>
        /// Normalized points of the local drag not yet sent; they are flushed once four have
        /// gathered, or on mouse-up for the eraser.
        /// </summary>
        private List<Point> mDrawingPointList = new List<Point>();
        /// <summary>
        /// Set after any local send and cleared only by Reset. While it is set and this side is
        /// sending content, server lines whose uid equals CurrentUid are not drawn.
        /// </summary>
        private bool mIgnoreSelfLineFromServer = false;
        /// <summary>
        /// False means the next batch opens a new line through StartAnnotationDrawing with color
        /// and width; true means it is sent as a continuation.
        /// </summary>
        private bool mIsFirstAlreadySend = false;
        /// <summary>
        /// Drawing attributes per line id (see GetLineId), filled from a remote point that carries
        /// a color and a positive width.
        /// </summary>
        private Dictionary<string, DrawingAttributes> mlineDrawingAttributeDict = new Dictionary<string, DrawingAttributes>();
        private Dictionary<WhiteboardColorType, WhiteboardColorData> mColorDictionary = new Dictionary<WhiteboardColorType, WhiteboardColorData>();
        /// <summary>
        /// Locally collected strokes keyed by the UUID sent with their final batch, so a later call
        /// carrying that id as cid can find them.
        /// </summary>
        private Dictionary<string, Stroke> mUUID_StrokeDict = new Dictionary<string, Stroke>();
        public bool IsClosed { get; private set; } = false;
        /// <summary>
        /// Role chosen by Reset, true on the side sending content. It decides whether mouse input
        /// is sent and whether remote lines are rendered.
        /// </summary>
        private bool mIsContentSending = false;
        /// <summary>
        /// Current toolbar tool. Mouse leaves the canvas with EditingMode None and keeps the mouse
        /// handlers from collecting points.
        /// </summary>
        private CommandType cmdType = CommandType.Mouse;
        /// <summary>
        /// Line id of the remote line being assembled; it is emptied once that line's end point
        /// arrives.
        /// </summary>
        private string mOneLineId;
        private List<WhiteboardPoint> mReadyToRenderPointsList = new List<WhiteboardPoint>();
        /// <summary>
        /// Set when a remote line is complete, so the next fragment starts from an empty buffer
        /// instead of appending.
        /// </summary>
        private bool mOneLineComplete = false;

        public AnnotationWindow()
        {
            InitializeComponent();
            this.Closing += WhiteboardWindow_Closing;
            InitializeColorDictionary();

            // The title is left unchanged for the key torrera and for any key not listed below.
            if (!VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
                {
                    this.Title = Utils.Res.GetString("CUSTOM_YSX_TITLE");
                }
                else if (VersionUtil.CustomerizedKey.Equals("lorlelia"))
                {
                    this.Title = Utils.Res.GetString("CUSTOM_LORLELIA_TITLE");
                }
                else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    this.Title = Utils.Res.GetString("CUSTOM_VALSAZA_TITLE");
                }
                else if (VersionUtil.CustomerizedKey.Equals("mitaro"))
                {
                    this.Title = Utils.Res.GetString("CUSTOM_MITARO_TITLE");
                }
            }

            log.Info("init AnnotationWindow");
        }

        /// <summary>
        /// Fills the color table used by the toolbar color lookup, outgoing color strings and
        /// incoming color parsing. White carries the string #0 and marks erasing: an outgoing
        /// eraser line uses that string, and an incoming white line is erased instead of drawn.
        /// </summary>
        private void InitializeColorDictionary()
        {
            // Clearing first keeps the Add calls below from throwing on duplicate keys if this
            // runs again.
            mColorDictionary.Clear();

            mColorDictionary.Add(WhiteboardColorType.White, new WhiteboardColorData("#0", Colors.White));
            mColorDictionary.Add(WhiteboardColorType.Yellow, new WhiteboardColorData("#ffc766ff"));
            mColorDictionary.Add(WhiteboardColorType.LightYellow, new WhiteboardColorData("#ffc7667f"));
            mColorDictionary.Add(WhiteboardColorType.Black, new WhiteboardColorData("#181818ff"));
            mColorDictionary.Add(WhiteboardColorType.LightBlack, new WhiteboardColorData("#1818187f"));
            mColorDictionary.Add(WhiteboardColorType.Blue, new WhiteboardColorData("#2081bfff"));
            mColorDictionary.Add(WhiteboardColorType.LightBlue, new WhiteboardColorData("#2081bf7f"));
            mColorDictionary.Add(WhiteboardColorType.Red, new WhiteboardColorData("#ff6666ff"));
            mColorDictionary.Add(WhiteboardColorType.LightRed, new WhiteboardColorData("#ff66667f"));
        }

        /// <summary>
        /// Removes every stroke and the cached remote line attributes; the local UUID map and any
        /// partly assembled remote line are left as they are.
        /// </summary>
        public void onWhiteboardAllLinesCleared()
        {
            mInkCanvas.Strokes.Clear();
            mlineDrawingAttributeDict.Clear();
        }

        /// <summary>
        /// When cid names a locally collected stroke still on the canvas, that stroke is removed.
        /// If any other strokes remain, they are cleared too, so the canvas ends up empty. Unknown
        /// or empty ids change nothing.
        /// </summary>
        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData info)
        {
            if (!string.IsNullOrEmpty(info?.cid) && mUUID_StrokeDict.ContainsKey(info?.cid))
            {
                if (mInkCanvas.Strokes.Contains(mUUID_StrokeDict[info?.cid]))
                {
                    mInkCanvas.Strokes.Remove(mUUID_StrokeDict[info?.cid]);
                    if (mInkCanvas.Strokes.Count > 0)
                    {
                        mInkCanvas.Strokes.Clear();
                    }
                }
            }
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            // Fragments that arrive while the window is hidden or capture is paused are dropped,
            // not buffered, so a line interrupted this way loses those points.
            if (!IsVisible)
            {
                return;
            }

            // 对端暂停，不绘制线条
            if (ContentService.GetService().IsScreenCapturePaused)
            {
                return;
            }

            // The previous call ended a line, so the new one is collected from an empty buffer.
            if (mOneLineComplete)
            {
                mOneLineComplete = false;
                mReadyToRenderPointsList.Clear();
            }

            // 设置标识线的lineId，以便判断一条完整的线段到哪里结束
            if (string.IsNullOrEmpty(mOneLineId))
            {
                mOneLineId = GetLineId(data.id, data.seq);
            }
            else
            {
                // A fragment from a different line discards whatever was buffered for the previous
                // one, even if that line never received its end point.
                if (mOneLineId != GetLineId(data.id, data.seq))
                {
                    mReadyToRenderPointsList.Clear();
                    mOneLineId = GetLineId(data.id, data.seq);
                }
            }

            mReadyToRenderPointsList.AddRange(data.p);

            // A final point with w equal to zero marks the end of the line. Any other value,
            // including null, means more fragments follow, so nothing is rendered yet.
            if (mReadyToRenderPointsList.Last().w != 0)
            {
                return;
            }

            // From here the line is complete. Only the content-sending side acknowledges and
            // renders it; on the other side the buffered points are simply dropped when the next
            // fragment arrives.
            mOneLineId = string.Empty;
            mOneLineComplete = true;

            // The acknowledgement is delayed by 5 minus the network indicator level, in seconds,
            // and sent without delay when that falls outside 1 to 4. Example: level 3 gives 2
            // seconds, level 5 gives 0, and level 0 gives 5, which is reset to 0. It runs in a
            // continuation of Task.Delay.
            if (mIsContentSending && !string.IsNullOrEmpty(data.cid))
            {
                var level = NetworkService.GetService().NetWorkIndicateLevel;
                int dis = 5 - level;
                // 表示分享端已经收到某个线条
                if (dis < 1 || dis > 4)
                {
                    dis = 0;
                }
                Task.Delay(TimeSpan.FromSeconds(dis)).ContinueWith(t =>
                {
                    NemoServiceFactory.getNemoService()?.notifyAnnotationRecved(data.cid);
                });
            }

            // 标识线的结束
            if (mIsContentSending)
            {
                // Own lines echoed by the server are skipped once this side has sent something,
                // recognized by the uid in data.id matching CurrentUid, ignoring case.
                if (mIgnoreSelfLineFromServer == true && CurrentUid.Equals(data.id, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                // 标注的pencil,highlighter,eraser才会有颜色和线宽,服务器应该只会在这种情况发送
                string definedColorStr = String.Empty;
                int definedWidth = 0;
                string lineId = GetLineId(data.id, data.seq);
                // Where runs lazily, so the captured color and width are only assigned when ToList
                // below enumerates it; the last point with a color and a positive width wins.
                IEnumerable<WhiteboardPoint> definedPoints = mReadyToRenderPointsList.Where(iterPoint =>
                {
                    bool ret = false;
                    if (iterPoint != null)
                    {
                        if (iterPoint.c != null && iterPoint.w != null && iterPoint.w > 0)
                        {
                            definedColorStr = iterPoint.c;
                            definedWidth = iterPoint.w.Value;
                            ret = true;
                        }
                    }

                    return ret;
                });
                if (definedPoints != null && definedPoints.ToList().Count > 0)
                {
                    UpdateLineDrawingAttributeDict(lineId, definedColorStr, definedWidth);
                }

                // Lines without cached attributes cannot be rendered and are only logged. A white
                // line is treated as eraser input, its width converted from thousandths of the
                // canvas width to pixels.
                if (mlineDrawingAttributeDict.ContainsKey(lineId))
                {
                    var color = mlineDrawingAttributeDict[lineId].Color;
                    if (color == Colors.White) // 白色是橡皮擦
                    {
                        double width = ConvertToCanvasValue(mlineDrawingAttributeDict[lineId].Width);
                        EraseLineByPointsFromServer(mReadyToRenderPointsList.ToArray(), width);
                    }
                    else
                    {
                        DrawLineByPointsFromServer(mReadyToRenderPointsList.ToArray(), lineId);
                    }

                }
                else
                {
                    log.Error(String.Format("[Whiteboard] DrawLineResponseData error, the line not defined the color or width info. id = {0}, seq = {1}", data.id, data.seq));
                }
            }
        }

        /// <summary>
        /// Moves and sizes the window and canvas on the UI thread, so the polling task can call it.
        /// A rectangle with zero width or height is ignored.
        /// </summary>
        public void SetWindowSize(Rect rect)
        {
            App.RunOnUIThread(() =>
            {
                if ((rect.Width == 0.0f) || (rect.Height == 0.0f))
                {
                    return;
                }
                Left = rect.X;
                Top = rect.Y;
                this.Width = rect.Width;
                this.Height = rect.Height;
                // The canvas gets the same explicit size, which ConvertToRatioPoint divides by.
                mInkCanvas.Width = this.Width;
                mInkCanvas.Height = this.Height;

                log.Info($"left:{Left}, top:{Top}, width:{this.Width}, height:{this.Height}");
            });
        }

        /// <summary>
        /// Prepares a new session. It clears strokes here and on the service side, sets which role
        /// this window plays, and lets own server lines be drawn again until the next local send.
        /// </summary>
        public void Reset(bool isContentSending)
        {
            ClearAnnotation();
            mIsContentSending = isContentSending;
            mIgnoreSelfLineFromServer = false;
            mInkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// Toggles the toolbar, or only hides it while the conference has annotation disabled. A
        /// hide passes true and a reshow passes false to ShowContentSendWinPauseBtn, in both cases
        /// only when an AnnotationWindow is open.
        /// </summary>
        public void SwitchToobar()
        {
            log.Info($"SwitchToobar-- annotationDisabled:{MainViewModel.GetInstance().ConfMgmtInfo?.annotationDisabled};mToolbar.IsLoaded:{mToolbar?.IsLoaded};" +
                $"mToolbar.Visibility: {mToolbar?.Visibility}");
            if (mToolbar != null)
            {
                if (MainViewModel.GetInstance().ConfMgmtInfo?.annotationDisabled ?? false)
                {
                    mToolbar.Visibility = Visibility.Hidden;
                    if (AppUtils.IsWindowOpen<AnnotationWindow>())
                    {
                        ShowContentSendWinPauseBtn?.Invoke(true);
                    }
                    return;
                }
                if (!mToolbar.IsLoaded)
                {
                    // Top is 100 below the top of the screen under the mouse. Left is this
                    // window's centre minus half the toolbar width, divided by the DPI factor, or
                    // 100 when the window lies left of the origin. Example: Left 0, Width 1920,
                    // toolbar 600 wide at factor 1.5 gives (960 - 300) / 1.5 = 440.
                    mToolbar.Top = mToolbar.Top = Screen.GetBounds(System.Windows.Forms.Control.MousePosition).Top + 100;
                    //SDK回到标注界面时，工具条距离标注主窗体水平居中
                    mToolbar.Left = (Left < 0 ? 100 : Left + (this.Width / 2 - mToolbar.Width / 2)) / GetCurrentDPI();
                    mToolbar.Show();
                }
                else
                {
                    // A visible toolbar is hidden; a hidden one is repositioned as on first show
                    // and shown again.
                    if (mToolbar.Visibility == Visibility.Visible)
                    {
                        mToolbar.Visibility = Visibility.Hidden;
                        if (AppUtils.IsWindowOpen<AnnotationWindow>())
                        {
                            ShowContentSendWinPauseBtn?.Invoke(true);
                        }

                    }
                    else
                    {
                        mToolbar.Hide();
                        mToolbar.Top = mToolbar.Top = Screen.GetBounds(System.Windows.Forms.Control.MousePosition).Top + 100;
                        //SDK回到标注界面时，工具条距离标注主窗体水平居中
                        mToolbar.Left = (Left < 0 ? 100 : Left + (this.Width / 2 - mToolbar.Width / 2)) / GetCurrentDPI();
                        mToolbar.Visibility = Visibility.Visible;
                        mToolbar.Show();
                        if (AppUtils.IsWindowOpen<AnnotationWindow>())
                        {
                            ShowContentSendWinPauseBtn?.Invoke(false);
                        }
                    }
                }
                log.Info($"result {mToolbar.Visibility}");
            }
        }

        /// <summary>
        /// Supplied by the owner of this window. It receives true when the toolbar is hidden, false
        /// when it is shown again, and true whenever the toolbar fires its own
        /// ShowContentSendWinPauseBtn.
        /// </summary>
        public Action<bool> ShowContentSendWinPauseBtn;

        /// <summary>
        /// Acts only on a visible toolbar. With no toolbar, the null-conditional comparison is
        /// false and nothing happens.
        /// </summary>
        public void CloseToolbar()
        {
            if (mToolbar?.Visibility == Visibility.Visible)
            {
                mToolbar.CloseBar();
            }
        }

        /// <summary>
        /// Mirror of CloseToolbar: only a Hidden toolbar is reopened, and a Collapsed one is left
        /// alone.
        /// </summary>
        public void OpenToolBar()
        {
            if (mToolbar?.Visibility == Visibility.Hidden)
            {
                mToolbar.ShowBar();
            }
        }

        private void WhiteboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called from Window_Loaded after the window has its position, so the toolbar can be
        /// placed relative to it. The toolbar is owned by this window and follows every move of it
        /// through SetAnnotationWinPosition.
        /// </summary>
        private void InitializeToolbar()
        {
            if (cmdType == CommandType.Mouse)
                mInkCanvas.EditingMode = InkCanvasEditingMode.None;

            mToolbar = new AnnotationToolbar();
            mToolbar.ButtonClicked += mToolbar_ButtonClicked;
            mToolbar.ColorChanged += mToolbar_ColorChanged;
            // 暂停后继续
            mToolbar.ShowContentSendWinPauseBtn = (r) =>
            {
                ShowContentSendWinPauseBtn?.Invoke(true);
            };
            mToolbar.SetAnnotationWinPosition(Left, Top, this.Width, this.Height);
            this.LocationChanged += (s, e) =>
              {
                  mToolbar?.SetAnnotationWinPosition(Left, Top, this.Width, this.Height);
              };
            mToolbar.Owner = this;
            mToolbar.ShowInTaskbar = false;
            mToolbar.WindowStartupLocation = WindowStartupLocation.Manual;
            // Unlike SwitchToobar, a negative screen top is raised to 0 before adding 100.
            mToolbar.Top = Math.Max(Screen.GetBounds(System.Windows.Forms.Control.MousePosition).Top, 0) + 100;
            //SDK回到主界面时，工具条距离标注主窗体水平居中
            mToolbar.Left = (Left < 0 ? 100 : Left + (this.Width / 2 - mToolbar.Width / 2)) / GetCurrentDPI();
            // The toolbar is shown right away only when annotation was opened manually and is not
            // disabled; missing conference info counts as enabled. Otherwise it stays unshown
            // until SwitchToobar runs.
            if (AnnotationService.GetService().IsManualOpenAnnotation && (MainViewModel.GetInstance().ConfMgmtInfo == null || !MainViewModel.GetInstance().ConfMgmtInfo.annotationDisabled))
            {
                mToolbar.Show();
                log.Info("InitializeToolbar Toolbar Show");
            }
        }

        private void mStopShareToolbar_ShareStoped(object sender, EventArgs e)
        {
        }

        private void mToolbar_ColorChanged(object sender, ColorEventArgs e)
        {
            SetColorForInkCanvas();
        }

        /// <summary>
        /// Applies a toolbar tool. cmdType is stored first so the mouse handlers and CalcDrawWidth
        /// see the new tool.
        /// </summary>
        private void mToolbar_ButtonClicked(object sender, ButtonClickEventArgs e)
        {
            cmdType = e.CommandType;

            if (e.CommandType == CommandType.Clear)
            {
                // 需要同时发送画线和清空,否则接收端的接口拿不到线长
                if (!mIsContentSending)
                {
                    // The dummy line starts with #0, the white eraser string in mColorDictionary,
                    // so a receiver running ConvertToColor treats it as an eraser line; the
                    // continue call then ends it.
                    List<Point> keepAlivePoints = new List<Point>();
                    keepAlivePoints.Add(new Point(0, 0));
                    keepAlivePoints.Add(new Point(0, 5));
                    keepAlivePoints.Add(new Point(0, 10));
                    keepAlivePoints.Add(new Point(0, 15));

                    NemoServiceFactory.getNemoService()?.startAnnotationDrawing("#0", 2, keepAlivePoints, "");
                    List<Point> continuePoints = new List<Point>();
                    continuePoints.Add(new Point(5, 15));
                    NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(continuePoints, true, "");
                }
                SetInkCanvasBackground(false);
                clearButton_Click(this, null);
            }
            else if (e.CommandType == CommandType.Eraser)
            {
                SetInkCanvasBackground(false);
                // Local erasing uses the built-in point eraser with a 30 by 30 ellipse, and the
                // same width is set on the drawing attributes.
                mInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                mInkCanvas.UseCustomCursor = false;

                var shape = new System.Windows.Ink.EllipseStylusShape(ERASER_WIDTH, ERASER_WIDTH);
                mInkCanvas.EraserShape = shape;
                mInkCanvas.DefaultDrawingAttributes.Width = ERASER_WIDTH;
                mInkCanvas.DefaultDrawingAttributes.Height = ERASER_WIDTH;
            }			
            else if (e.CommandType == CommandType.Mouse)
            {
                // Mouse mode turns inking off and uses a fully transparent background, while the
                // drawing tools use white at opacity 0.01.
                SetInkCanvasBackground(true);
                mInkCanvas.UseCustomCursor = false;
                mInkCanvas.EditingMode = InkCanvasEditingMode.None;
            }
            else
            {
                // Pencil and highlighter take their width from CalcDrawWidth and their color from
                // the toolbar. FitToCurve is off, so strokes follow the raw points.
                SetInkCanvasBackground(false);
                mInkCanvas.DefaultDrawingAttributes.FitToCurve = false;
                CalcDrawWidth(e.CommandType);
                SetColorForInkCanvas();
                mInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                mInkCanvas.Cursor = Cursors.Pen;
                mInkCanvas.UseCustomCursor = true;
            }
        }

        /// <summary>
        /// Sets the local pen size for a tool. On the receiving side the scale is the ratio between
        /// the original video size and the first layout cell, or 1 if there is no stream info or
        /// loaded cell; on the sending side the system scale replaces it. Tools other than pencil,
        /// highlighter and eraser leave the size unchanged.
        /// </summary>
        private void CalcDrawWidth(CommandType type)
        {
            double ratio = 1.0f;
            if (AnnotationService.GetService().AnnotationVideoStreamInfo != null)
            {
                var cells = AppUtils.FindChild<LayoutCell>(AppUIState.getIntance().CallSessionWindow, "borderIndex1");
                LayoutCell firstCell = cells?.FirstOrDefault();
                if (firstCell != null && firstCell.IsLoaded)
                {
                    //当前比例
                    double originalWidth = AnnotationService.GetService().AnnotationVideoStreamInfo.originalWidth;
                    double originalHeight = AnnotationService.GetService().AnnotationVideoStreamInfo.originalHeight;
                    double actualWidth = firstCell.ActualWidth;
                    double actualHeight = firstCell.ActualHeight;
                    ratio = AppUtils.ScalingRatio(originalWidth, originalHeight, actualWidth, actualHeight);
                }
            }
            log.Info($"CalcDrawWidth ratio:{ratio},mIsContentSending:{mIsContentSending}");
            if (!mIsContentSending)
            {
                if (type == CommandType.Pencil)
                {
                    SetDrawAttributes(ratio, PENCIL_WIDTH);
                }
                else if (type == CommandType.Highlighter)
                {
                    SetDrawAttributes(ratio, HIGHLIGHTER_WIDTH);
                }
                else if (type == CommandType.Eraser)
                {
                    SetDrawAttributes(ratio, ERASER_WIDTH);
                }
            }
            else
            {
                ratio = AppUtils.GetSystemScale();
                log.Info($"CalcDrawWidth ratio:{ratio}");
                if (type == CommandType.Pencil)
                {
                    SetDrawAttributes(ratio, PENCIL_WIDTH);
                }
                else if (type == CommandType.Highlighter)
                {
                    SetDrawAttributes(ratio, HIGHLIGHTER_WIDTH);
                }
                else if (type == CommandType.Eraser)
                {
                    SetDrawAttributes(ratio, ERASER_WIDTH);
                }
            }
        }

        /// <summary>
        /// Records the unscaled width as the value sent with new lines, then divides it by the
        /// scale for the local pen. Example: highlighter 18 at scale 1.5 gives 12. A scale of zero
        /// or below counts as 1, and the result is clamped between DrawingAttributes.MinWidth and
        /// MaxHeight.
        /// </summary>
        private void SetDrawAttributes(double ratio, int width)
        {
            AnnotationService.GetService().CurrentAnnoWidth = width;
            if (ratio <= 0)
            {
                ratio = 1;
            }
            double targetValue = width / ratio;
            log.Info($"SetDrawAttributes width:{width},ratio:{ratio}, targetValue:{targetValue}");
            if (targetValue < DrawingAttributes.MinWidth)
            {
                targetValue = DrawingAttributes.MinWidth;
            }
            else if (targetValue > DrawingAttributes.MaxHeight)
            {
                targetValue = DrawingAttributes.MaxHeight;
            }

            mInkCanvas.DefaultDrawingAttributes.Width = targetValue;
            mInkCanvas.DefaultDrawingAttributes.Height = targetValue;
        }

        /// <summary>
        /// 设置inkCanvas的背景色是否透明
        /// </summary>
        /// <param name="isTransparent">是否透明</param>
        private void SetInkCanvasBackground(bool isTransparent)
        {
            if (isTransparent)
            {
                mInkCanvas.Background = Brushes.Transparent;
            }
            else
            {
                SolidColorBrush brush = new SolidColorBrush(Colors.White);
                brush.Opacity = 0.01;
                mInkCanvas.Background = brush;
            }
        }

        /// <summary>
        /// Runs when a local ink stroke is finished, and only on the side not sending content. The
        /// stroke is registered under a new UUID, which also becomes mCurLineUUID for the closing
        /// batch.
        /// </summary>
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (!mIsContentSending)
            {
                mUUID_StrokeDict.Add(generateCurLineUUID(), e.Stroke);

                // Strokes tagged with a server line id, and strokes made outside Ink mode, are
                // registered but not sent. Eraser drags are closed in the mouse-up handler
                // instead.
                if (e.Stroke.ContainsPropertyData(mlinePropertyid) || mInkCanvas.EditingMode != InkCanvasEditingMode.Ink)
                {
                    return;
                }

                var updatePoints = new List<Point>();
                var pointCollection = e.Stroke.StylusPoints;
                // Walks backward from the last stylus point down to index 1. The closing batch
                // therefore holds up to four tail points, newest first, each more than 3 units
                // from the one kept before it.
                for (int i = pointCollection.Count - 1; i > 0; i--)
                {
                    var tmpPoint = ConvertToRatioPoint(new Point(pointCollection[i].X, pointCollection[i].Y));
                    if (updatePoints.Count == 0)
                    {
                        updatePoints.Add(tmpPoint);
                    }
                    else
                    {
                        // 避免绘制过程中出现Stylus is not down对应的TreeSimplify异常
                        if (IsDistanceMatched(tmpPoint, updatePoints[updatePoints.Count - 1]))
                        {
                            updatePoints.Add(tmpPoint);
                        }
                    }
                    // 避免画线过密导致一直continue,导致最后一点收不到结束标志而停止,故限定每次批量次数
                    if (updatePoints.Count >= 4)
                    {
                        break;
                    }
                }
                // Sent with the end flag set, unlike the mid-drag batches. The UUID is the key
                // that onAnnotationNotifyLineRecved later looks up by cid.
                NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(updatePoints, true, mCurLineUUID);

                // 标记为false,开始下一条线
                mIsFirstAlreadySend = false;

                // 如果本端同步对端划线,正常情况下会收到回调,开始划线,但有可能由于程序bug,没有响应回调造成本端锁死.
                mIgnoreSelfLineFromServer = true;
            }
        }


        /// <summary>
        /// Starts a drag for any drawing tool. It drops leftover points, refreshes the pen size in
        /// case the scale changed, and records the press point in 0–1000 coordinates. It runs on
        /// both sides, but only the non-sending side sends.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && cmdType != CommandType.Mouse)
            {
                mDrawingPointList.Clear();
                CalcDrawWidth(cmdType);
                log.Info($"inkCanvas_PreviewMouseLeftButtonDown{mInkCanvas.DefaultDrawingAttributes.Width}");
                Point curPoint = e.GetPosition(mInkCanvas);
                Point realPoint = ConvertToRatioPoint(curPoint);
                mDrawingPointList.Add(realPoint);
            }
        }

        /// <summary>
        /// Collects normalized points during a drag on the non-sending side, dropping points within
        /// 3 units of the last kept one. Every fourth kept point sends a batch: the first opens the
        /// line with color and width, and later ones continue it without the end flag.
        /// </summary>
        private void inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!mIsContentSending)
            {
                if (e.LeftButton == MouseButtonState.Pressed && cmdType != CommandType.Mouse && (mInkCanvas.EditingMode == InkCanvasEditingMode.Ink || mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint))
                {
                    Point curPoint = e.GetPosition(mInkCanvas);
                    Point realPoint = ConvertToRatioPoint(curPoint);
                    if (mDrawingPointList.Count == 0)
                    {
                        mDrawingPointList.Add(realPoint);
                    }
                    else
                    {
                        // 避免绘制过程中出现Stylus is not down对应的TreeSimplify异常
                        if (IsDistanceMatched(realPoint, mDrawingPointList[mDrawingPointList.Count - 1]))
                        {
                            mDrawingPointList.Add(realPoint);
                        }
                    }

                    if (mDrawingPointList.Count >= 4)
                    {
                        List<Point> points = new List<Point>();
                        points.AddRange(mDrawingPointList);
                        mDrawingPointList.Clear();
                        if (!mIsFirstAlreadySend)
                        {
                            string colorStr = String.Empty;
                            if (mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                            {
                                // An ink color not found in mColorDictionary gives an empty color
                                // string.
                                colorStr = ConvertToRGBAColorString(mInkCanvas.DefaultDrawingAttributes.Color);
                            }
                            else if (mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                            {
                                colorStr = mColorDictionary[WhiteboardColorType.White].RgbaStr;
                            }
                            AnnotationService.GetService().StartAnnotationDrawing(colorStr, AnnotationService.GetService().CurrentAnnoWidth, points, "");
                            mIsFirstAlreadySend = true;
                        }
                        else
                        {
                            NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(points, false, "");
                        }

                        mIgnoreSelfLineFromServer = true;
                    }
                }
            }
            // Shows the system cursor again on every move, in any mode.
            UICommons.Base.Win32.ShowCursor(true);
        }

        /// <summary>
        /// Finishes an eraser drag. The buffered points plus the release point go out as the
        /// closing batch, and the next drag opens a new line. Ink strokes are closed by
        /// inkCanvas_StrokeCollected instead.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!mIsContentSending)
            {
                if (mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                {
                    List<Point> points = new List<Point>();
                    points.AddRange(mDrawingPointList);

                    Point curPoint = e.GetPosition(mInkCanvas);
                    Point realPoint = ConvertToRatioPoint(curPoint);
                    points.Add(realPoint);
                    NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(points, true, "");
                    mDrawingPointList.Clear();
                    mIsFirstAlreadySend = false;
                }
            }
        }

        private string mCurLineUUID;

        /// <summary>
        /// Creates a 32-digit hexadecimal id without hyphens and keeps it in mCurLineUUID for the
        /// closing batch.
        /// </summary>
        private string generateCurLineUUID()
        {
            mCurLineUUID = Guid.NewGuid().ToString("N");
            return mCurLineUUID;
        }


        /// <summary>
        /// Applies a remote eraser line. Points on the 0–1000 grid become canvas pixels, each
        /// stroke is cut by the ellipse along that path, and the surviving pieces replace the whole
        /// stroke collection. Strokes erased completely drop out.
        /// </summary>
        private void EraseLineByPointsFromServer(WhiteboardPoint[] points, double eraserWidth)
        {
            List<Point> tmpPoints = new List<Point>();
            foreach (var point in points)
            {
                // 把屏幕缩放比例转换为分变率坐标的缩放比例(缩放坐标和缩放倍数不是一致的概念)
                var tmp = ConvertToCanvasPoint(new Point(point.x, point.y));
                tmpPoints.Add(tmp);
            }

            StrokeCollection collection = new StrokeCollection();
            EllipseStylusShape eraserShape = new EllipseStylusShape(eraserWidth, eraserWidth);
            foreach (var stroke in mInkCanvas.Strokes)
            {
                StrokeCollection newCollection = stroke.GetEraseResult(tmpPoints, eraserShape);
                if (newCollection.Count > 0)
                {
                    collection.Add(newCollection);
                }
            }
            mInkCanvas.Strokes = collection;
        }

        /// <summary>
        /// Draws a remote line. If a stroke tagged with the same line id (compared ignoring case)
        /// exists, the points are appended to it; otherwise a new stroke is made from the cached
        /// attributes and tagged with the id.
        /// </summary>
        private void DrawLineByPointsFromServer(WhiteboardPoint[] points, string lineId)
        {
            StylusPointCollection pointCollection = new StylusPointCollection();
            foreach (var point in points)
            {
                // 把屏幕缩放比例转换为分变率坐标的缩放比例(缩放坐标和缩放倍数不是一致的概念)
                var tmp = ConvertToCanvasPoint(new Point(point.x, point.y));
                pointCollection.Add(new StylusPoint(tmp.X, tmp.Y));
            }

            var isStrokeExisted = false;
            foreach (var stroke in mInkCanvas.Strokes)
            {
                if (stroke.ContainsPropertyData(mlinePropertyid))
                {
                    var storeLineId = stroke.GetPropertyData(mlinePropertyid);
                    if (storeLineId != null)
                    {
                        if (storeLineId.ToString().Equals(lineId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            stroke.StylusPoints.Add(pointCollection);
                            isStrokeExisted = true;
                            break;
                        }
                    }
                }
            }

            if (!isStrokeExisted)
            {
                // The cached width is divided by the video-to-cell ratio on the receiving side or
                // by the system scale on the sending side, as CalcDrawWidth does for local pens.
                double ratio = 1;
                var drawingAttr = mlineDrawingAttributeDict[lineId];
                if (AnnotationService.GetService().AnnotationVideoStreamInfo != null && AppUIState.getIntance().CallSessionWindow != null)
                {
                    var cells = AppUtils.FindChild<LayoutCell>(AppUIState.getIntance().CallSessionWindow, "borderIndex1");
                    LayoutCell firstCell = cells?.FirstOrDefault();
                    if (firstCell != null)
                    {
                        //当前比例
                        double originalWidth = AnnotationService.GetService().AnnotationVideoStreamInfo.originalWidth;
                        double originalHeight = AnnotationService.GetService().AnnotationVideoStreamInfo.originalHeight;
                        double actualWidth = firstCell.ActualWidth;
                        double actualHeight = firstCell.ActualHeight;
                        ratio = AppUtils.ScalingRatio(originalWidth, originalHeight, actualWidth, actualHeight);
                    }
                }
                if (!mIsContentSending)
                {
                    drawingAttr.Width = drawingAttr.Width / ratio;
                    drawingAttr.Height = drawingAttr.Height / ratio;
                }
                else
                {
                    ratio = AppUtils.GetSystemScale();
                    drawingAttr.Width = drawingAttr.Width / ratio;
                    drawingAttr.Height = drawingAttr.Height / ratio;
                }
                var stroke = new Stroke(pointCollection, drawingAttr);
                stroke.AddPropertyData(mlinePropertyid, lineId);
                mInkCanvas.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// Reads mToolbar, so it only works after InitializeToolbar has run.
        /// </summary>
        private void SetColorForInkCanvas()
        {
            mInkCanvas.DefaultDrawingAttributes.Color = mColorDictionary[mToolbar.CurrentColor].Color;
        }

        /// <summary>
        /// Closes the owned toolbar together with this window.
        /// </summary>
        private void WhiteboardWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mToolbar?.Close();
        }

        /// <summary>
        /// Setting IsClosed ends the polling loop started in Window_Loaded.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
            log.Info("AnnotationWindow closed");
        }

        /// <summary>
        /// A call index of -1 means there is no call, so nothing is stopped.
        /// </summary>
        private void StopSending()
        {
            if (CallService.GetService().CallIndex == -1)
            {
                log.Info("StopSendingContentExecute invalid call index");
                return;
            }
            NemoServiceFactory.getNemoService()?.stopAnnotation(CallService.GetService().CallIndex);
        }

        /// <summary>
        /// Joins the sender uid and line sequence; for example, uid u1@DESK and seq 7 give
        /// u1@DESK&amp;seq=7. This is how lines from different senders or sequences are kept apart.
        /// </summary>
        private string GetLineId(string uid, int lineSeq)
        {
            var ret = $"{uid}&seq={lineSeq}";
            return ret;
        }

        /// <summary>
        /// Stores the server color and raw width for a line, replacing earlier attributes for the
        /// same id; scaling is left to the drawing code.
        /// </summary>
        private void UpdateLineDrawingAttributeDict(string lineId, string definedColorStr, int definedWidth)
        {
            var drawingAttr = new DrawingAttributes();
            drawingAttr.Color = ConvertToColor(definedColorStr);
            drawingAttr.Width = definedWidth;
            drawingAttr.Height = definedWidth;
            drawingAttr.FitToCurve = false;

            if (mlineDrawingAttributeDict.ContainsKey(lineId))
            {
                mlineDrawingAttributeDict[lineId] = drawingAttr;
            }
            else
            {
                mlineDrawingAttributeDict.Add(lineId, drawingAttr);
            }
        }

        private void SetResolution(int width, int height)
        {
        }

        /// <summary>
        /// The own uid in the form used inside remote line ids, compared against data.id to
        /// recognize echoed own lines.
        /// </summary>
        private string CurrentUid
        {
            get
            {
                return $"{AccountService.GetService().UserProfile.id}@DESK";
            }
        }

        /// <summary>
        /// Clears the local canvas and asks the service to clear the shared annotation.
        /// </summary>
        public void ClearAnnotation()
        {
            mInkCanvas.Strokes.Clear();
            NemoServiceFactory.getNemoService()?.clearAnnotation();
        }


        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearAnnotation();
        }

        /// <summary>
        /// FindResource throws when the key is missing.
        /// </summary>
        private string GetStringFromResource(string stringId)
        {
            return Application.Current.FindResource(stringId).ToString();
        }

        //dpi缩放倍数，主要是处理双屏下分享时，分享窗口在副屏的情况，让标注界面的大小刚好等于共享画面大小
        private double GetCurrentDPI(HWND? originWinHandle = null)
        {
            // Returns the horizontal DPI of the given window, or of the main window when none is
            // given, as a factor of 96. Example: 144 DPI gives 1.5.
            double curDPI = 1.0;

            if (originWinHandle == null)
            {
                originWinHandle = (new WindowInteropHelper(Application.Current.MainWindow)).Handle;
            }
            if (originWinHandle != null)
            {
                using (Graphics currentGraphics = Graphics.FromHwnd(originWinHandle.Value))
                {
                    if (currentGraphics != null)
                    {
                        curDPI = currentGraphics.DpiX / 96.0f;
                    }
                }
            }

            return curDPI;
        }

        /// <summary>
        /// True when the points differ by more than 3 on either axis. Example: (13,12) against
        /// (10,10) is too close, while (14,10) is kept.
        /// </summary>
        private bool IsDistanceMatched(Point srcPoint, Point targetPoint)
        {
            bool ret = false;
            var x = srcPoint.X - targetPoint.X;
            var y = srcPoint.Y - targetPoint.Y;
            if ((x < -3 || x > 3) || (y < -3 || y > 3))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Reverse lookup from a WPF color to its table string. Unknown colors give an empty
        /// string, which is then sent as the line color.
        /// </summary>
        private string ConvertToRGBAColorString(Color color)
        {
            string ret = "";

            foreach (WhiteboardColorType type in mColorDictionary.Keys)
            {
                if (mColorDictionary[type].Color == color)
                {
                    ret = mColorDictionary[type].RgbaStr;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Turns a server color string into a WPF color. Strings made only of # and zeros, such as
        /// #00000000, are read as #0 and map to white, the eraser color; other strings must match a
        /// table entry exactly.
        /// </summary>
        private Color ConvertToColor(string rgbaStr)
        {
            Color ret = new Color();
            bool isMatched = false;

            var tmp = rgbaStr.Replace("0", "");
            if (tmp.Equals("#"))
            {
                tmp = "#0";
            }
            else
            {
                tmp = rgbaStr;
            }

            foreach (WhiteboardColorType type in mColorDictionary.Keys)
            {
                if (mColorDictionary[type].RgbaStr == tmp)
                {
                    ret = mColorDictionary[type].Color;
                    isMatched = true;
                    break;
                }
            }

            if (!isMatched)
            {

                // Unmatched strings are parsed with ColorTranslator and rebuilt with the parsed B
                // as alpha, A as red, R as green and G as blue, reading the hex as red, green,
                // blue, alpha.
                System.Drawing.Color stylyoColor = ColorTranslator.FromHtml(rgbaStr);
                ret = Color.FromArgb(stylyoColor.B, stylyoColor.A, stylyoColor.R, stylyoColor.G);
            }

            return ret;
        }

        /// <summary>
        /// Maps canvas pixels onto a 0–1000 grid using the canvas's explicit size. Example: x 480
        /// on a canvas 1920 wide gives 250.
        /// </summary>
        private Point ConvertToRatioPoint(Point point)
        {
            // 把屏幕缩放比例转换为分变率坐标的缩放比例(缩放坐标和缩放倍数不是一致的概念)
            var ret = new Point((point.X * 1000.0f * 1.0f) / (mInkCanvas.Width), (point.Y * 1000.0f * 1.0f) / (mInkCanvas.Height));
            return ret;
        }

        /// <summary>
        /// Inverse of ConvertToRatioPoint, but it uses the rendered size. Example: 250 on a canvas
        /// rendered 1280 wide gives 320.
        /// </summary>
        private Point ConvertToCanvasPoint(Point point)
        {
            var xRatio = point.X * 1.0f / 1000;
            var yRatio = point.Y * 1.0f / 1000;
            var ret = new Point((xRatio * mInkCanvas.ActualWidth) * 1.0f, (yRatio * mInkCanvas.ActualHeight) * 1.0f);
            return ret;
        }

        /// <summary>
        /// Scales a width given in thousandths of the canvas width to pixels. Example: 30 on a
        /// canvas 1920 wide gives 57.6.
        /// </summary>
        private double ConvertToCanvasValue(double width)
        {
            var xRatio = width * mInkCanvas.ActualWidth * (1.0f) / 1000;
            return xRatio;
        }

        /// <summary>
        /// The window the polling loop currently uses as owner, and the last area it applied, so
        /// the loop acts only on changes.
        /// </summary>
        private HWND mCurHostHnd;
        private UICommons.Base.Win32.RECT mTempRc;
        /// <summary>
        /// Set by the owner of this window for category 5 sharing, to supply the captured window
        /// handle and its capture area.
        /// </summary>
        public Func<HWND> GetRegionCaptureWinHandle;
        public Func<System.Drawing.Rectangle?> GetRegionCaptureWinCapRegion;

        /// <summary>
        /// On load, registers this window's handle with the service's capture settings and starts
        /// the follow loop when needed. It then creates the toolbar, places the window for its
        /// role, and only then hooks up the canvas mouse handlers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            var interopHelper = new WindowInteropHelper(this);
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(interopHelper.Handle, true);
            NemoServiceFactory.getNemoService().SetNotIgnoreCaptureWnd(interopHelper.Handle);

            if (mIsContentSending && (ContentService.GetService().ShareAppSelectedItem?.category == 4 || ContentService.GetService().ShareAppSelectedItem?.category == 5))
            {
                // The follow loop runs on a worker thread. It checks first after 200 ms and then
                // every 2 s until IsClosed, and reads or changes UI state only through the
                // dispatcher.
                var task = Task.Run(() =>
                {
                    bool isFirstCheck = false;
                    while (!IsClosed)
                    {
                        if (!isFirstCheck)
                        {
                            isFirstCheck = true;
                            Thread.Sleep(200);
                        }
                        else
                        {
                            Thread.Sleep(2000);
                        }
                        var visibility = Dispatcher.Invoke(() => this.Visibility);
                        if (visibility != Visibility.Visible)
                        {
                            continue;
                        }

                        Rectangle newRectangle = new System.Drawing.Rectangle();
                        UICommons.Base.Win32.RECT rect = new UICommons.Base.Win32.RECT(0, 0, 0, 0);

                        IntPtr newAppHostWindowHandle = IntPtr.Zero;
                        HWND? appTopmostWindowHandle = null;
                        // Category 4 follows the service's app-sharing window, falling back to the
                        // selected item's main window, and owns the window to it directly.
                        // Category 5 asks the owner callback for the captured window and owns to
                        // the service's topmost window for it. A missing handle skips the round.
                        if (ContentService.GetService().ShareAppSelectedItem?.category == 4)
                        {
                            newAppHostWindowHandle = NemoServiceFactory.getNemoService()?.GetAppSharingWnd() ?? ContentService.GetService().ShareAppSelectedItem.HAppMainWnd;
                            appTopmostWindowHandle = newAppHostWindowHandle;
                        }
                        else
                        {
                            var captureWinHandle = GetRegionCaptureWinHandle?.Invoke();
                            if (captureWinHandle == null)
                            {
                                continue;
                            }
                            newAppHostWindowHandle = captureWinHandle.Value;
                            appTopmostWindowHandle = NemoServiceFactory.getNemoService()?.GetAppTopmostWindow(newAppHostWindowHandle);
                        }

                        if (appTopmostWindowHandle == null)
                        {
                            log.Error("appTopmostWindowHandle is null.");
                            continue;
                        }
                        // Together the two branches re-own the window whenever the topmost handle
                        // differs from mCurHostHnd. The window is hidden while its owner changes
                        // and shown again only if it is still loaded.
                        if (newAppHostWindowHandle != appTopmostWindowHandle && mCurHostHnd != appTopmostWindowHandle)
                        {
                            mCurHostHnd = appTopmostWindowHandle.Value;
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    this.Hide();
                                    var helper = new WindowInteropHelper(this);
                                    helper.Owner = appTopmostWindowHandle.Value;
                                    if (this.IsLoaded)
                                    {
                                        this.Show();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error("ex: ", ex);
                                }
                            }));
                        }
                        else if (((newAppHostWindowHandle == appTopmostWindowHandle) && (mCurHostHnd != newAppHostWindowHandle)))
                        {
                            mCurHostHnd = newAppHostWindowHandle;
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    this.Hide();
                                    var helper = new WindowInteropHelper(this);
                                    helper.Owner = appTopmostWindowHandle.Value;
                                    if (this.IsLoaded)
                                    {
                                        this.Show();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error("ex: ", ex);
                                }
                            }));
                        }

                        // 获取应用共享窗口区域
                        if (ContentService.GetService().ShareAppSelectedItem?.category == 4)
                        {
                            // Category 4 reads the visible area of mCurHostHnd; category 5 asks
                            // the owner callback on the UI thread and uses an empty rectangle if
                            // it gives none.
                            ContentService.GetService().GetAppWindowVisibleArea(mCurHostHnd, ref newRectangle);
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                newRectangle = GetRegionCaptureWinCapRegion?.Invoke() ?? new System.Drawing.Rectangle();
                            });
                        }
                        rect.Left = newRectangle.Left;
                        rect.Top = newRectangle.Top;
                        rect.Right = newRectangle.Right;
                        rect.Bottom = newRectangle.Bottom;

                        // Screen pixels become device-independent units using the host window's
                        // DPI. Example: a 1920 by 1080 area at 144 DPI becomes 1280 by 720.
                        double scale = GetCurrentDPI(mCurHostHnd);
                        rect.Left = (int)((double)rect.Left / scale);
                        rect.Top = (int)((double)rect.Top / scale);
                        rect.Right = (int)((double)rect.Right / scale);
                        rect.Bottom = (int)((double)rect.Bottom / scale);

                        // Only a changed area resizes the window, at idle priority; mTempRc is
                        // updated every round.
                        if (rect.Left != mTempRc.Left || rect.Top != mTempRc.Top || rect.Right != mTempRc.Right ||
                            rect.Bottom != mTempRc.Bottom)
                        {
                            var area = new System.Windows.Rect(rect.Left, rect.Top, (double)rect.Right - rect.Left, (double)rect.Bottom - rect.Top);
                            System.Windows.Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
                            {
                                SetWindowSize(area);
                            });
                        }
                        mTempRc = rect;
                    }
                });
            }

            InitializeToolbar();

            // Placement depends on role. Category 5 is owned by the captured window and kept
            // topmost; category 4 is owned by the shared item's main window and not topmost. Any
            // other sending maximizes the window and keeps it topmost, while the receiving side
            // gets a normal window owned by the call session window once that is loaded.
            if (mIsContentSending)
            {
                if (ContentService.GetService().ShareAppSelectedItem.category == 4 || ContentService.GetService().ShareAppSelectedItem.category == 5)
                {
                    WindowState = WindowState.Normal;
                    WindowInteropHelper helper = new WindowInteropHelper(this);
                    if (ContentService.GetService().ShareAppSelectedItem.category == 5)
                    {
                        var appMainWindowHandle = GetRegionCaptureWinHandle.Invoke();
                        helper.Owner = appMainWindowHandle;
                    Topmost = true;
                }
                        else
                {
                        helper.Owner = ContentService.GetService().ShareAppSelectedItem.HAppMainWnd;
                        Topmost = false;

                }
            }
            else
            {
                    WindowState = WindowState.Maximized;
                Topmost = true;
            }
            }
            else
            {
                WindowState = WindowState.Normal;
                if (AppUIState.getIntance().CallSessionWindow.IsLoaded)
                {
                    Owner = AppUIState.getIntance().CallSessionWindow;
                }
                Topmost = false;

            }
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            // If a drawing tool was already chosen, the pen cursor is restored.
            if (cmdType != CommandType.Mouse)
            {
                mInkCanvas.Cursor = Cursors.Pen;
                mInkCanvas.UseCustomCursor = true;
            }
            // The handlers are attached here, so no input is collected before this point.
            mInkCanvas.PreviewMouseLeftButtonDown += inkCanvas_PreviewMouseLeftButtonDown;
            mInkCanvas.PreviewMouseMove += inkCanvas_PreviewMouseMove;
            mInkCanvas.StrokeCollected += inkCanvas_StrokeCollected;
            mInkCanvas.PreviewMouseLeftButtonUp += inkCanvas_PreviewMouseLeftButtonUp;
        }

        private void AnnotationWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A maximized window gets a 7-unit border, and any other state gets none.
            if (WindowState == WindowState.Maximized)
            {
                this.BorderThickness = new Thickness(7);
            }
            else
            {
                this.BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// Makes the next local batch open a new line through StartAnnotationDrawing.
        /// </summary>
        public void ReStartAnnotation()
        {
            mIsFirstAlreadySend = false;
        }
    }
}
