/*
 * Holds bindable state for choosing or entering a server: name, host and port texts, a list of
 * available servers with the selected one, visibility and read-only flags for the host and port
 * inputs, hints, and a connection flag. Selecting a server copies its fields into the text
 * properties, so the inputs show the choice; editing those texts afterwards does not change the
 * selected server object. Other setters only store the value and raise a change notification named
 * after the property.
 */
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using VellaLix.Utils;

namespace FenmeVex.Model
{
    public class ServerModel : ObservableObject
    {
        /// <summary>
        /// The default "Name" matches the Name member of CustomServer that SelectedCustomServer
        /// reads; it is exposed through ServersDisplayPath.
        /// </summary>
        private string serversDisplayPath = "Name";

        private string serverName;

        private string serverHost;
        private string serverHttpPort;
        private string serverHttpsPort;

        private ObservableCollection<CustomServer> availableServers = new ObservableCollection<CustomServer>();

        private CustomServer selectedCustomServer;
        /// <summary>
        /// Host entry starts with the selectable control shown and the editable one collapsed; a
        /// caller switching modes must set both flags, since neither setter touches the other.
        /// </summary>
        private Visibility editableHostVisibility = Visibility.Collapsed;
        private Visibility selectHostVisibility = Visibility.Visible;
        private Visibility mServerPortVisibility = Visibility.Visible;
        /// <summary>
        /// Defaults to false, so the port inputs start editable.
        /// </summary>
        private bool isServerPortReadOnly;

        public string ServerName
        {
            get {return serverName;}
            set
            {
                serverName = value;
                RaisePropertyChanged("ServerName");
            }
        }

        public string ServerHost
        {
            get { return serverHost; }
            set
            {
                serverHost = value;
                RaisePropertyChanged("ServerHost");
            }
        }

        public string ServerHttpPort
        {
            get { return serverHttpPort; }
            set
            {
                serverHttpPort = value;
                RaisePropertyChanged("ServerHttpPort");
            }
        }

        public string ServerHttpsPort
        {
            get { return serverHttpsPort; }
            set
            {
                serverHttpsPort = value;
                RaisePropertyChanged("ServerHttpsPort");
            }
        }

        public Visibility ServerPortVisibility
        {
            get
            {
                return mServerPortVisibility;
            }
            set
            {
                mServerPortVisibility = value ;
                RaisePropertyChanged("ServerPortVisibility");
            }
        }

        public CustomServer SelectedCustomServer
        {
            get { return selectedCustomServer; }
            set
            {
                // Null is ignored: the previous selection and the copied texts stay, and no
                // notification is raised, so a bound list losing its selection does not wipe the
                // inputs.
                if (value != null)
                {
                    selectedCustomServer = value;
                    // Each assignment raises its own notification before SelectedCustomServer's
                    // does, so a handler for SelectedCustomServer sees the copied texts already in
                    // place. The ports are converted with ToString; for example, a port of 8080
                    // becomes "8080".
                    ServerHost = value.Host;

                    ServerName = value.Name;
                    ServerHttpPort = value.HttpPort.ToString();
                    ServerHttpsPort = value.HttpsPort.ToString();
                    RaisePropertyChanged("SelectedCustomServer");
                }
            }
        }

        public string ServersDisplayPath
        {
            get { return serversDisplayPath; }
            set
            {
                serversDisplayPath = value;
                RaisePropertyChanged("ServersDisplayPath");
            }
        }

        public ObservableCollection<CustomServer> AvailableServers
        {
            get { return availableServers; }
            set
            {
                availableServers = value;
                RaisePropertyChanged("AvailableServers");
            }
        }

        public Visibility EditableHostVisibility
        {
            get { return editableHostVisibility; }
            set
            {
                editableHostVisibility = value;
                RaisePropertyChanged("EditableHostVisibility");
            }
        }

        public Visibility SelectHostVisibility
        {
            get { return selectHostVisibility; }
            set
            {
                selectHostVisibility = value;
                RaisePropertyChanged("SelectHostVisibility");
            }
        }

        public bool IsServerPortReadOnly
        {
            get { return isServerPortReadOnly; }
            set
            {
                isServerPortReadOnly = value;
                RaisePropertyChanged("IsServerPortReadOnly");
            }
        }

        private string mServerHint;
        public string ServerHint
        {
            get { return mServerHint; }
            set
            {
                mServerHint = value;
                RaisePropertyChanged("ServerHint");
            }
        }

        private Visibility mResetBtnVisibility = Visibility.Visible;
        public Visibility ResetBtnVisibility
        {
            get
            {
                return mResetBtnVisibility;
            }

            set
            {
                mResetBtnVisibility = value;
                RaisePropertyChanged("ResetBtnVisibility");
            }
        }

        /// <summary>
        /// A plain flag with no logic here; whatever sets it decides when the server counts as
        /// connected.
        /// </summary>
        private bool mIsServerConnected;
        public bool IsServerConnected
        {
            get
            {
                return mIsServerConnected;
            }

            set
            {
                mIsServerConnected = value;
                RaisePropertyChanged("IsServerConnected");
            }
        }

        /// <summary>
        /// Read from resources when the model is constructed; a later assignment replaces it for
        /// this instance only.
        /// </summary>
        private string mServerAddressHint = Res.GetString("setServerAddressHint");
        public string ServerAddressHint
        {
            get
            {
                return mServerAddressHint;
            }
            set
            {
                mServerAddressHint = value;
                RaisePropertyChanged("ServerAddressHint");
            }
        }

        /// <summary>
        /// Starts Collapsed, so the validation area is hidden until a caller shows it.
        /// </summary>
        private Visibility mServerValidateVisibility = Visibility.Collapsed;

        public Visibility ServerValidateVisibility
        {
            get
            {
                return mServerValidateVisibility;
            }

            set
            {
                mServerValidateVisibility = value;
                RaisePropertyChanged("ServerValidateVisibility");
            }
        }

    }
}
