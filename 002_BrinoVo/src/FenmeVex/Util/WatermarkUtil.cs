/*
 * Builds the text for two kinds of watermark from the logged-in user's profile in AccountService,
 * and reads whether the visible one is switched on from CallService. The hidden watermark is only
 * the contact value (email or cell phone). The visible watermark is display name plus contact
 * value, optionally padded and repeated into a long string. Each method fetches the services
 * afresh and tolerates a missing login by returning null or an empty string.
 */
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using System.Text;

namespace FenmeVex.Util
{
    public class WatermarkUtil
    {
        public static bool IsShowApparentWatermark()
        {
            // Only the exact string "1" turns the watermark on; null, empty or any other value
            // gives false.
            return CallService.GetService().Watermark == "1";
        }

        /// <summary>
        /// 私密水印 手机号
        /// </summary>
        /// <returns></returns>
        public static string GetConcealedWatermarkText()
        {
            // When the cell phone is virtual the email stands in for it; a null LoginResponse or
            // userProfile makes the result null rather than throwing.
            return AccountService.GetService().IsVirtualCellPhone
                ? AccountService.GetService().LoginResponse?.userProfile?.email
                : AccountService.GetService().LoginResponse?.userProfile?.cellPhone;
        }

        /// <summary>
        /// 显式水印 对外水印
        /// </summary>
        /// <param name="repeat">true 重复文本  飞机上使用 </param>
        /// <returns></returns>
        public static string GetApparentWatermarkText(bool repeat = true)
        {
            string text = string.Empty;
            if (AccountService.GetService().LoginResponse == null || AccountService.GetService().LoginResponse.userProfile == null)
            {
                return text;
            }
            UserProfile userProfile = AccountService.GetService().LoginResponse.userProfile;
            string phonenumber = AccountService.GetService().IsVirtualCellPhone ? userProfile.email : userProfile.cellPhone;
            // The prefix is stripped only from real cell phones; Substring from IndexOf keeps the
            // dash itself, so "86-123" becomes "-123".
            if (!AccountService.GetService().IsVirtualCellPhone && !string.IsNullOrEmpty(phonenumber) && phonenumber.Contains("-"))
            {
                phonenumber = phonenumber.Substring(phonenumber.IndexOf('-'));
            }
            // The unpadded form returned when repeat is false; a null displayName or phone
            // concatenates as empty.
            string singArray = userProfile.displayName + phonenumber;

            // 中间空格不显示 需要补足差距
            StringBuilder spaceStringBuilder = new StringBuilder();
            // The 40 trailing spaces separate repeated copies of the signature.
            for (int i = 0; i < 40; i++)
            {
                spaceStringBuilder.Append(" ");
            }

            string signStr = $"{userProfile.displayName}{phonenumber}{spaceStringBuilder}";

            if (repeat)
            {
                text = signStr;
                // The signature is appended until the text is at least 300 characters long: a
                // 20-character name plus phone gives a 60-character signature, and five copies
                // reach exactly 300.
                while (text.Length < 300)
                {
                    text += signStr;
                }
            }
            else
            {
                text = singArray;
            }

            return text;
        }
    }
}
