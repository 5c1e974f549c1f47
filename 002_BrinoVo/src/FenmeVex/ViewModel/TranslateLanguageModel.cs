/*
 * Holds the translation-channel state of one meeting as bindable properties for a WPF view.
 * Assigning TranslateSource copies its meeting id and disable flag, and brings the Languages
 * collection in line with its language list, adding flag icons for new entries. Assigning null
 * resets everything to the closed defaults. The other properties are plain fields that callers and
 * the view set directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using FenmeVex.View;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using RestAPI = VellaLix.Module.RestAPI;

namespace FenmeVex.ViewModel
{
    public class TranslateLanguageModel : XyObservableObject
    {
        /// <summary>
        /// The backing field starts as an empty TranslationSource, so the getter returns null only
        /// after null has been assigned.
        /// </summary>
        public RestAPI.TranslationSource TranslateSource {
            get
            {
                return mTranslateSource;
            }
            set
            {
                mTranslateSource = value;
                // UpdateLanguages edits the existing collection in place, so bound views get add
                // and remove notifications instead of a new list.
                if (mTranslateSource != null)
                {
                    MettingId = mTranslateSource.meetingId;
                    DisableTranslatorChannel = mTranslateSource.disableTranslatorChannel;
                    UpdateLanguages();
                }
                else
                {
                    MettingId = string.Empty;
                    DisableTranslatorChannel = false;
                    Languages.Clear();
                    IsCloseOriTone = false;
                    // This field is set without a notification. Setting SelectedLanguage to null
                    // on the next line sets IsCloseTransChannel through its property, which raises
                    // the change.
                    mIsCloseTransChannel = true;
                    SelectedLanguage = null;
                }
            }
        }
        public string MettingId
        {
            get
            {
                return meetingId;
            }
            set
            {
                meetingId = value;
                this.RaisePropertyChanged("MettingId");
            }
        }
        public ObservableCollection<Language> Languages
        {
            get
            {
                return languages;
            }
            set
            {
                languages = value;
                this.RaisePropertyChanged("Languages");
            }
        }
        public bool DisableTranslatorChannel
        {
            get
            {
                return disableTranslatorChannel;
            }
            set
            {
                disableTranslatorChannel = value;
                this.RaisePropertyChanged("DisableTranslatorChannel");
            }
        }
        public bool IsCloseOriTone
        {
            get
            {
                return mIsCloseOriTone;
            }
            set
            {
                mIsCloseOriTone = value;
                this.RaisePropertyChanged("IsCloseOriTone");
            }
        }

        public bool IsCloseTransChannel
        {
            get
            {
                return mIsCloseTransChannel;
            }
            set
            {
                mIsCloseTransChannel = value;
                this.RaisePropertyChanged("IsCloseTransChannel");
            }
        }

        public Language SelectedLanguage
        {
            get
            {
                return mSelectedLanguage;
            }
            set
            {
                mSelectedLanguage = value;
                // Clearing the selection closes the translation channel first, so observers of
                // SelectedLanguage already see IsCloseTransChannel as true.
                if(value == null)
                {
                    IsCloseTransChannel = true;
                }
                this.RaisePropertyChanged("SelectedLanguage");
            }
        }

        /// <summary>
        /// RecvId and PreRecvId raise no change notification; both start at -1.
        /// </summary>
        public int RecvId
        {
            get
            {
                return mRecvId;
            }
            set
            {
                mRecvId = value;
            }
        }

        public int PreRecvId
        {
            get
            {
                return mPreRecvId;
            }
            set
            {
                mPreRecvId = value;
            }
        }

        /// <summary>
        /// The three nullable check states start as false (this one), null
        /// (CloseOriginalToneIsChecked) and true (OpenOriginalToneIsChecked).
        /// </summary>
        public bool? CloseTransChannelIsChecked
        {
            get
            {
                return mCloseTransChannelIsChecked;
            }
            set
            {
                mCloseTransChannelIsChecked = value;
                this.RaisePropertyChanged("CloseTransChannelIsChecked");
            }
        }

        private bool? mCloseOriginalToneIsChecked = null;
        public bool? CloseOriginalToneIsChecked
        {
            get
            {
                return mCloseOriginalToneIsChecked;
            }
            set
            {
                mCloseOriginalToneIsChecked = value;
                this.RaisePropertyChanged("CloseOriginalToneIsChecked");
            }
        }
        public bool? OpenOriginalToneIsChecked
        {
            get
            {
                return mOpenOriginalToneIsChecked;
            }
            set
            {
                mOpenOriginalToneIsChecked = value;
                this.RaisePropertyChanged("OpenOriginalToneIsChecked");
            }
        }

        /// <summary>
        /// Entries are matched on ID plus a case-insensitive en_US, so a change of case alone keeps
        /// an entry, while a changed ID removes it and adds it again. The first pass adds languages
        /// missing from Languages; the second removes entries the source no longer lists. A null
        /// en_US on either side throws.
        /// </summary>
        private void UpdateLanguages()
        {
            foreach(var item in mTranslateSource.languages)
            {
                var have = Languages.Any(s => s.ID == item.id && s.en_US.ToLower() == item.en_US.ToLower());
                if (!have)
                {
                    Language lang = new Language()
                    {
                        ID = item.id,
                        en_US = item.en_US,
                        zh_CN = item.zh_CN,
                    };
                    lang.Icon = getIcon(lang.en_US);
                    Languages.Add(lang);
                }
            }

            // Removals are gathered first because removing from Languages while enumerating it
            // throws InvalidOperationException.
            var removes = new ObservableCollection<Language>();
            foreach(var item in Languages)
            {
                var have = mTranslateSource.languages.Any(s => s.id == item.ID && s.en_US.ToLower() == item.en_US.ToLower());
                if (!have)
                    removes.Add(item);
            }

            foreach (var item in removes)
            {
                Languages.Remove(item);
            }
        }

        /// <summary>
        /// The resource key is "flag16_" plus the lower-cased English name, so "French" looks up
        /// "flag16_french". A blank name, a missing resource or one that is not a BitmapImage gives
        /// null.
        /// </summary>
        private BitmapImage getIcon(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;

            key = "flag16_" + key.ToLower();
            return System.Windows.Application.Current.TryFindResource(key) as BitmapImage;
        }

        /// <summary>
        /// The null-conditional operators leave the selection name empty when nothing is selected,
        /// instead of throwing.
        /// </summary>
        public override string ToString()
        {
            return $"RecvId:{RecvId};preRecvid:{PreRecvId};DisableTranslatorChannel:{DisableTranslatorChannel};IsCloseOriTone:{IsCloseOriTone};MettingId:{MettingId}"
                 + $"SelectedLanguage.Name:{SelectedLanguage?.Name};Languages.Count:{Languages?.Count}";
        }

        private RestAPI.TranslationSource mTranslateSource = new RestAPI.TranslationSource();
        private string meetingId = string.Empty;
        private ObservableCollection<Language> languages = new ObservableCollection<Language>();
        private bool disableTranslatorChannel = false;
        private bool mIsCloseOriTone = false;
        private bool mIsCloseTransChannel = true;
        private Language mSelectedLanguage = null;
        private int mRecvId = -1;
        private int mPreRecvId = -1;
        private bool? mCloseTransChannelIsChecked = false;
        private bool? mOpenOriginalToneIsChecked = true;
    }
}
