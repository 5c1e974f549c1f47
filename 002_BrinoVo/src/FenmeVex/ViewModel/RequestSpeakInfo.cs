/*
 * Backs one request to speak for display. Name and StartTime raise change notifications so the
 * view updates, while startTimeLong, uri and type are plain public fields that raise none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System.Windows.Interop;

using FenmeVex.ViewModel;


namespace FenmeVex.ViewModel
{
    public class RequestSpeakInfo : ObservableObject
    {
        private string name;
        private string startTime;
        /// <summary>
        /// Plain field with no notification; this class never keeps it in step with the StartTime
        /// text.
        /// </summary>
        public Int64 startTimeLong;
        public string uri;
        public string type;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }
    }
}
