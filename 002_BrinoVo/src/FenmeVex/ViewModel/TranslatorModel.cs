/*
 * Wraps a REST-module Translator record as bindable state for one translator in a call. Setting
 * TranslatorInfo runs UpdateData, which copies the meeting ID and call URI and turns the
 * translator's from and to language IDs into Language objects with flag icons. Those IDs are
 * matched against the language list of the call session view model reached through
 * ViewModelLocator. A null TranslatorInfo resets those four fields instead. AudioTxId, PreSendId
 * and the two button states are only set from outside and are left alone by updates.
 */
using FenmeVex.Locator;
using FenmeVex.View;
using VellaLix.Module.RestAPI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    public class TranslatorModel : XyObservableObject
    {
        private Translator translatorInfo = null;

        private string meetingId;

        private string callUri = string.Empty;

        private Language fromLanInfo = new Language();

        private Language toLanInfo = new Language();

        private int audioTxId = -1;

        private int preSendId = -1;

        public Translator TranslatorInfo
        {
            get { return translatorInfo; }
            // UpdateData runs before this notification, so listeners already see the new meeting
            // ID, URI and languages, each of which raised its own change event first.
            set
            {
                translatorInfo = value;
                UpdateData();
                RaisePropertyChanged("TranslatorInfo");
            }
        }
        public string MettingId
        {
            get { return meetingId; }
            set { meetingId = value; RaisePropertyChanged("MettingId"); }
        }

        public string CallUri
        {
            get { return callUri; }
            set { callUri = value; RaisePropertyChanged("CallUri"); }
        }

        public Language FromLangInfo
        {
            get { return fromLanInfo; }
            set { fromLanInfo = value; RaisePropertyChanged("FromLangInfo"); }
        }

        public Language ToLangInfo
        {
            get { return toLanInfo; }
            set { toLanInfo = value; RaisePropertyChanged("ToLangInfo"); }
        }

        public int AudioTxId
        {
            get { return audioTxId; }
            set { audioTxId = value; RaisePropertyChanged("AudioTxId"); }
        }
        public int PreSendId
        {
            get { return preSendId; }
            set { preSendId = value; RaisePropertyChanged("PreSendId"); }
        }

        private bool? mFromBtnIsChecked;
        public bool? FromBtnIsChecked
        {
            get { return mFromBtnIsChecked; }
            set
            {
                mFromBtnIsChecked = value;
                RaisePropertyChanged("FromBtnIsChecked");
            }
        }

        private bool? mToBtnIsChecked;
        public bool? ToBtnIsChecked
        {
            get { return mToBtnIsChecked; }
            set
            {
                mToBtnIsChecked = value;
                RaisePropertyChanged("ToBtnIsChecked");
            }
        }

        /// <summary>
        /// 根据translaotr的from或to的int，返回相关的语言实体
        /// </summary>
        private Language getLanguageById(int id)
        {
            // Returns a new Language copied from the list entry rather than the entry itself, so
            // list items are never changed here; with no match, or a match whose ID is -1, the
            // result is a blank Language with ID -1 and null names.
            Language language = new Language();
            ObservableCollection<Language> languages = ViewModelLocator.Instance.CallSessionVM.DataModel.TransLanguageModel.Languages;
            Language curLang = languages.FirstOrDefault(l => l.ID == id);
            if (curLang != null && curLang.ID != -1)
            {
                language.ID = curLang.ID;
                language.en_US = curLang.en_US;
                language.zh_CN = curLang.zh_CN;
                // The flag is chosen from the English string, not the ID.
                language.Icon = getIcon(curLang.en_US);
            }
            return language;
            
        }

        /// <summary>
        /// 根据Language的英文国家缩写返回对应的国旗样式
        /// </summary>
        private BitmapImage getIcon(string key)
        {
            // Null or blank keys give no icon; otherwise the key is lowercased and prefixed, so
            // "CN" becomes "flag18_cn".
            if (string.IsNullOrWhiteSpace(key)) return null;
            key = "flag18_"+key.ToLower();
            // Gives null when no resource has that key or the resource is not a BitmapImage.
            return Application.Current.TryFindResource(key) as BitmapImage;
        }

        public void UpdateData()
        {
            if (translatorInfo != null)
            {
                MettingId = translatorInfo.meetingId;
                CallUri = translatorInfo.callUri;
                FromLangInfo = getLanguageById(translatorInfo.translator.from);
                ToLangInfo = getLanguageById(translatorInfo.translator.to);
            }
            else
                Renew();
        }

        /// <summary>
        /// FromLangInfo and ToLangInfo become blank Language objects with ID -1 rather than null.
        /// </summary>
        private void Renew()
        {
            MettingId = string.Empty;
            CallUri = string.Empty;
            FromLangInfo = new Language();
            ToLangInfo = new Language();
        }

        public override string ToString()
        {
            // One-line summary for logging; each Name follows the current English or Chinese
            // setting.
            var ss = $"MettingId:{MettingId};CallUri:{CallUri};FromLangInfo.Name:{FromLangInfo?.Name};FromLangInfo.id:{FromLangInfo.ID};" +
                $"ToLangInfo.id:{ToLangInfo.ID};ToLangInfo.Name:{ToLangInfo.Name};$AudioTxId:{AudioTxId};preSendId:{preSendId}";
            return ss;
        }
    }
}
