/*
 * Contact-side records. ContactItemVo is a flat view of one contact tree entry, tagged with a
 * ContactItemType. ContactMemberTable, DepartmentTable, GroupTable and RoomTable hold rows as
 * strings. ContactOnlineResponse carries a list of id/state pairs for presence. Member, department
 * and group rows default every string to empty, while ContactItemVo, RoomTable and the presence
 * types start with nulls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace VellaLix.Service.RestAPI.Contact
{
    public class ContactItemVo
    {
        /// <summary>
        /// ITEM_TYPE_NONE follows ITEM_TYPE_SUB_GROUP without an explicit value, so it takes 6; it
        /// is also the initial value of Type below.
        /// </summary>
        public enum ContactItemType
        {
            ITEM_TYPE_ROOT_DEP = 0,//根目录
            ITEM_TYPE_DEP = 1,
            ITEM_TYPE_USER = 2,
            ITEM_TYPE_GROUP = 3,
            ITEM_TYPE_ROOM = 4,
            ITEM_TYPE_SUB_GROUP = 5,
            ITEM_TYPE_NONE,
        }

        public string Name { get; set; }
        public string Phone { get; set; }
        public string ClientType { get; set; }
        public string CallUri { get; set; }
        public bool OnLine { get; set; }
        public string Did { get; set; }
        public ContactItemVo.ContactItemType Type { get; set; } = ContactItemVo.ContactItemType.ITEM_TYPE_NONE;
        public string GroupId { get; set; }
        public string Avatar { get; set; }
        public string ConfNumber { get; set; }
        public string DeptName { get; set; }
        public string Email { get; set; }
        public string Number { get; set; }
        public string Position { get; set; }
        public string Uid { get; set; }
        public string Hide { get; set; }
        public string CallNum { get; set; }
    }

    public class ContactMemberTable
    {
        /// <summary>
        /// PHONE is a const and so static, which keeps it out of an instance's serialized Json.NET
        /// output.
        /// </summary>
        [JsonIgnore]
        public const string PHONE = "PHONE";

        /// <summary>
        /// Every property defaults to the empty string, so a row built without a value for some
        /// field serializes it as "" rather than null.
        /// </summary>
        public string avatar { get; set; } = "";
        public string cCode { get; set; } = "";
        public string callUri { get; set; } = "";
        public string clientType { get; set; } = "";
        public string departmentId { get; set; } = "";
        public string email { get; set; } = "";
        public string id { get; set; } = "";
        public string name { get; set; } = "";
        public string namePinyin { get; set; } = "";
        public string order { get; set; } = "";
        public string phone { get; set; } = "";
        public string type { get; set; } = "";
        public string hide { get; set; } = "";
        public string callNum { get; set; } = "";
        public string groupId { get; set; } = "";
        public string confNumber { get; set; } = "";
        /// <summary>
        /// Number and Position use PascalCase unlike the other members, so under default Json.NET
        /// naming their JSON keys keep that casing.
        /// </summary>
        public string Number { get; set; } = "";
        public string Position { get; set; } = "";
    }

    public class DepartmentTable
    {
        public string id { get; set; } = "";
        public string level { get; set; } = "";
        public string name { get; set; } = "";
        public string order { get; set; } = "";
        public string pid { get; set; } = "";
    }

    public class GroupTable
    {
        public string callable { get; set; } = "";
        public string confNumber { get; set; } = "";
        public string id { get; set; } = "";
        public string name { get; set; } = "";
        public string visible { get; set; } = "";
    }

    public class RoomTable
    {
        public string id { get; set; }
        public string meetingNumber { get; set; }
        public string displayName { get; set; }
        public string deptId { get; set; }
        public string nameCode { get; set; }
        public string deptName { get; set; }
        public string contacts { get; set; }
    }
    //在线状态请求
    public class ContactOnlineResponse
    {
        /// <summary>
        /// Null until assigned; each entry pairs a contact id with a state string.
        /// </summary>
        public List<ContactOnlineDevice> PresenceInfoList { get; set; }
    }
    //在线状态，含状态
    public class ContactOnlineDevice
    {
        public string id { get; set; }
        public string state { get; set; }
    }
}
