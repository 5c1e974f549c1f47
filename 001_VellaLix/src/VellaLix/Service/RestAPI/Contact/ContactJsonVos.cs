/*
 * Data shapes for contact JSON: one string-only record for group members, one for department
 * members, and a container holding department, group and meeting-room lists. Every scalar value is
 * kept as a string, including order. The three lists in DepartmentJsonVo stay null until they are
 * assigned.
 */
using System.Collections.Generic;
namespace VellaLix.Service.RestAPI.Contact
{
    public class GroupMemberJsonVo
    {
        public string type { get; set; }
        public string phone { get; set; }
        public string name { get; set; }
        public string namePinyin { get; set; }
        public string id { get; set; }
        public string groupId { get; set; }
        public string email { get; set; }
        public string confNumber { get; set; }
        public string clientType { get; set; }
        public string callUri { get; set; }
        public string cCode { get; set; }
        public string avatar { get; set; }
    }

    /// <summary>
    /// Carries departmentId and order where GroupMemberJsonVo carries groupId and confNumber; the
    /// remaining fields are the same.
    /// </summary>
    public class DepMemberJsonVo
    {
        public string avatar { get; set; }
        public string cCode { get; set; }
        public string callUri { get; set; }
        public string clientType { get; set; }
        public string departmentId { get; set; }
        public string email { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public string namePinyin { get; set; }
        public string order { get; set; }
        public string phone { get; set; }
        public string type { get; set; }
    }

    public class DepartmentJsonVo
    {
        public List<DepartmentTable> departments { get; set; }
        public List<GroupTable> groups { get; set; }
        public List<RoomTable> meetingRooms { get; set; }
    }


}
