/*
 * Each test gets a new DatabaseMgr in its own temporary directory, since xunit builds a fresh
 * instance of the class per test. storeCompany writes a small department tree, members and groups,
 * and the tests read them back through the manager's contact queries and check names, types,
 * paging and search results. The constructor waits for the database thread so the tables exist
 * before any test runs. Dispose shuts the manager down before deleting the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VellaLix.Module.DataCenter;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using Xunit;
using ItemType = VellaLix.Service.RestAPI.Contact.ContactItemVo.ContactItemType;

namespace BrinoVo.Tests
{
    // The engine's local database as NemoServiceImpl creates it: new DatabaseMgr(observer, appDataPath).
    // Only the SQLite tables (contacts) run here; the Access tables (desk.mdb through Jet OLEDB) need Windows.
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test's files apart from every other run; Dispose deletes
        /// the whole tree.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "brinovo-db-" + Guid.NewGuid().ToString("N"));
        private readonly IDatabaseMgr mDb;

        /// <summary>
        /// Every callback is empty because the tests only read values returned by the synchronous
        /// queries.
        /// </summary>
        private class Observer : IDatabaseMgrCallbacks
        {
            public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList) { }
            public void onDBGetLoginUserResult(DBLoginUserInfo userInfo) { }
            public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList) { }
            public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList) { }
        }

        public DatabaseTests()
        {
            Directory.CreateDirectory(mDir);
            // The directory is created first because the manager is given a path inside it; the
            // file search further down looks through subdirectories for the contact database.
            mDb = new DatabaseMgr(new Observer(), Path.Combine(mDir, "app"));
            // runs on the database thread after init() (which creates the tables)
            mDb.getLoginUserListSync();
        }

        public void Dispose()
        {
            // The manager is shut down first because the directory holding its files is deleted
            // next.
            mDb.shutdown();
            Directory.Delete(mDir, true);
        }

        /// <summary>
        /// Departments and members are stored out of their order values (Support before Sales,
        /// members counted down), so the read-back order has to come from the order fields. Ann
        /// Boss and Joanna share group g1 for the group test.
        /// </summary>
        private void storeCompany(int salesMembers)
        {
            mDb.UpdateContactDepartments(new List<DepartmentTable>
            {
                new DepartmentTable { id = "1", pid = "0", name = "Company", order = "0" },
                new DepartmentTable { id = "3", pid = "1", name = "Support", order = "2" },
                new DepartmentTable { id = "2", pid = "1", name = "Sales", order = "1" },
            });
            var members = new List<ContactMemberTable>();
            // With salesMembers = 3 this adds u2, u1, u0 in that sequence.
            for (int i = salesMembers - 1; i >= 0; i--)
            {
                members.Add(new ContactMemberTable { id = "u" + i, name = "Member " + i, departmentId = "2", order = i.ToString(), clientType = "0" });
            }
            members.Add(new ContactMemberTable { id = "boss", name = "Ann Boss", phone = "555-0100", departmentId = "1", order = "0", clientType = "0", groupId = "g1" });
            members.Add(new ContactMemberTable { id = "j", name = "Joanna", departmentId = "3", order = "0", clientType = "0", groupId = "g1" });
            mDb.UpdateContactMembers(members);
        }

        [Fact]
        public void ContactsAreReadBackPagedByHundredInTheirOrder()
        {
            // 101 Sales members is one more than a page of 100, so the second page holds exactly
            // one.
            storeCompany(101);

            // Department 0 is the top level: the root department, its subdepartments ordered by
            // their order value, then the root's own members.
            List<ContactItemVo> root = mDb.GetContactMainListData(0, 0);
            Assert.Equal(new[] { "Company", "Sales", "Support", "Ann Boss" }, root.Select(x => x.Name));
            Assert.Equal(new[] { ItemType.ITEM_TYPE_ROOT_DEP, ItemType.ITEM_TYPE_DEP, ItemType.ITEM_TYPE_DEP, ItemType.ITEM_TYPE_USER }.Select(x => x.ToString()),
                root.Select(x => x.Type.ToString()));
            Assert.Equal("2", root[1].Did);
            Assert.Equal("Company", root[3].DeptName);

            List<ContactItemVo> page0 = mDb.GetContactMainListData(2, 0);
            List<ContactItemVo> page1 = mDb.GetContactMainListData(2, 1);
            Assert.Equal(100, page0.Count);
            // The order values are strings, yet u0 … u99 is expected, which is numeric order; in
            // text order "10" would come before "2".
            Assert.Equal(Enumerable.Range(0, 100).Select(i => "u" + i), page0.Select(x => x.Uid));
            Assert.Equal(new[] { "u100" }, page1.Select(x => x.Uid));
            Assert.Equal("Sales", page1[0].DeptName);

            // An unknown department gives an empty list, not an error.
            Assert.Empty(mDb.GetContactMainListData(99, 0));
            Assert.Equal("Sales", mDb.GetDepartmentsStringByUid("u7"));
        }

        [Fact]
        public void SearchPutsTheExactNameFirstAndGroupsListTheirMembers()
        {
            storeCompany(3);
            mDb.UpdateContactGroups(new List<GroupTable> { new GroupTable { id = "g1", name = "Leads" } });

            // "ann" matches both names; the test expects Ann Boss ahead of Joanna.
            Assert.Equal(new[] { "Ann Boss", "Joanna" }, mDb.GetContactPage4Search("ann", 0).Select(x => x.Name));
            // Phone numbers are searched as well, and a prefix of the number is enough.
            Assert.Equal(new[] { "boss" }, mDb.GetContactPage4Search("555-01", 0).Select(x => x.Uid));
            Assert.Empty(mDb.GetContactPage4Search("nobody", 0));
            // a later page starts where the page before ended
            var pages = mDb.GetContactPage4Search("Member", 0, 2).Concat(mDb.GetContactPage4Search("Member", 1, 2));
            // With a page size of 2, the two pages hold three members together. They are sorted
            // here because the order inside a page is not what is checked.
            Assert.Equal(new[] { "u0", "u1", "u2" }, pages.Select(x => x.Uid).OrderBy(x => x));

            Assert.Equal(new[] { "Leads" }, mDb.GetContactGroup().Select(x => x.Name));
            Assert.Equal(new[] { "boss", "j" }, mDb.GetContactGroupMember("g1").Select(x => x.Uid).OrderBy(x => x));
        }

        [Fact]
        public void ResetLeavesEmptyContactTablesThatTakeNewContacts()
        {
            storeCompany(3);
            mDb.ResetAllContactDB();

            Assert.Empty(mDb.GetContactMainListData(2, 0));
            Assert.Empty(mDb.GetContactGroup());

            // Contacts stored after the reset are read back as usual.
            storeCompany(1);
            Assert.Equal(new[] { "u0" }, mDb.GetContactMainListData(2, 0).Select(x => x.Uid));
        }

        // The database thread (Handler) that the engine's synchronous calls wait on
        [Fact]
        public void SynchronousCallsOnTheDatabaseThreadDoNotWaitForever()
        {
            // The nested sendAction runs on the handler's own thread. If it queued and waited
            // there it would never return, so Wait(5000) turns that case into a failure instead of
            // a hang.
            var handler = new Handler("db-test");
            bool ran = false;
            // a synchronous call made on the thread itself runs at once
            Assert.True(Task.Run(() => handler.sendAction(() => handler.sendAction(() => ran = true))).Wait(5000));
            Assert.True(ran);

            // after shutdown a synchronous call returns instead of waiting for the thread that ended
            handler.shutdown();
            Assert.True(Task.Run(() => handler.sendAction(() => { })).Wait(5000));
        }

        [Fact]
        public void TheContactFileIsKeptWithTheEnginePassword()
        {
            storeCompany(1);
            // The first 15 bytes are compared with the text header that every plain SQLite file
            // starts with. If the header is missing, the file was not written as plain SQLite.
            byte[] head = File.ReadAllBytes(Directory.GetFiles(mDir, "*database.db", SearchOption.AllDirectories).Single()).Take(15).ToArray();
            Assert.NotEqual("SQLite format 3", System.Text.Encoding.ASCII.GetString(head));
        }
    }
}
