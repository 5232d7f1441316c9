using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CommonData;
using CommonData.Data;
using IManager.Server;
using IManager_Native.Data;
using IManager_Native.Manager;
using Xunit;

namespace IManager.Tests
{
    /// <summary>The server stand-in on a free port, one for the collection.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerHost Host { get; } = ServerHost.Start();
        public void Dispose() => Host.Dispose();
    }

    // IMANAGER_SERVER and UserData are process-wide: these tests run alone, one after another.
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    [Collection("Server")]
    public class ServerRulesTests
    {
        readonly ServerHost Host;

        public ServerRulesTests(ServerFixture fixture)
        {
            Host = fixture.Host;
            Environment.SetEnvironmentVariable("IMANAGER_SERVER", Host.Address);
        }

        static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        static int LogIn(string email, string password = "parent123")
        {
            var ack = PacketManager.Login(email, B64(password));
            Assert.Equal(ErrorType.OK, ack.Result);
            return UserData.UserUID = ack.UserUid;
        }

        [Fact]
        public void LoginTellsUnknownIdFromWrongPasswordAndNoServerFromBoth()
        {
            Assert.Equal(ErrorType.WrongID, PacketManager.Login("nobody@imanager.test", B64("parent123")).Result);
            Assert.Equal(ErrorType.WrongPassword, PacketManager.Login("mom1@imanager.test", B64("parent124")).Result);
            Assert.Equal(ErrorType.WrongPassword, PacketManager.Login("mom1@imanager.test", "parent123").Result); // not base64 of it

            var teacher = PacketManager.Login("teacher@imanager.test", B64("teach123"));
            Assert.Equal((ErrorType.OK, AccountType.TEACHER, 1), (teacher.Result, teacher.AccountType, teacher.AcademyUid));

            Environment.SetEnvironmentVariable("IMANAGER_SERVER", "http://127.0.0.1:1");
            Assert.Null(PacketManager.Login("mom1@imanager.test", B64("parent123")));
        }

        [Fact]
        public void TakenEmailIsRefusedAndNewAccountIsParentWithoutAcademy()
        {
            Assert.Equal(ErrorType.AlreadyExistsID, PacketManager.CheckID("MOM2@imanager.test").Result);
            Assert.Equal(ErrorType.AlreadyExistsID, PacketManager.Join("mom2@imanager.test", B64("x123456"), "01099990000", "1234").Result);

            Assert.Equal(ErrorType.OK, PacketManager.CheckID("new@imanager.test").Result);
            Assert.Equal(ErrorType.OK, PacketManager.Join("new@imanager.test", B64("new1234"), "01099990000", "1234").Result);
            var login = PacketManager.Login("new@imanager.test", B64("new1234"));
            Assert.Equal((ErrorType.OK, AccountType.NORMAL, -1), (login.Result, login.AccountType, login.AcademyUid));
        }

        [Fact]
        public void CallsOfTheOtherRoleOrOfNoOneAreRefused()
        {
            LogIn("teacher@imanager.test", "teach123");
            Assert.Equal(ErrorType.CanUseOnlyParent, PacketManager.ParentChildInfo().Result);
            Assert.Equal(ErrorType.CanUseOnlyParent, PacketManager.UpdateSchool(new Academy { AcademyUid = 2 }).Result);
            Assert.Equal(ErrorType.NoPermission, PacketManager.TeacherClassInfo(2).Result);
            Assert.Equal(ErrorType.WrongAcademy, PacketManager.TeacherClassInfo(77).Result);
            Assert.Equal(ErrorType.NoPermission, PacketManager.UpdateChildState(1, ChildCheckState.AttendanceWait).Result);

            LogIn("mom1@imanager.test");
            Assert.Equal(ErrorType.CanUseOnlyTeacher, PacketManager.TeacherClassInfo(1).Result);
            Assert.Equal(ErrorType.WrongAcademy, PacketManager.UpdateSchool(new Academy { AcademyUid = 77 }).Result);
            Assert.Equal(ErrorType.NoPermission, PacketManager.UpdateChildState(1, ChildCheckState.Attendance).Result);

            UserData.UserUID = 9999;
            Assert.Equal(ErrorType.InvalidUserUid, PacketManager.ParentChildInfo().Result);
            Assert.Equal(ErrorType.InvalidUserUid, PacketManager.SendToken(1).Result);
        }

        [Fact]
        public void UnknownOrSomeoneElsesChildIsRefused()
        {
            LogIn("mom1@imanager.test");
            int otherChild = 2; // 이바다, mom2's
            Assert.Equal(ErrorType.InvalidChildUid, PacketManager.UpdateChildInfo(999, "누구", DateTime.Today, false, -1, "", "", "").Result);
            Assert.Equal(ErrorType.InvalidChildUid, PacketManager.UpdateChildInfo(otherChild, "이바다", DateTime.Today, false, -1, "", "", "").Result);
            Assert.Equal(ErrorType.InvalidChildUid, PacketManager.UpdateChildState(999, ChildCheckState.GotoSchool).Result);
            Assert.Equal(ErrorType.NoPermission, PacketManager.UpdateChildState(otherChild, ChildCheckState.GotoSchool).Result);

            LogIn("teacher@imanager.test", "teach123");
            var checks = new List<ChildCheck> { new ChildCheck { ChildUid = 1, ChildCheckState = ChildCheckState.Checked },
                                                new ChildCheck { ChildUid = 999, ChildCheckState = ChildCheckState.NotHere } };
            Assert.Equal(ErrorType.InvalidChildUid, PacketManager.UpdateChildState(checks).Result);
        }

        [Fact]
        public async Task ChildAddedWithPictureComesBackWithAUriServingIt()
        {
            byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
            LogIn("mom1@imanager.test");
            var ack = PacketManager.UpdateChildInfo(-1, "김바람", new DateTime(2021, 5, 1), true, (int)PictureType.Binary,
                Convert.ToBase64String(picture), "jpg", "");

            Assert.Equal(ErrorType.OK, ack.Result);
            Assert.StartsWith(Host.Address + "/picture/", ack.PictureUri);
            Assert.Equal(picture, await new HttpClient().GetByteArrayAsync(ack.PictureUri));

            Child child = PacketManager.ParentChildInfo().ListChild.Single(c => c.ChildUid == ack.ChildUid);
            Assert.Equal((ack.PictureUri, "햇님어린이집", "해바라기반"), (child.PictureUri, child.Academy.Name, child.ClassInfo.Name));

            LogIn("teacher@imanager.test", "teach123");
            Assert.Contains(PacketManager.TeacherClassInfo(1).ListChild, c => c.ChildUid == ack.ChildUid);
        }
    }
}
