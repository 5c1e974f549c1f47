using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 企业通讯录请求实体
    /// </summary>
    public class EntContRequest
    {
        /// <summary>
        /// 企业ID
        /// </summary>
        public string enterpriseId = null;

        /// <summary>
        /// 版本
        /// </summary>
        public int vs = 0;
    }

    /// <summary>
    /// 企业通讯录变化推送响应实体
    /// </summary>
    public class EntContResponse
    {
        /// <summary>
        /// 通讯录对象
        /// </summary>
        public contactProfile[] enterprises;
    }

    /// <summary>
	/// 通讯录对象
    /// </summary>
    public class contactProfile
    {
        /// <summary>
        /// 企业ID
        /// </summary>
        public string id;

        /// <summary>
        /// 版本
        /// </summary>
        public int vs;

        /// <summary>
        /// 返回值为1：表示增量更新;返回值为0：全量更新
        /// </summary>
        public int syncType;

        /// <summary>
        /// 企业管理员信息
        /// </summary>
        public AdminProfile admin;

        /// <summary>
        /// 新增因素信息
        /// </summary>
        public AddProfile add;

        /// <summary>
        /// 移除因素信息
        /// </summary>
        public RemoveProfile remove;
    }
    /// <summary>
    /// 企业管理员信息
    /// </summary>
    public class AdminProfile
    {
        /// <summary>
        /// 企业管理员电话号码
        /// </summary>
        public string phone;

        /// <summary>
        /// 企业姓名
        /// </summary>
        public string name;
    }

    /// <summary>
	/// 新增因素展示信息
    /// </summary>
    public class AddProfile
    {
        /// <summary>
        /// 企业用户组信息
        /// </summary>
        public UserItem[] users;

        /// <summary>
        /// 企业Nemo设备信息
        /// </summary>
        public NemoItem[] nemos;

        /// <summary>
        /// 企业分组信息
        /// </summary>
        public GroupItem[] groups;

        /// <summary>
        /// 企业h323设备信息
        /// </summary>
        public H323Item[] h323s;
    }

    /// <summary>
    /// 移除因素展示信息
    /// </summary>
    public class RemoveProfile
    {
        /// <summary>
        /// 企业Nemo设备ＩＤ
        /// </summary>
        public string[] nemos;

        /// <summary>
        /// 企业用户组ＩＤ
        /// </summary>
        public string[] users;

        /// <summary>
        /// 企业分组ＩＤ
        /// </summary>
        public string[] groups;
    }

    /// <summary>
    /// 企业用户组信息
    /// </summary>
    public class UserItem
    {
        /// <summary>
        /// 用户的ＩＤ
        /// </summary>
        public string id;

        /// <summary>
        /// 系统号
        /// </summary>
        public string systemId;

        /// <summary>
        /// 头像
        /// </summary>
        public string avatar;

        /// <summary>
        /// 国家码
        /// </summary>
        public string cCode;

        /// <summary>
        /// 用户电话号码
        /// </summary>
        public string phone;

        /// <summary>
        /// 用户己明
        /// </summary>
        public string name;

        /// <summary>
        /// 姓名编码
        /// </summary>
        public string nameCode;
    }

    /// <summary>
    /// 企业H323设备信息
    /// </summary>
    public class H323Item
    {
        /// <summary>
        /// H323设备Id
        /// </summary>
        public string id;

        /// <summary>
        /// 设备编号
        /// </summary>
        public string identifier;

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string displayName;

        /// <summary>
        /// 会员编码
        /// </summary>
        public string nameCode;

        /// <summary>
        /// Avatar of the H323 entry as sent, just like the avatar fields in UserItem and NemoItem.
        /// </summary>
        public string avatar;
    }

    /// <summary>
    /// 企业Nemo设备信息
    /// </summary>
    public class NemoItem
    {
        /// <summary>
        /// Nemo设备ＩＤ
        /// </summary>
        public string id;

        /// <summary>
        /// 系统编号
        /// </summary>
        public string systemId;

        /// <summary>
        /// Nemo设备号
        /// </summary>
        public string number;

        /// <summary>
        /// 管理员名称
        /// </summary>
        public string adminName;

        /// <summary>
        /// 管理员头像
        /// </summary>
        public string avatar;

        /// <summary>
        /// 企业名称
        /// </summary>
        public string name;

        /// <summary>
        /// 名称编码
        /// </summary>
        public string nameCode;

        /// <summary>
        /// Nemo设备类型
        /// </summary>
        public int type;
        /// <summary>
        /// Nemo呼出地址
        /// </summary>
        public string callUri;
    }

    /// <summary>
    /// 企业用户组信息
    /// </summary>
    public class GroupItem
    {
        /// <summary>
        /// 企业组Id
        /// </summary>
        public string id;

        /// <summary>
        /// 用户组名称
        /// </summary>
        public string name;

        /// <summary>
        /// 会议号
        /// </summary>
        public string conferenceNumber;

        /// <summary>
        /// Nemo设备
        /// </summary>
        public string[] nemos;

        /// <summary>
        /// 用户
        /// </summary>
        public string[] users;

        /// <summary>
        /// 企业H323设备信息
        /// </summary>
        public string[] h323s;
    }
}
