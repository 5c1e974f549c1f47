/*
 * Event argument types for the whiteboard toolbar: one carries the command type of a clicked
 * button, the other a chosen color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenmeVex.View
{
    public class ButtonClickEventArgs : EventArgs
    {
        public CommandType CommandType
        {
            get;
            set;
        }

        public ButtonClickEventArgs(CommandType command)
        {
            this.CommandType = command;
        }
    }

    public class ColorEventArgs : EventArgs
    {
        public Color Color { get; set; }
        public ColorEventArgs(Color color)
        {
            this.Color = color;            
        }
    }
}
