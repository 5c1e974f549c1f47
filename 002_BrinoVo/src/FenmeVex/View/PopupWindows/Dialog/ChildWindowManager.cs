/*
 * Tracks the child windows of one owner. Show and ShowDialog register the child, set its Owner
 * when possible and set its startup location, and the owner's Closed handler closes every child
 * still registered.
 */
using System.Collections.Generic;
using System.Windows;

namespace FenmeVex.View.PopupWindows.Dialog
{
    /// <summary>
    /// 一个窗口打开的子窗口：设好 Owner 和位置后显示，所属窗口关闭时把还开着的子窗口一起关掉
    /// </summary>
    public class ChildWindowManager
    {
        private readonly Window mOwner;
        private readonly List<Window> mChildren = new List<Window>();

        public ChildWindowManager(Window owner)
        {
            mOwner = owner;
            mOwner.Closed += (sender, e) =>
            {
                // Loops over a copy because each Close raises the child's Closed handler, which
                // removes it from mChildren.
                foreach (Window child in mChildren.ToArray())
                {
                    child.Close();
                }
            };
        }

        private void Attach(Window child, WindowStartupLocation location)
        {
            if (!mChildren.Contains(child))
            {
                mChildren.Add(child);
                child.Closed += (sender, e) => mChildren.Remove(child);
            }
            // Owner is set only when the child has none, is not the owner itself and the owner is
            // loaded, since WPF rejects an owner window that has not been shown.
            if (child.Owner == null && !ReferenceEquals(child, mOwner) && mOwner.IsLoaded)
            {
                child.Owner = mOwner;
            }
            child.WindowStartupLocation = location;
        }

        public void Show(Window child, WindowStartupLocation location = WindowStartupLocation.CenterOwner)
        {
            Attach(child, location);
            child.Show();
        }

        public bool? ShowDialog(Window child, WindowStartupLocation location)
        {
            Attach(child, location);
            return child.ShowDialog();
        }
    }
}
