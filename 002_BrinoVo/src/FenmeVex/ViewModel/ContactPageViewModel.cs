/*
 * Backs a WPF contacts page: it keeps the enterprise contact list in Devices, builds the grouped
 * list the page shows in Devices4Display, and tracks call, search, sign-in and avatar state.
 * Server sync responses go through updateContactInfo into the local database through the Nemo
 * service. getContactFromDatabase then reloads Devices and the display list from that database,
 * while onDeviceListChanged replaces one device type at a time. The display is rebuilt by
 * updateDisplayFromDevices, updateGroupShowList and generateMatchList, and SearchString switches
 * between the full list and search matches. Avatar downloads finish off the UI thread and are
 * passed to the dispatcher before they touch bound data, and mGroupUserIds caches group membership
 * read from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using FenmeVex.Service;
using VellaLix.Service.Types;
using VellaLix.Module.RestAPI;
using log4net;
using GalaSoft.MvvmLight;
using VellaLix.Service;
using System.Timers;
using System.Windows.Media.Imaging;
using System.Windows;
using FenmeVex.Service.Data;
using FenmeVex.ViewModel.Data;
using FenmeVex.View;
using System.Text.RegularExpressions;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Bindings refresh through MvvmLight's ObservableObject. Several setters skip the notification
    /// when the value is unchanged, while others, such as Devices, Devices4Display,
    /// SeletedGroupName, SeletedGroup, CurrentRecord and RoundImage, raise it on every accepted
    /// assignment.
    /// </summary>
    class ContactPageViewModel : ObservableObject 
    {

        /// <summary>
        /// Milliseconds that CallState stays at CAllStateFailToGetUrl before the one-shot timer
        /// resets it to CallStateInit.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;
        private const int MAX_CALL_RECORD_COUNT = 128;


        /// <summary>
        /// Creates the bound collections up front, so the Clear and Add calls in the loading
        /// methods and the view's bindings have collections to work on before any contact data
        /// arrives.
        /// </summary>
        public ContactPageViewModel()
        {
            devices = new ObservableCollection<DeviceDetail>();
            devices4Display = new ObservableCollection<DeviceDetail>();
            callRecord = new ObservableCollection<CallRecord>();
        }


        #region RecentCall
        /// <summary>
        /// Recent call records. The call-record avatar callback looks entries up here by peer
        /// avatar URL, and reset clears the list.
        /// </summary>
        ObservableCollection<CallRecord> callRecord;

        CallRecord currentRecord;

        // Match with input number in the recents
        ObservableCollection<CallRecord> matchRecord = new ObservableCollection<CallRecord>();
        Regex nonNumberRegex = new Regex("[^0-9]+");

        /// <summary>
        /// Avatar download callback for call records. It finds the first record whose peer avatar
        /// URL equals the downloaded URL and swaps in the decoded image. Dispatcher.Invoke blocks
        /// the calling thread until the UI thread has set the image. Because of the break, only the
        /// first matching record is updated, and a null URL matches nothing.
        /// </summary>
        private void onCallRecordBitmapDownloadCompleted(String url, String localFileName)
        {
            foreach (CallRecord cr in callRecord)
            {
                if ((url != null) && cr.Peer.AvatarUrl.Equals(url))
                {
                    log.Info("update portrait in call record " + url);
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        cr.Image = decodeImage(localFileName);
                    }));
                    break;
                }
            }
        }

        /// <summary>
        /// Loads a BitmapImage from an absolute local path. If building the image throws, it falls
        /// back to the application's imageDefaulContact resource, so callers get the default image
        /// instead of an exception. A relative path makes the Uri constructor throw with
        /// UriKind.Absolute, which also ends in the default.
        /// </summary>
        private BitmapImage decodeImage(String fileName)
        {
            BitmapImage image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception e)
            {
                log.Warn("fail to decode image after download " + fileName, e);
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            return image;
        }
        #endregion

        #region ContactList
        /// <summary>
        /// Master list of every contact kind: groups, devices and users, with no header rows. Every
        /// display list is built from it, and the avatar callback updates images here.
        /// </summary>
        private ObservableCollection<DeviceDetail>
            devices;
        public ObservableCollection<DeviceDetail>
            Devices
        {
            get
            {
                return devices;
            }
            set
            {
                devices = value;
                this.RaisePropertyChanged("Devices");
            }
        }

        /// <summary>
        /// Copied into each DeviceDetail when rows are built. Changing it later does not touch rows
        /// that already exist until the list is rebuilt.
        /// </summary>
        private bool mNoCallFunction = false;
        public bool NoCallFunction
        {
            get
            {
                return mNoCallFunction;
            }
            set
            {
                if (value != mNoCallFunction)
                {
                    mNoCallFunction = value;
                    this.RaisePropertyChanged("NoCallFunction");
                }
            }
        }

        // Current Group Name
        private String mSeletedGroupName = String.Empty;
        /// <summary>
        /// Setting the name also sets SeletedGroup, which is true for any non-empty name, so
        /// bindings on SeletedGroup follow it. updateGroupShowList sets the name, and the loading
        /// methods and clearAllContactData reset it to empty.
        /// </summary>
        public String SeletedGroupName
        {
            get
            {
                return mSeletedGroupName;
            }
            set
            {
                mSeletedGroupName = value;
                SeletedGroup = mSeletedGroupName != String.Empty;
                this.RaisePropertyChanged("SeletedGroupName");
            }
        }

        // Current group Name length > 0. 
        private bool mSeletedGroup = false;
        public bool SeletedGroup
        {
            get
            {
                return mSeletedGroup;
            }
            set
            {
                mSeletedGroup = value;
                this.RaisePropertyChanged("SeletedGroup");
            }
        }

        /// <summary>
        /// What the page actually shows: header rows (ListTitle true, type EDTUnknown, title in
        /// DisplayName) mixed in with contacts. It is rebuilt by updateDisplayFromDevices,
        /// updateGroupShowList, generateMatchList and getContactFromDatabase, and startCall and
        /// updateGroupShowList index into it.
        /// </summary>
        private ObservableCollection<DeviceDetail>
            devices4Display;
        public ObservableCollection<DeviceDetail>
            Devices4Display
        {
            get
            {
                return devices4Display;
            }
            set
            {
                devices4Display = value;
                this.RaisePropertyChanged("Devices4Display");
            }
        }

        // Call State
        private UserCallState mCallState = UserCallState.CallStateInit;
        /// <summary>
        /// Entering CAllStateFailToGetUrl starts a one-shot timer that returns the state to
        /// CallStateInit after FAILURE_CLEAN_INTERVAL. Any other transition stops and discards that
        /// timer. Assigning the current value does nothing, so a repeated failure does not restart
        /// the countdown.
        /// </summary>
        public UserCallState CallState
        {
            get
            {
                return mCallState;
            }
            set
            {
                if (value != mCallState)
                {
                    mCallState = value;
                    this.RaisePropertyChanged("CallState");

                    if (mCallState == UserCallState.CAllStateFailToGetUrl)
                    {
                        startFailureStartTimer();
                    }
                    else
                    {
                        stopFailureStartTimer();
                    }
                }
            }
        }

        /// <summary>
        /// A null value is ignored, so the record cannot be cleared through this property.
        /// Selecting a record copies its peer number into SearchString, which filters
        /// Devices4Display through generateMatchList. That happens only if the number is 20
        /// characters or fewer and differs from the current search.
        /// </summary>
        public CallRecord CurrentRecord
        {
            get
            {
                return currentRecord;
            }
            set
            {
                if (value != null)
                {
                    currentRecord = value;
                    this.RaisePropertyChanged("CurrentRecord");
                    SearchString = CurrentRecord.Peer.Number;
                }
            }
        }

        /// <summary>
        /// Current user's avatar, starting as the imageDefaulContact resource. Null assignments are
        /// ignored, so the binding keeps its last image.
        /// </summary>
        private BitmapImage mRoundImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
        public BitmapImage RoundImage
        {
            get
            {
                return mRoundImage;
            }
            set
            {
                if (value != null)
                {
                    mRoundImage = value;
                    this.RaisePropertyChanged("RoundImage");
                }
            }
        }

        /// <summary>
        /// Empties both in-memory contact lists, clears the selected group, and wipes the
        /// enterprise contact and group-membership tables through the Nemo service. The ?. calls
        /// skip the database part when no service is returned.
        /// </summary>
        private void clearAllContactData()
        {
            Devices.Clear();
            devices4Display.Clear();
            SeletedGroupName = String.Empty;
            NemoServiceFactory.getNemoService()?.dbClearEntContactInfo();
            NemoServiceFactory.getNemoService()?.dbClearAllEntGroupConInfo();
        }

        /// <summary>
        /// Stores contact version 0 with an empty enterprise id for the current user. It uses
        /// mUserID, which onUserProfileChanged sets, so before a profile arrives the row is written
        /// with an empty user id.
        /// </summary>
        public void updataDBContactVersion2Zero()
        {
            EnterpriseContactVersion contactsVersion = new EnterpriseContactVersion();
            contactsVersion.userID = mUserID;
            contactsVersion.enterpriseId = String.Empty;
            contactsVersion.vs = 0;
            NemoServiceFactory.getNemoService()?.dbUpdateContactsVersion(contactsVersion);
        }


        /// <summary>
        /// Applies a server contact sync response to the database rather than to Devices. A null
        /// response clears all contact data and returns true. Otherwise, each profile with syncType
        /// 0 or 2 clears all contact data. The first profile with syncType 0, a non-empty id and an
        /// add section is then written: its version, groups, devices and users. Without such a
        /// profile, the method returns whether anything was cleared. Every path marks the first
        /// download as done.
        /// </summary>
        public bool updateContactInfo(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            if (enterpriseContacts == null)
            {
                log.Error("onEnterContactsEvent enterpriseContacts date is null, error: " + err.ToString());
                mFirstDownLoadContact = false;
                clearAllContactData();
                return true;
            }

            contactProfile profileCrush = null;
            bool bUpdateConList = false;
            // Profiles are handled in order. Clearing happens for each type 0 or 2 profile
            // reached, and the loop stops at the first applicable one. For example, [type 2, type
            // 0 with add] clears twice and then applies the second profile.
            foreach (contactProfile profile in enterpriseContacts.enterprises)
            {
                log.Info("onEnterContactsEvent, syncType : " + profile.syncType.ToString());
                switch (profile.syncType)
                {
                    case 0:
                        clearAllContactData();
                        bUpdateConList = true;
                        break;
                    case 1:
                        // update delta
                        break;
                    case 2:
                        clearAllContactData();
                        bUpdateConList = true;
                        break;
                    case 3:
                        // break mark cp disable , all the data can use.
                        break;
                    default:
                        // do nothing.
                        break;
                }

                if (profile.id.Length > 0 && profile.add != null && profile.syncType == 0)
                {
                    profileCrush = profile;
                    break;
                }
            }

            if (profileCrush == null)
            {
                mFirstDownLoadContact = false;
                return bUpdateConList;
            }

            // Rows collected for one bulk write. Their order is groups, then type 7, 2, 6 and 8
            // devices, then users, tagged 'group', 'bruce', 'nemo', 'h323', 'tvbox' and 'user'.
            List<VellaLix.Service.Types.DBEnterpriseContactInfo> contactInfos = new List<DBEnterpriseContactInfo>();
            if (profileCrush.add != null)
            {
                // Update data version
                EnterpriseContactVersion contactsVersion = new EnterpriseContactVersion();
                // The saved version is the profile's vs under its enterprise id, written before
                // any of the contact rows.
                contactsVersion.userID = mUserID;
                contactsVersion.enterpriseId = profileCrush.id;
                contactsVersion.vs = profileCrush.vs;
                NemoServiceFactory.getNemoService()?.dbUpdateContactsVersion(contactsVersion);

                AddProfile add = profileCrush.add;

                // in case groups is null
                int groupLen = profileCrush.add.groups == null ? 0 : profileCrush.add.groups.Length;
                // update group info
                for (int i = 0; i < groupLen; i++)
                {
                    // A group's member list is its nemo ids followed by its user ids.
                    List<String> userIds = new List<String>();
                    foreach (string nemoId in add.groups[i].nemos)
                    {
                        userIds.Add(nemoId);
                    }

                    foreach (string userId in add.groups[i].users)
                    {
                        userIds.Add(userId);
                    }

                    if (userIds.Count > 0)
                    {
                        // For a group already cached in mGroupUserIds, cached members missing from
                        // the new list are deleted from the database first. bNotInList is set to
                        // true when the cached id was found. Example: cached [a, b, c] and new [b,
                        // c, d] give deleteUserIds [a], and the update that follows stores [b, c,
                        // d].
                        if (mGroupUserIds.ContainsKey(add.groups[i].id))
                        {
                            List<String> deleteUserIds = new List<String>();
                            foreach (string cachedUserId in mGroupUserIds[add.groups[i].id])
                            {
                                bool bNotInList = false;
                                foreach (string userId in userIds)
                                {
                                    if (cachedUserId == userId)
                                    {
                                        bNotInList = true;
                                        break;
                                    }
                                }

                                if (!bNotInList)
                                {
                                    deleteUserIds.Add(cachedUserId);
                                }
                            }

                            if (deleteUserIds.Count > 0)
                            {
                                NemoServiceFactory.getNemoService()?.dbDeleteEntGroupConInfo(add.groups[i].id, deleteUserIds);
                            }
                        }
                    }
                    // The membership write runs even for a group with no members; only the pruning
                    // above needs at least one member.
                    NemoServiceFactory.getNemoService()?.dbUpdateEntGroupConInfo(add.groups[i].id, userIds);

                    // Null conference numbers and names are replaced before the row is built; for
                    // example, a nameless group at index 2 becomes 'Group 2'. The conference
                    // number becomes the group row's number, and empty strings fill the other text
                    // positions.
                    if (add.groups[i].conferenceNumber == null)
                    {
                        add.groups[i].conferenceNumber = String.Empty;
                    }

                    if (add.groups[i].name == null)
                    {
                        add.groups[i].name = "Group " + i.ToString();
                    }

                    DBEnterpriseContactInfo contactInfoGroup = new DBEnterpriseContactInfo(add.groups[i].id, 
                        "", add.groups[i].conferenceNumber, add.groups[i].name, "", "group");
                    contactInfos.Add(contactInfoGroup);
                }

                // Devices are scanned once per type so that each type's rows stay together.
                // Entries whose type is not 7, 2, 6 or 8 are not stored. For example, nemos of
                // types [2, 7, 2] are written as the type 7 entry followed by both type 2 entries.
                int addNemoNum = profileCrush.add.nemos == null ? 0 : profileCrush.add.nemos.Length;

                // update bruce info
                for (int i = 0; i < addNemoNum; i++)
                {
                    if (add.nemos[i].type == 7)
                    {
                        DBEnterpriseContactInfo contactInfo = new DBEnterpriseContactInfo(add.nemos[i].id, add.nemos[i].systemId, add.nemos[i].number,
                            add.nemos[i].name, add.nemos[i].avatar, "bruce");
                        contactInfos.Add(contactInfo);
                    }
                }

                // update nemo info
                for (int i = 0; i < addNemoNum; i++)
                {
                    if (add.nemos[i].type == 2)
                    {
                        DBEnterpriseContactInfo contactInfo = new DBEnterpriseContactInfo(add.nemos[i].id, add.nemos[i].systemId, add.nemos[i].number,
                            add.nemos[i].name, add.nemos[i].avatar, "nemo");
                        contactInfos.Add(contactInfo);
                    }
                }

                // update H323 info
                for (int i = 0; i < addNemoNum; i++)
                {
                    if (add.nemos[i].type == 6)
                    {
                        DBEnterpriseContactInfo contactInfo = new DBEnterpriseContactInfo(add.nemos[i].id, add.nemos[i].systemId, add.nemos[i].number,
                            add.nemos[i].name, add.nemos[i].avatar, "h323");
                        contactInfos.Add(contactInfo);
                    }
                }

                // update tvbox info
                for (int i = 0; i < addNemoNum; i++)
                {
                    if (add.nemos[i].type == 8)
                    {
                        DBEnterpriseContactInfo contactInfo = new DBEnterpriseContactInfo(add.nemos[i].id, add.nemos[i].systemId, add.nemos[i].number,
                            add.nemos[i].name, add.nemos[i].avatar, "tvbox");
                        contactInfos.Add(contactInfo);
                    }
                }

                // in case users is null
                int addUserNum = profileCrush.add.users == null ? 0 : profileCrush.add.users.Length;

                // update user info
                for (int i = 0; i < addUserNum; i++)
                {
                    DBEnterpriseContactInfo contactInfo = new DBEnterpriseContactInfo(add.users[i].id, add.users[i].systemId, add.users[i].phone,
                        add.users[i].name, add.users[i].avatar, "user");
                    contactInfos.Add(contactInfo);
                }
            }

            // Before the write, ids present in Devices but absent from the new rows are deleted
            // from the database, using the same found-flag pattern as the group pruning. Nothing
            // is written when the profile produced no rows.
            if (contactInfos.Count > 0)
            {
                List<string> deleteIds = new List<String>();
                for (int i = 0; i < Devices.Count; i++)
                {
                    bool bNotInList = false;
                    foreach (DBEnterpriseContactInfo contactInfo in contactInfos)
                    {
                        if (contactInfo.id == Devices[i].Info.Id)
                        {
                            bNotInList = true;
                            break;
                        }
                    }

                    if (!bNotInList)
                    {
                        deleteIds.Add(Devices[i].Info.Id);
                    }
                }

                if (deleteIds.Count > 0)
                {
                    NemoServiceFactory.getNemoService()?.dbDeleteEntContactInfoWithIds(deleteIds);
                }

                // Writes all collected rows in one call. The in-memory lists are not refreshed
                // here; getContactFromDatabase reads them back.
                NemoServiceFactory.getNemoService()?.dbUpdateEntContactInfoWitchList(contactInfos);
            }

            // Marks the first download as finished. From then on, an empty contact list reports
            // GetContactListSta 2 instead of 0.
            mFirstDownLoadContact = false;
            return true;
            
        }

        /// <summary>
        /// Maps a display name to the section key used for headers, returning '#' for null or empty
        /// names. String.CompareTo is culture-sensitive, so which boundary a name falls under
        /// depends on the current culture's collation. Names below the first boundary return their
        /// own first character uppercased, or '#' for a digit; for example, '3com' gives '#', and
        /// 'bob' gives 'B' when it sorts there. Later ranges return A to Z without I, U or V, and
        /// anything after the last boundary returns '#'.
        /// </summary>
        private String getFirstC(String str)
        {
            if ((str == null || str == String.Empty || str.Length <= 0))
            {
                log.Info("getFirstC in param string is null");
                return "#";
            }
            else if (str.CompareTo("啊") < 0)
            {
                // Only the first character is used, so a leading symbol becomes its own section
                // key.
                string strChar = str.Substring(0, 1).ToUpper();
                if (Char.IsNumber(strChar, 0))
                {
                    return "#";
                }
                else
                {
                    return strChar;
                }
            }
            else if (str.CompareTo("芭") < 0)
            {
                return "A";
            }
            else if (str.CompareTo("擦") < 0)
            {
                return "B";
            }
            else if (str.CompareTo("搭") < 0)
            {
                return "C";
            }
            else if (str.CompareTo("蛾") < 0)
            {
                return "D";
            }
            else if (str.CompareTo("发") < 0)
            {
                return "E";
            }
            else if (str.CompareTo("噶") < 0)
            {
                return "F";
            }
            else if (str.CompareTo("哈") < 0)
            {
                return "G";
            }
            else if (str.CompareTo("击") < 0)
            {
                return "H";
            }
            else if (str.CompareTo("喀") < 0)
            {
                return "J";
            }
            else if (str.CompareTo("垃") < 0)
            {
                return "K";
            }
            else if (str.CompareTo("妈") < 0)
            {
                return "L";
            }
            else if (str.CompareTo("拿") < 0)
            {
                return "M";
            }
            else if (str.CompareTo("哦") < 0)
            {
                return "N";
            }
            else if (str.CompareTo("啪") < 0)
            {
                return "O";
            }
            else if (str.CompareTo("期") < 0)
            {
                return "P";
            }
            else if (str.CompareTo("然") < 0)
            {
                return "Q";
            }
            else if (str.CompareTo("撒") < 0)
            {
                return "R";
            }
            else if (str.CompareTo("塌") < 0)
            {
                return "S";
            }
            else if (str.CompareTo("挖") < 0)
            {
                return "T";
            }
            else if (str.CompareTo("昔") < 0)
            {
                return "W";
            }
            else if (str.CompareTo("压") < 0)
            {
                return "X";
            }
            else if (str.CompareTo("匝") < 0)
            {
                return "Y";
            }
            else if (str.CompareTo("座") > 0)
            {
                return "#";
            }
            else
            {
                return "Z";
            }
        }

        /// <summary>
        /// Number of rows currently shown, header rows included.
        /// </summary>
        public int getDevices4DisplayLen()
        {
            return Devices4Display.Count;
        }

        /// <summary>
        /// Shows only the members of the group row at index. An out-of-range index, a non-group row
        /// or a group without cached membership leaves the list unchanged. Members are looked up in
        /// Devices in cached order, and ids with no matching contact are dropped. The result is
        /// regrouped by getFirstC, with a header row per key and the '#' section last.
        /// </summary>
        public void updateGroupShowList(int index)
        {
            if (index < 0 || index >= Devices4Display.Count)
            {
                return;
            }

            DeviceDetail groupDevice = Devices4Display.ElementAt<DeviceDetail>(index);
            if (groupDevice.Info.Type != EDeviceType.EDTGroup || !mGroupUserIds.ContainsKey(groupDevice.Info.Id))
            {
                return;
            }
            SeletedGroupName = groupDevice.Info.DisplayName;

            // The members added here are the same DeviceDetail objects held in Devices, not the
            // new rows that updateDisplayFromDevices creates.
            List<DeviceDetail> groupDevices = new List<DeviceDetail>();
            foreach (string groupUserId in mGroupUserIds[groupDevice.Info.Id])
            {
                foreach (DeviceDetail deviceInfo in Devices)
                {
                    if (deviceInfo.Info.Id == groupUserId)
                    {
                        groupDevices.Add(deviceInfo);
                        break;
                    }
                }
            }

            // SortedDictionary orders keys with the default string comparer, so the letter
            // sections come out in order. '#' is skipped in the first pass and appended
            // afterwards, so it always ends the list.
            SortedDictionary<string, List<DeviceDetail>> deviceListSortedA2Z = new SortedDictionary<string, List<DeviceDetail>>();
            foreach (DeviceDetail deviceInfo in groupDevices)
            {
                string firstC = getFirstC(deviceInfo.Info.DisplayName);
                if (deviceListSortedA2Z.ContainsKey(firstC) && deviceListSortedA2Z[firstC] != null)
                {
                    List<DeviceDetail> devices2sort = deviceListSortedA2Z[firstC];
                    devices2sort.Add(deviceInfo);
                }
                else
                {
                    List<DeviceDetail> newDevices2sort = new List<DeviceDetail>();
                    newDevices2sort.Add(deviceInfo);
                    deviceListSortedA2Z.Add(firstC, newDevices2sort);
                }
            }

            Devices4Display.Clear();
            foreach (KeyValuePair<string, List<DeviceDetail>> device2sort in deviceListSortedA2Z)
            {
                if (device2sort.Key != "#")
                {
                    DeviceInfo deviceInfo = new DeviceInfo("", device2sort.Key, "", "", EDeviceType.EDTUnknown, String.Empty);
                    DeviceDetail device = new DeviceDetail(deviceInfo);
                    device.ListTitle = true;
                    Devices4Display.Add(device);
                    foreach (DeviceDetail deviceInfoIt in device2sort.Value)
                    {
                        Devices4Display.Add(deviceInfoIt);
                    }
                }
            }
            if (deviceListSortedA2Z.ContainsKey("#"))
            {
                List<DeviceDetail> device2sort = deviceListSortedA2Z["#"];
                DeviceInfo deviceInfo = new DeviceInfo("", "#", "", "", EDeviceType.EDTUnknown, String.Empty);
                DeviceDetail device = new DeviceDetail(deviceInfo);
                device.ListTitle = true;
                Devices4Display.Add(device);
                foreach (DeviceDetail deviceInfoIt in device2sort)
                {
                    Devices4Display.Add(deviceInfoIt);
                }
            }
        }
        // FROM DATABASE
        public void getContactFromDatabase()
        {
            // Rebuilds Devices, Devices4Display and mGroupUserIds from the database. Groups come
            // under the mGroup header, then nemo, h323, bruce and tvbox contacts under the mNemo
            // header, then users grouped by section key with '#' last. Unlike
            // updateDisplayFromDevices, the same DeviceDetail objects go into both lists.
            // GetContactListSta is 0 while loading, then 1 when there are contacts, 0 if empty
            // before the first download finished, and 2 if empty after it.
            Devices.Clear();
            Devices4Display.Clear();
            mGroupUserIds.Clear();
            SeletedGroupName = String.Empty;
            GetContactListSta = 0;

            String[] typeString = { "group", "nemo", "user", "h323", "bruce", "tvbox" };
            Dictionary<string, List<DBEnterpriseContactInfo>> dic = NemoServiceFactory.getNemoService()?.dbGetEntContactInfoWithTypes(typeString);
            if (dic == null || dic.Count == 0)
            {
                // With no rows or no service, Devices stays empty, so the status is 0 until the
                // first download has been handled and 2 after that.
                GetContactListSta = Devices.Count > 0? 1 : (mFirstDownLoadContact ? 0 : 2);
                return;
            }

            List<DBEnterpriseContactInfo> contactInfos = null;
            if (dic.ContainsKey(typeString[0]) && dic[typeString[0]] != null)
            {
                contactInfos = dic[typeString[0]];
                // Each header row is added only when its section has entries; the loop below still
                // runs on an empty list.
                if (contactInfos.Count > 0)
                {
                    DeviceInfo deviceInfo = new DeviceInfo("", mGroup, "", "", EDeviceType.EDTUnknown, String.Empty);
                    DeviceDetail device = new DeviceDetail(deviceInfo);
                    device.ListTitle = true;
                    Devices4Display.Add(device);
                }
                foreach (DBEnterpriseContactInfo contactInfo in contactInfos)
                {
                    DeviceInfo deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, "", EDeviceType.EDTGroup, String.Empty);
                    DeviceDetail device = new DeviceDetail(deviceInfo);
                    Devices.Add(device);
                    Devices4Display.Add(device);
                    // Each group's member ids are read into mGroupUserIds for updateGroupShowList
                    // and updateContactInfo. Dictionary.Add requires each group id to appear only
                    // once among the group rows.
                    List<string> groupUserIds = NemoServiceFactory.getNemoService()?.dbGetEntGroupConInfo(contactInfo.id);
                    mGroupUserIds.Add(contactInfo.id, groupUserIds);
                }
            }

            if (dic.ContainsKey(typeString[1]) && dic[typeString[1]] != null)
            {
                // The device section joins the nemo rows with the h323, bruce and tvbox rows, in
                // that order.
                List<DBEnterpriseContactInfo> contactNemoInfo = dic[typeString[1]];
                if (dic.ContainsKey(typeString[3]) && dic[typeString[3]] != null)
                {
                    // H323 list
                    contactNemoInfo = contactNemoInfo.Concat(dic[typeString[3]]).ToList();
                }
                if (dic.ContainsKey(typeString[4]) && dic[typeString[4]] != null)
                {
                    // BRUCE list
                    contactNemoInfo = contactNemoInfo.Concat(dic[typeString[4]]).ToList();
                }
                if (dic.ContainsKey(typeString[5]) && dic[typeString[5]] != null)
                {
                    // TVBOX list
                    contactNemoInfo = contactNemoInfo.Concat(dic[typeString[5]]).ToList();
                }

                contactInfos = contactNemoInfo;
                if (contactInfos.Count > 0)
                {
                    DeviceInfo deviceInfo = new DeviceInfo("", mNemo, "", "", EDeviceType.EDTUnknown, String.Empty);
                    DeviceDetail device = new DeviceDetail(deviceInfo);
                    device.ListTitle = true;
                    Devices4Display.Add(device);
                }

                // The stored type string chooses the device type; anything other than bruce, h323
                // or tvbox becomes EDTNemo.
                foreach (DBEnterpriseContactInfo contactInfo in contactInfos)
                {
                    DeviceInfo deviceInfo = null;
                    if (contactInfo.deviceType == "bruce")
                    {
                        deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, contactInfo.url, EDeviceType.EDTBRUCE, String.Empty);
                    }
                    else if (contactInfo.deviceType == "h323")
                    {
                        deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, contactInfo.url, EDeviceType.EDTH323, String.Empty);
                    }
                    else if (contactInfo.deviceType == "tvbox")
                    {
                        deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, contactInfo.url, EDeviceType.EDTTVBOX, String.Empty);
                    }
                    else
                    {
                        deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, contactInfo.url, EDeviceType.EDTNemo, String.Empty);
                    }

                    DeviceDetail device = new DeviceDetail(deviceInfo);
                    device.NoCallFunction = mNoCallFunction;

                    // The avatar request passes onDeviceBitmapDownloadCompleted, so a later
                    // download can replace the image. When the service hands back its default user
                    // image, the row gets null instead.
                    if (deviceInfo.AvatarUrl.Length > 0)
                    {
                        device.Image = AvatarService.GetService().GetAvataImage(
                            deviceInfo.AvatarUrl, onDeviceBitmapDownloadCompleted);
                        if (AvatarService.GetService().IsDefaultUserImage(device.Image))
                        {
                            device.Image = null;
                        }
                    }
                    else
                    {
                        device.Image = null;
                    }
                    Devices.Add(device);
                    Devices4Display.Add(device);
                }
            }

            // Users all get type EDTUnknown. That type later places them in key sections in
            // updateDisplayFromDevices and makes startCall prefix '9' to their number.
            if (dic.ContainsKey(typeString[2]) && dic[typeString[2]] != null)
            {
                contactInfos = dic[typeString[2]];
                SortedDictionary<string, List<DBEnterpriseContactInfo>> deviceListSortedA2Z = new SortedDictionary<string, List<DBEnterpriseContactInfo>>();
                foreach (DBEnterpriseContactInfo contactInfo in contactInfos)
                {
                    string firstC = getFirstC(contactInfo.name);
                    if (deviceListSortedA2Z.ContainsKey(firstC) && deviceListSortedA2Z[firstC] != null)
                    {
                        List<DBEnterpriseContactInfo> devices2sort = deviceListSortedA2Z[firstC];
                        devices2sort.Add(contactInfo);
                    }
                    else
                    {
                        List<DBEnterpriseContactInfo> newDevices2sort = new List<DBEnterpriseContactInfo>();
                        newDevices2sort.Add(contactInfo);
                        deviceListSortedA2Z.Add(firstC, newDevices2sort);
                    }
                }

                // Key sections other than '#' follow in key order, each starting with its header
                // row.
                foreach (KeyValuePair<string, List<DBEnterpriseContactInfo>> device2sort in deviceListSortedA2Z)
                {
                    if (device2sort.Key != "#")
                    {
                        DeviceInfo deviceInfo = new DeviceInfo("", device2sort.Key, "", "", EDeviceType.EDTUnknown, String.Empty);
                        DeviceDetail device = new DeviceDetail(deviceInfo);
                        device.ListTitle = true;
                        Devices4Display.Add(device);
                        foreach (DBEnterpriseContactInfo contactInfo in device2sort.Value)
                        {
                            deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, contactInfo.url, EDeviceType.EDTUnknown, String.Empty);
                            device = new DeviceDetail(deviceInfo);
                            // User avatars are requested the same way, but without the
                            // default-image check used for devices.
                            if (deviceInfo.AvatarUrl.Length > 0)
                            {
                                device.Image = AvatarService.GetService().GetAvataImage(
                                    deviceInfo.AvatarUrl, onDeviceBitmapDownloadCompleted);
                            }
                            device.NoCallFunction = mNoCallFunction;
                            Devices.Add(device);
                            Devices4Display.Add(device);
                        }
                    }
                }

                // '#' users are handled after the key loop so they land at the end of the list.
                if (deviceListSortedA2Z.ContainsKey("#"))
                {
                    List<DBEnterpriseContactInfo> device2sort = deviceListSortedA2Z["#"];
                    DeviceInfo deviceInfo = new DeviceInfo("", "#", "", "", EDeviceType.EDTUnknown, String.Empty);
                    DeviceDetail device = new DeviceDetail(deviceInfo);
                    device.ListTitle = true;
                    Devices4Display.Add(device);
                    foreach (DBEnterpriseContactInfo contactInfo in device2sort)
                    {
                        deviceInfo = new DeviceInfo(String.Format("{0}", contactInfo.id), contactInfo.name, contactInfo.number, contactInfo.url, EDeviceType.EDTUnknown, String.Empty);
                        device = new DeviceDetail(deviceInfo);
                        device.NoCallFunction = mNoCallFunction;
                        Devices.Add(device);
                        Devices4Display.Add(device);
                    }
                }
            }

            // show the search result instead of original contact list
            if (SearchString != null && SearchString.Length > 0)
            {
                // An active search replaces the freshly built display list with matches from
                // Devices.
                generateMatchList();
            }
            GetContactListSta = Devices.Count > 0 ? 1 : (mFirstDownLoadContact ? 0 : 2);
        }



        // FROM DEVICES
        private void onDeviceListChanged(List<DeviceInfo> list)
        {
            // Replaces every contact of one device type with the given list. The type comes from
            // the first element, so the list is expected to hold one type. Ids of that type that
            // are missing from the list are deleted from the database. All contacts of that type
            // are then dropped from Devices, the list is added back as new DeviceDetail objects,
            // and the display is rebuilt. An empty list changes nothing. Example: Devices [n1, n2]
            // and list [n2, n3] delete n1 from the database and leave n2 and n3.
            if (list.Count > 0)
            {
                // delete not existed
                EDeviceType type = list.ElementAt<DeviceInfo>(0).Type;
                List<String> deleteIds = new List<String>();
                for (int i = 0; i < Devices.Count; i++)
                {
                    bool find = false;
                    if (type == Devices[i].Info.Type)
                    {
                        foreach (DeviceInfo info in list)
                        {
                            if (info.Id == Devices[i].Info.Id)
                            {
                                find = true;
                                break;
                            }
                        }

                        if (!find)
                        {
                            deleteIds.Add(Devices[i].Info.Id);
                        }
                    }
                }

                if (deleteIds.Count > 0)
                {
                    NemoServiceFactory.getNemoService()?.dbDeleteEntContactInfoWithIds(deleteIds);
                }

                // delete exited
                for (int i = Devices.Count - 1; i >= 0; i--)
                {
                    if (Devices.ElementAt<DeviceDetail>(i).Info.Type == type)
                    {
                        Devices.RemoveAt(i);
                    }
                }

                // New rows get their avatar requested and take the current NoCallFunction.
                foreach (DeviceInfo info in list)
                {
                    DeviceDetail dev = new DeviceDetail(info);
                    if (dev.Info.AvatarUrl.Length > 0)
                    {
                        dev.Image = AvatarService.GetService().GetAvataImage(
                            dev.Info.AvatarUrl, onDeviceBitmapDownloadCompleted);
                    }
                    dev.NoCallFunction = mNoCallFunction;
                    Devices.Add(dev);
                }

                updateDisplayFromDevices();
            }
        }

        /// <summary>
        /// Rebuilds Devices4Display from Devices, or shows search matches when SearchString is
        /// non-empty. Sections come in this order: groups; devices (h323, bruce, nemo and tvbox
        /// together, in Devices order); key sections in SortedDictionary order; then '#'. Each
        /// section gets a header row when its first entry appears. Other device types are left out.
        /// Display rows are new DeviceDetail objects built from each contact's Info, with Image and
        /// NoCallFunction assigned at build time, so later image changes in Devices need another
        /// rebuild to appear.
        /// </summary>
        public void updateDisplayFromDevices()
        {
            GetContactListSta = 0;

            // show the search result instead of original contact list
            if (SearchString != null && SearchString.Length > 0)
            {
                generateMatchList(); 
                // The status still reflects Devices, not the number of matches.
                GetContactListSta = Devices.Count > 0 ? 1 : (mFirstDownLoadContact ? 0 : 2);
                return;
            }

            Dictionary<String, List<DeviceDetail>> deviceList = new Dictionary<String, List<DeviceDetail>>();
            SortedDictionary<string, List<DeviceDetail>> deviceListSortedA2Z = new SortedDictionary<string, List<DeviceDetail>>();
            List<DeviceDetail> unClassified = new List<DeviceDetail>();
            Devices4Display.Clear();
            for (int i = 0; i < Devices.Count; i++)
            {
                DeviceDetail deviceDetail = new DeviceDetail(Devices.ElementAt<DeviceDetail>(i).Info);
                deviceDetail.Image = Devices.ElementAt<DeviceDetail>(i).Image;
                deviceDetail.NoCallFunction = mNoCallFunction;

                if (deviceDetail.Info.Type == EDeviceType.EDTGroup)
                {
                    if (!deviceList.ContainsKey(mGroup))
                    {
                        deviceList[mGroup] = new List<DeviceDetail>();
                        DeviceInfo deviceInfo1 = new DeviceInfo("", mGroup, "", "", EDeviceType.EDTUnknown, String.Empty);
                        DeviceDetail dev = new DeviceDetail(deviceInfo1);
                        dev.ListTitle = true;
                        deviceList[mGroup].Add(dev);
                    }
                    deviceList[mGroup].Add(deviceDetail);
                }
                else if (deviceDetail.Info.Type == EDeviceType.EDTH323 ||
                    deviceDetail.Info.Type == EDeviceType.EDTBRUCE ||
                    deviceDetail.Info.Type == EDeviceType.EDTNemo ||
                    deviceDetail.Info.Type == EDeviceType.EDTTVBOX)
                {
                    if (!deviceList.ContainsKey(mNemo))
                    {
                        deviceList[mNemo] = new List<DeviceDetail>();
                        DeviceInfo deviceInfo1 = new DeviceInfo("", mNemo, "", "", EDeviceType.EDTUnknown, String.Empty);
                        DeviceDetail dev = new DeviceDetail(deviceInfo1);
                        dev.ListTitle = true;
                        deviceList[mNemo].Add(dev);
                    }
                    deviceList[mNemo].Add(deviceDetail);
                }
                else if (deviceDetail.Info.Type == EDeviceType.EDTUnknown)
                {
                    String firstC = getFirstC(deviceDetail.Info.DisplayName);
                    // '#' entries are collected separately and appended last. Each key list
                    // carries its header as its first element, so the loops below add headers and
                    // contacts in one pass.
                    if (firstC == "#")
                    {
                        if (unClassified.Count == 0)
                        {
                            DeviceInfo deviceInfo1 = new DeviceInfo("", firstC, "", "", EDeviceType.EDTUnknown, String.Empty);
                            DeviceDetail dev = new DeviceDetail(deviceInfo1);
                            dev.ListTitle = true;
                            unClassified.Add(dev);
                        }
                        unClassified.Add(deviceDetail);
                    }
                    else
                    {
                        if (deviceListSortedA2Z.ContainsKey(firstC) && deviceListSortedA2Z[firstC] != null)
                        {
                            List<DeviceDetail> devices2sort = deviceListSortedA2Z[firstC];
                            devices2sort.Add(deviceDetail);
                        }
                        else
                        {
                            List<DeviceDetail> newDevices2sort = new List<DeviceDetail>();
                            DeviceInfo deviceInfo1 = new DeviceInfo("", firstC, "", "", EDeviceType.EDTUnknown, String.Empty);
                            DeviceDetail dev = new DeviceDetail(deviceInfo1);
                            dev.ListTitle = true;
                            newDevices2sort.Add(dev);
                            newDevices2sort.Add(deviceDetail);
                            deviceListSortedA2Z.Add(firstC, newDevices2sort);
                        }
                    }
                }
            }

            if (deviceList.ContainsKey(mGroup))
            {
                foreach (DeviceDetail deviceDetail in deviceList[mGroup])
                {
                    Devices4Display.Add(deviceDetail);
                }
            }

            if (deviceList.ContainsKey(mNemo))
            {
                foreach (DeviceDetail deviceDetail in deviceList[mNemo])
                {
                    Devices4Display.Add(deviceDetail);
                }
            }

            foreach (KeyValuePair<string, List<DeviceDetail>> device2sort in deviceListSortedA2Z)
            {
                foreach (DeviceDetail deviceInfoIt in device2sort.Value)
                {
                    Devices4Display.Add(deviceInfoIt);
                }
            }

            if (unClassified.Count > 0)
            {
                foreach (DeviceDetail deviceInfoIt in unClassified)
                {
                    Devices4Display.Add(deviceInfoIt);
                }
            }
            RaisePropertyChanged("Devices4Display");
            GetContactListSta = Devices.Count > 0 ? 1 : (mFirstDownLoadContact ? 0 : 2);
        }

        /// <summary>
        /// Runs on the UI thread through onDeviceBitmapDownloadCompleted. The backwards scan stops
        /// at the first hit, so it updates the last Devices entry with that avatar URL. The display
        /// list holds separate rows, so it is rebuilt, but only when AvatarService's DownloadCount
        /// is negative or a multiple of 20 (for example 0, 20 or 40), which limits how often the
        /// whole list is rebuilt.
        /// </summary>
        private void deviceBitmapDownloadCompleted(String url, String localFileName)
        {
            if (url != null)
            {
                for (int i = Devices.Count - 1; i >= 0; i--)
                {
                    DeviceDetail dev = Devices.ElementAt<DeviceDetail>(i);
                    if (dev.Info.AvatarUrl.Equals(url))
                    {
                        log.Info("update device portrait " + url);
                        dev.Image = decodeImage(localFileName);
                        break;
                    }
                }

                if (AvatarService.GetService().DownloadCount < 0 ||
                    AvatarService.GetService().DownloadCount % 20 == 0)
                {
                    updateDisplayFromDevices();
                }
            }
        }

        /// <summary>
        /// Download callbacks are queued on the dispatcher with BeginInvoke, which does not block
        /// the caller, unlike the Invoke used for call records and the user image.
        /// </summary>
        private void onDeviceBitmapDownloadCompleted(String url, String localFileName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                deviceBitmapDownloadCompleted(url, localFileName);
            }));
        }


        /// <summary>
        /// Copies the profile into the bound user fields; a null profile is ignored. The phone
        /// number keeps only the text after the first '-', so '86-12345' becomes '12345', and a
        /// number without '-' is kept as is. mUserID is set here and later used for contact version
        /// rows.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                UserDisplayName = userProfile.displayName;
                String cellPhone = userProfile.cellPhone;
                mUserID = userProfile.id.ToString();
                int index = cellPhone.IndexOf('-');
                if (0 <= index)
                {
                    cellPhone = cellPhone.Substring(index + 1);
                }
                UserNumber = cellPhone;

                mRoundPicture = userProfile.profilePicture;
            }
        }

        /// <summary>
        /// Sets the current user's avatar on the UI thread and waits until it is applied; decode
        /// failures fall back to the default image.
        /// </summary>
        private void onUserIamgeDownloadCompleted(String url, String localFileName)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                RoundImage = decodeImage(localFileName);
            }));
        }
        #endregion

        #region Property
        private String searchNumber = String.Empty;
        public String SearchString
        {
            get
            {
                return searchNumber;
            }
            // Null and unchanged values do nothing. Every accepted change filters again: a
            // non-empty value shows matches from generateMatchList, and an empty one rebuilds the
            // full list.
            set
            {
                if (value == null)
                {
                    return;
                }

                // current length of searchString beyond 20, ignore this input.
                if (value.Length > 20)
                {
                    return;
                }

                if (!searchNumber.Equals(value))
                {
                    searchNumber = value;
                    this.RaisePropertyChanged("SearchString");

                    if (SearchString != null && SearchString.Length > 0)
                    {
                        generateMatchList();
                    }
                    else
                    {
                        updateDisplayFromDevices();
                    }
                }
            }
        }

        private String mUserDisplayName = String.Empty;
        public String UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }
            set
            {
                if (value != null && !value.Equals(mUserDisplayName))
                {
                    mUserDisplayName = value;
                    this.RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        /// <summary>
        /// User id from the profile, stored as text and written into contact version rows.
        /// </summary>
        private String mUserID = String.Empty;

        /// <summary>
        /// Number of the signed-in user. logout calls the server only when it is non-empty.
        /// </summary>
        private String mUserNumber = String.Empty;
        public String UserNumber
        {
            get
            {
                return mUserNumber;
            }
            set
            {
                if (value != null && !value.Equals(mUserNumber))
                {
                    mUserNumber = value;
                    this.RaisePropertyChanged("UserNumber");
                }
            }
        }

        private bool mNumberValidate = true;
        public bool NumberValidate
        {
            get
            {
                return mNumberValidate;
            }
            set
            {
                if (value != mNumberValidate)
                {
                    mNumberValidate = value;
                    this.RaisePropertyChanged("NumberValidate");
                }
            }
        }

        private bool mServerConnected = true;
        /// <summary>
        /// Starts true and reset sets it back to true; each change is logged.
        /// </summary>
        public bool ServerConnected
        {
            get
            {
                return mServerConnected;
            }
            set
            {
                if (value != mServerConnected)
                {
                    mServerConnected = value;
                    log.Info("ServerConnected " + ServerConnected);
                    this.RaisePropertyChanged("ServerConnected");
                }
            }
        }

        // 0: not get yet, 1: get done, 2: failed
        private int mGetContactListSta = 0;
        public int GetContactListSta
        {
            get
            {
                return mGetContactListSta;
            }
            set
            {
                if (value != mGetContactListSta)
                {
                    mGetContactListSta = value;
                    this.RaisePropertyChanged("GetContactListSta");
                }
            }
        }

        /// <summary>
        /// True until updateContactInfo has handled the first sync response. While it is true, an
        /// empty contact list reports status 0 (not loaded yet) instead of 2.
        /// </summary>
        private bool mFirstDownLoadContact = true;

        #endregion

        #region Help
        /// <summary>
        /// Filters Devices, groups included, into Devices4Display without header rows. A contact
        /// matches when its number contains the lower-cased search text or its lower-cased display
        /// name does; for example, 'ANN' matches 'Joanne', and '12' matches number '51234'. The
        /// rows added are the objects from Devices itself.
        /// </summary>
        private void generateMatchList()
        {
            Devices4Display.Clear();
            String strFilter = SearchString.ToLower();
            foreach (DeviceDetail qr in devices)
            {
                String display = qr.Info.DisplayName.ToLower();
                if (qr.Info.Number.Contains(strFilter) || display.Contains(strFilter))
                {
                    Devices4Display.Add(qr);
                }
            }
        }
        #endregion

        #region MakeCall
        /// <summary>
        /// Turns the call URL lookup result into a call state. A null result, a null or 'UNKNOWN'
        /// number type, or a NEMO result without a number sets CAllStateFailToGetUrl, which the
        /// timer clears after five seconds. A MeetingMgr dial leaves the state as it is, and other
        /// dial types move to CallStateOutCalling.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse info, UIDialType dialType, RestAPIResults err)
        {
            if (info == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err.ToString());
                CallState = UserCallState.CAllStateFailToGetUrl;
            }
            else
            {
                if ((info.numberType != null) && !"UNKNOWN".Equals(info.numberType))
                {
                    if (dialType != UIDialType.MeetingMgr)
                    {
                        // Comput a unique id
                        String tmpUniqueId = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));

                        EDeviceType type = EDeviceType.EDTNemo;
                        if ("NEMO".Equals(info.numberType))
                        {
                            tmpUniqueId = info.number;
                            if (tmpUniqueId == null)
                            {
                                CallState = UserCallState.CAllStateFailToGetUrl;
                                log.Warn("onCallUrlInfo no number found with nemo");
                                return;
                            }
                        }

                        CallState = UserCallState.CallStateOutCalling;

                    }
                }
                else
                {
                    log.Error("onCallUrlInfo numberType: " + info.numberType + " is error");
                    CallState = UserCallState.CAllStateFailToGetUrl;
                }
            }
        }

        /// <summary>
        /// Starts preparing a call to the row at index in Devices4Display; an out-of-range index
        /// throws from ElementAt. The row's Info is cloned so the changes below do not alter the
        /// listed contact. Rows of type EDTUnknown, which includes users, are dialled as cloud
        /// meeting rooms with '9' prefixed, so '1234' becomes '91234'. The device is stored as
        /// CallService's SelectedDevice before the prepare request, and a toast shows for 3000 ms.
        /// </summary>
        public void startCall(int index)
        {
            DeviceInfo device = Devices4Display.ElementAt<DeviceDetail>(index).Info.Clone();
            if (EDeviceType.EDTUnknown == device.Type)
            {
                device.Number = "9" + device.Number;
                device.Type = EDeviceType.EDTCloudMeetingRoom;
            }
            FenmeVex.ViewModel.Data.CallService.GetService().SelectedDevice = device;

            App.ShowToast(FenmeVex.View.Utils.Res.GetString("PrepareMakecall"), 3000);
            UIPrepareMakeCallInfo info = new UIPrepareMakeCallInfo()
            {
                DialNumber = device.Number,
                DialType = UIDialType.AudioVideo,
                CallSource = ParticipateMeetingEnum.Contact,
                CallSessionMode = UICallSessionMode.CallOnly
            };
            FenmeVex.ViewModel.Data.CallService.GetService().StartPrepareToMakeCall(info);
        }

        /// <summary>
        /// Avatar address taken from the profile; reset clears it.
        /// </summary>
        private String mRoundPicture = String.Empty;
        #endregion

        #region LogOut
        /// <summary>
        /// Asks the server to log out the current number when one is known, then resets local state
        /// either way, so the page is cleared even without a number.
        /// </summary>
        public void logout()
        {
            if (!mUserNumber.Equals(String.Empty))
            {
                log.Info("logout for " + mUserNumber);
                NemoServiceFactory.getNemoService()?.restLogout(mUserNumber);
            }
            else
            {
                log.Warn("logout error due to empty user name");
            }
            reset();
        }
        #endregion

        #region Internal
        /// <summary>
        /// One logger shared by all instances under the name ContactPageViewModel.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger("ContactPageViewModel");

        /// <summary>
        /// Creates a one-shot timer (AutoReset false) only when none is pending, so a running
        /// countdown is not restarted. Its Elapsed handler runs on a thread-pool thread, not on the
        /// dispatcher.
        /// </summary>
        private void startFailureStartTimer()
        {
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        /// <summary>
        /// Setting CallStateInit goes through the setter, which stops and discards this timer, so
        /// the next failure creates a fresh one.
        /// </summary>
        private void OnTimedFailureCleanEvent(System.Object source, ElapsedEventArgs e)
        {
            CallState = UserCallState.CallStateInit;
        }

        /// <summary>
        /// The field is set to null after Stop and Close so that startFailureStartTimer creates a
        /// new timer next time.
        /// </summary>
        private void stopFailureStartTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        /// <summary>
        /// Returns the page to its signed-out state. Devices is cleared before SearchString is
        /// emptied, so emptying a non-empty search rebuilds the display from an empty list.
        /// Resetting CallState also stops a pending failure timer, and the default avatar is
        /// restored.
        /// </summary>
        private void reset()
        {
            GetContactListSta = 0;
            Devices.Clear();
            callRecord.Clear();
            CurrentRecord = null;
            SearchString = String.Empty;
            CallState = UserCallState.CallStateInit;
            ServerConnected = true;
            UserNumber = String.Empty;
            mRoundPicture = String.Empty;
            RoundImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
        }

        /// <summary>
        /// Group id mapped to member ids. getContactFromDatabase fills it from the database, and
        /// updateGroupShowList and updateContactInfo read it.
        /// </summary>
        private Dictionary<String, List<String>> mGroupUserIds = new Dictionary<String, List<String>>();

        /// <summary>
        /// Header titles read from application resources when the object is constructed. The view
        /// model can therefore only be created inside the running application that defines
        /// 'entGroup' and 'entNemo'.
        /// </summary>
        private String mGroup = (String)Application.Current.FindResource("entGroup");
        private String mNemo = (string)Application.Current.FindResource("entNemo");

        /// <summary>
        /// Pending failure-reset timer; null when none is running.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;
        #endregion

    }
}
