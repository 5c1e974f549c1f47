/*
 * Stacks notification popups that share one placement target and placement mode, moving older ones
 * as newer ones open or close. AddItem admits a popup into one shared list and wraps it in
 * PopupInfo, whose Opened and Closed handlers raise StateChanged. ReCalculate then moves each
 * earlier entry by that popup's height plus spacing, in one direction or the other. The first
 * popup fixes the container and mode for the group, and a close that empties the list resets both
 * so another group can start. IsShow hides or shows all listed popups at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using log4net;

namespace FenmeVex.View.Utils
{
    ///<summary>
    /// Popup实现上的重叠
    ///</summary>
    [Obsolete]
    class PopupNotifyHelper
    {
        /// <summary>
        /// Kept in insertion order; a change at index i moves only entries 0 to i-1, the ones added
        /// earlier.
        /// </summary>
        private List<PopupInfo> popupList = new List<PopupInfo>();
        private bool isShow = true;
        private PopupFlowDirection flowDirection = PopupFlowDirection.TopToBottom;
        private UIElement container = null;//容器，以下popup出现的位置根据容器来进行控制
        /// <summary>
        /// Placement of the first popup as text; later popups with another placement are refused.
        /// </summary>
        private string PlaceMode = string.Empty;//popup放置方式

        private PopupNotifyHelper()
        {
        }
        private readonly static log4net.ILog log = LogManager.GetLogger(typeof(PopupNotifyHelper).Name);
        private static object lockObj = new object();
        private static PopupNotifyHelper mInstance = null;


        public PopupFlowDirection FlowDirection
        {
            get { return flowDirection; }
            set { flowDirection = value; }
        }

        public UIElement Container
        {
            get { return container; }
            set { container = value; }
        }

        public bool IsShow
        {
            get { return isShow; }
            set
            {
                isShow = value;
                // Showing also reopens popups that were closed, while hiding only collapses their
                // content and leaves them open.
                popupList.ForEach(s =>
                {
                    if (s.RelatedElement != null && s.RelatedElement.Child != null)
                    {
                        s.RelatedElement.Child.Visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed;
                        if (value && !s.RelatedElement.IsOpen)
                            s.RelatedElement.IsOpen = true;
                    }
                });
            }
        }

        public static PopupNotifyHelper GetInstance()
        {
            // Checked again under the lock so two threads racing here create one instance.
            if (mInstance == null)
            {
                lock (lockObj)
                {
                    if (mInstance == null)
                        mInstance = new PopupNotifyHelper();
                }
            }

            return mInstance;
        }

        public bool IsPopupExsist(PopupNotify element)
        {
            if (element == null)
                return false;

            int index = popupList.FindIndex(s =>
            {
                // A popup counts as present when the same instance or one with equal NotifyContent
                // is already listed.
                if (s.RelatedElement == element || s.RelatedElement?.NotifyContent==element?.NotifyContent)
                    return true;

                return false;
            });

            if (index >= 0)
                return true;

            return false;
        }

        public bool AddItem(PopupNotify element)
        {
            if (element == null)
                return false;

            bool removed = IsPopupExsist(element);

            // A duplicate is not added again; only its content visibility is matched to IsShow,
            // and false is returned.
            if (removed)
            {
                if (element?.Child != null)
                {
                    element.Child.Visibility = (isShow == true) ? Visibility.Visible : Visibility.Collapsed;
                }

                return false;
            }
            // The first popup sets the container, and any popup placed against another target is
            // refused.
            if (Container == null)//第一个PopWin进来!
                Container = element.PlacementTarget;

            if (Container != element.PlacementTarget)
                return false;

            if (popupList.Count == 0)//第一个元素的时候记下popup的方式
                PlaceMode = element.Placement.ToString();

            if (PlaceMode != element.Placement.ToString())//不是同一个popupWin进来!
                return false;

            PopupInfo info = new PopupInfo(element);
            popupList.Add(info);
            // Subscribing after adding lets ReCalculate find the entry when its Opened event
            // fires.
            info.StateChanged += ReCalculate;

            // A popup added while hidden has its content collapsed at once.
            if (!isShow && info.RelatedElement.Child != null)
                info.RelatedElement.Child.Visibility = Visibility.Collapsed;
            return true;
        }

        public void RemoveItem(PopupNotify element)
        {
            if (element == null)
                return;

            int index = popupList.FindIndex(s =>
            {
                if (s.RelatedElement == element)
                    return true;

                return false;
            });

            if (index >= 0 && index < popupList.Count)
            {
                // Earlier entries move back by the removed popup's height plus space, for example
                // -(32 + 3) = -35; unlike a close, this does not reset the container or mode when
                // the list empties.
                this.RePlacePopup(index, -(popupList[index].Height + popupList[index].Space));//删除的时候
                popupList?.Remove(popupList[index]);
            }
        }

        public void ClearPopupList()
        {
            this.popupList.Clear();
            // Resetting the container, placement mode and flow direction lets the next AddItem
            // start a new group.
            reNew();
        }

        /// <summary>
        /// Opening shifts earlier popups by +(Height + Space), +35 with the defaults; closing
        /// shifts them by the negative, drops the entry and resets the group once the list is
        /// empty.
        /// </summary>
        private void ReCalculate(PopupInfo info)
        {
            if (info.IsEnable)
            {
                int index = popupList.FindIndex(s =>//获取传递过来的参数
                {
                    if (s == info)
                        return true;

                    return false;
                });

                this.RePlacePopup(index, info.Height + info.Space);
            }
            else
            {
                int index = popupList.FindIndex(s =>//获取传递过来的参数
                {
                    if (s == info)
                        return true;

                    return false;
                });

                this.RePlacePopup(index, -(info.Height + info.Space));

                popupList.Remove(info);

                if (popupList.Count == 0)
                    reNew();
            }
        }

        private void RePlacePopup(int index, double offset)
        {
            // An entry that is not found gives -1 here, and nothing moves.
            if (index < 0 || index >= popupList.Count)
                return;

            for (int i = 0; i < index; i++)
            {
                popupList[i].ChangePosition(offset);
            }
        }

        private void reNew()
        {
            container = null;
            PlaceMode = string.Empty;
            flowDirection = PopupFlowDirection.TopToBottom;
        }

        /// <summary>
        /// 用于切换视频区域没法再popupWin窗口关闭的情况下保持隐藏消失消失！
        /// </summary>
        public void ResetTopState()
        {
            // Each listed popup with content has its topmost state cleared; popups without content
            // are skipped.
            popupList.ForEach(s =>
            {
                if (s.RelatedElement != null && s.RelatedElement.Child != null)
                {
                    s.RelatedElement.SetTopmostState(false);
                }
            });
        }
    }

    /// <summary>
    /// Tracks one popup's size, spacing and open state, and reports each open or close change to
    /// the helper.
    /// </summary>
    class PopupInfo
    {
        private UIElement parentWin = null;//每个Popup属于的视频区域的id
        private bool isEnable = false;//是否生效(开启)
        private string code = string.Empty;
        private PopupNotify relatedElement = null;//与之对应的popup组件的索引
        private double width = 0;
        private double height = 0;
        private int space = 3;

        public event StateChangedHandler StateChanged;

        /// <summary>
        /// A null element leaves every field at its default and attaches no handlers; Height comes
        /// from the content's explicit Height, else theHeight (32), and Width is always theWidth.
        /// </summary>
        public PopupInfo(PopupNotify element, double theWidth = 100, int theHeight = 32, int theSpace = 3)
        {
            if (element == null)
                return;

            RelatedElement = element;
            // Code is the element's hash code as text.
            this.code = element.GetHashCode().ToString();
            this.ParentWin = element.PlacementTarget;
            var temp = element.Child as FrameworkElement;
            Height = temp == null || double.IsNaN(temp.Height) ? theHeight : temp.Height;
            this.Width = theWidth;
            Space = theSpace;
            this.RelatedElement.Closed += new EventHandler(CheckState);
            this.RelatedElement.Opened += new EventHandler(CheckState);
        }

        public UIElement ParentWin
        {
            get { return parentWin; }
            set { parentWin = value; }
        }
        public bool IsEnable
        {
            get { return isEnable; }
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        public PopupNotify RelatedElement
        {
            get { return relatedElement; }
            set { relatedElement = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public int Space
        {
            get { return space; }
            set { space = value; }
        }

        public void ChangePosition(double offset)
        {
            // Positive offsets increase VerticalOffset and move the popup down; negative offsets
            // move it up.
            relatedElement.VerticalOffset += offset;
        }

        private void CheckState(object sender, EventArgs e)
        {
            // Opened or Closed can report the state already recorded; StateChanged is raised only
            // when IsOpen differs from the last value, which starts false.
            if (isEnable == RelatedElement.IsOpen)
                return;

            isEnable = RelatedElement.IsOpen;
            if (StateChanged != null)
                StateChanged(this);
        }
    }
}
