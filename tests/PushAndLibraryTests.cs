/*
 * Drives the device console against a fresh test server to check how pushed messages become
 * notifications or screen changes, and that the push token reaches the server from both main
 * screens. It also checks that AndroidPacketUtill.Login returns the server's login answer and that
 * KeyValueManager values survive a new start of the Android host. The server tests each build
 * their own Phone, which points IMANAGER_SERVER at its server and deletes its data folder on
 * dispose. The class joins the "Server" collection because that variable and UserData are
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Support.V7.App;
using CommonData;
using CommonData.Packet;
using IManager_Native.Data;
using IManager_Native.Droid;
using IManager_Native.Droid.Utill;
using IManager_Native.Manager;
using KeyValueManagerInAndroid;
using Newtonsoft.Json;
using Xunit;

namespace IManager.Tests
{
    /// <summary>Push messages, the Firebase token, AndroidPacketUtill.Login and KeyValueManager.</summary>
    [Collection("Server")]
    public class PushAndLibraryTests
    {
        /// <summary>
        /// Base64 image data sent as the child's picture; the push assertions below look for
        /// "picture 4x3" in the notification line.
        /// </summary>
        const string Png4x3 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==";

        /// <summary>
        /// Builds the console command that delivers a PSA_MESSAGE_NOT as JSON. UseImage is set
        /// exactly when an image URI is given, so Push(t, b) yields a text-only message and Push(t,
        /// b, uri) a picture one.
        /// </summary>
        static string Push(string title, string body, string imageUri = null) => "push PSA_MESSAGE_NOT "
            + JsonConvert.SerializeObject(new PSA_MESSAGE_NOT { Title = title, Body = body, UseImage = imageUri != null, ImageUri = imageUri });

        /// <summary>A picture of 이바다 (mom2's child) stored on the server stand-in, as the app sends one; its URI.</summary>
        static string ServerPicture()
        {
            // UpdateChildInfo is called straight from the test process, not through the console,
            // so the process-wide UserData.UserUID is set first to 3, the uid the tests here look
            // up as mom2.
            UserData.UserUID = 3;
            // Child 2 gets a Binary picture made from Png4x3; the PictureUri the server returns is
            // what the image push then carries.
            return PacketManager.UpdateChildInfo(2, "이바다", new DateTime(2018, 7, 21), true, PictureType.Binary, Png4x3, "png", "").PictureUri;
        }

        [Fact]
        public void PushWithParentMainOpenWarnsOfAnAbsentChildNamedAndOfAnEmergency()
        {
            using var phone = new Phone();
            string picture = ServerPicture();
            // Ticks the first child present, swipes to the second child and ticks it absent, then
            // sends a plain push and one with an image. Each screen dump starts with the
            // ParentMainActivity header, which the split below relies on.
            string screen = phone.Run(Phone.LogIn("mom2@imanager.test").Concat(new[]
            {
                "tap ButtonGotoSchool", "tap ButtonOK", "swipe viewPagerChild 1", "tap ButtonNotGotoSchool", "tap ButtonOK", "wait 1", "screen",
                Push("등원확인", "이구름 등원"), "wait 2", "screen",
                Push("비상 상황 발생", "버스 사고\r\n원에 문의 바랍니다", picture), "wait 2", "screen",
            }).ToArray());

            // Splitting on the header gives runs[0] as the text before the first dump, then
            // runs[1..3] as the dumps after the ticks, after the plain push and after the image
            // push.
            string[] runs = screen.Split("ParentMainActivity\n");
            // A push announcing the arrival of a child the parent marked absent is not shown as
            // sent; the app posts its own emergency-titled attendance-error notification and shows
            // that child's page with the absent status.
            Assert.Contains("notification: 비상 상황 발생 | 출결 오류 사고가 발생했습니다. 원에 문의 바랍니다.", runs[2]);
            Assert.DoesNotContain("notification: 등원확인", runs[2]);
            Assert.Contains("TextViewChildNameTitle TextView \"이구름\"", runs[2]);
            Assert.Contains("TextViewUpdate TextView \"결석\"", runs[2]);
            // The CRLF in the body shows as a literal \n in the notification line, and the image
            // is reported by its size.
            Assert.Contains("notification: 비상 상황 발생 | 버스 사고\\n원에 문의 바랍니다 | picture 4x3", runs[3]);
        }

        [Fact]
        public void PushWhoseRefreshIsRefusedKeepsTheChildrenShown()
        {
            // The hook fires after the server has answered, so the check update itself succeeds
            // and only the requests after it see the changed account type.
            using var phone = new Phone((request, state) =>
            {
                if (request.Contains("UPDATE_CHILD_CHECK_REQ"))
                    state.Accounts.Single(a => a.UserUid == 3).AccountType = AccountType.TEACHER;   // mom2's next child list is refused
            });
            string screen = phone.Run(Phone.LogIn("mom2@imanager.test").Concat(new[]
                { "tap ButtonGotoSchool", "tap ButtonOK", "wait 0.5", Push("등원확인", "이바다 등원"), "wait 1", "tap ButtonCallBus", "screen" }).ToArray());

            // The refused refresh must leave the earlier child list in place: the child's name
            // still shows and the bus button still dials.
            Assert.Contains("TextViewChildNameTitle TextView \"이바다\"", screen);
            Assert.Contains("intent: android.intent.action.CALL tel:01033334444", screen);
        }

        [Fact]
        public void PushWithNoParentMainPostsAnInboxOrAPictureNotification()
        {
            using var phone = new Phone();
            string picture = ServerPicture();
            // No login is typed, so the app stays on LoginActivity after the intro; with no parent
            // main screen open, both pushes become system notifications.
            string screen = phone.Run("wait 3",
                Push("등원확인", "이바다 등원\r\n이구름 등원"), "wait 1",
                Push("사진", "이바다 사진", picture), "wait 1", "screen");

            Assert.Contains("LoginActivity", screen);
            // A multi-line text push becomes an inbox-style notification whose lines are the body
            // split at CRLF; the push with an image becomes a picture notification instead.
            Assert.Contains("notification: 등원확인 | 이바다 등원\\n이구름 등원 | lines: 이바다 등원 / 이구름 등원\n", screen);
            Assert.Contains("notification: 사진 | 이바다 사진 | picture 4x3\n", screen);
        }

        [Fact]
        public void TokenFromTheStartIsSentByParentMainAndTeacherMain()
        {
            using var phone = new Phone();
            // Both runs share the Phone's data folder, so the teacher's login starts from the app
            // data the parent's run left.
            phone.Run(Phone.LogIn("mom2@imanager.test"));
            phone.Run(Phone.LogIn("teacher@imanager.test", "teach123"));

            var parent = phone.Server.State.Accounts.Single(a => a.UserUid == 3);
            var teacher = phone.Server.State.Accounts.Single(a => a.UserUid == 1);
            // The token must match the pattern, be the same for both accounts, and be stored with
            // type 1 for the parent and 0 for the teacher.
            Assert.Matches("^[-_A-Za-z0-9]{11}:APA91b", parent.Token);
            Assert.Equal(parent.Token, teacher.Token);
            Assert.Equal((1, 0), (parent.TokenType, teacher.TokenType));
        }

        [Fact]
        public async System.Threading.Tasks.Task AndroidPacketUtillLoginAnswersTheServersAck()
        {
            using var phone = new Phone();
            // The password is sent Base64-encoded, as in Phone.NewParent; the wrong-password call
            // passes a different Base64 string.
            string password = Convert.ToBase64String(Encoding.UTF8.GetBytes("parent123"));

            PAS_LOGIN_ACK ack = await AndroidPacketUtill.Login("mom2@imanager.test", password);
            PAS_LOGIN_ACK wrong = await AndroidPacketUtill.Login("mom2@imanager.test", "d3Jvbmc=");

            // The ack is compared as a tuple, so the result, uid, account type and academy uid all
            // have to come from the server's answer.
            Assert.Equal((ErrorType.OK, 3, AccountType.NORMAL, 1), (ack.Result, ack.UserUid, ack.AccountType, ack.AcademyUid));
            Assert.Equal(ErrorType.WrongPassword, wrong.Result);
        }

        [Fact]
        public void KeyValueManagerKeepsEachTypeAcrossANewStart()
        {
            string dir = Path.Combine(Path.GetTempPath(), "imanager-" + Guid.NewGuid().ToString("N"));
            // Each call boots a new Android host on the same folder, so the reads after the second
            // call check what the first host left there.
            AppCompatActivity Start()
            {
                AndroidHost.Boot(typeof(IManagerApplication), dir);
                return AndroidHost.Run(() => new AppCompatActivity());
            }
            try
            {
                var activity = Start();
                KeyValueManager.SaveData("LoginID", "mom1@imanager.test", activity);
                KeyValueManager.SaveData("IsAutoLogin", true, activity);
                KeyValueManager.SaveData("Count", 7, activity);
                KeyValueManager.SaveData("Ratio", 1.5f, activity);
                // 1L << 40 is beyond the int range, so the long value only round-trips if all 64
                // bits are kept.
                KeyValueManager.SaveData("Stamp", 1L << 40, activity);
                KeyValueManager.SaveData("Names", new List<string> { "이바다", "이구름" }, activity);

                activity = Start();
                Assert.Equal("mom1@imanager.test", KeyValueManager.GetString("LoginID", activity));
                Assert.True(KeyValueManager.GetBool("IsAutoLogin", activity));
                Assert.Equal(7, KeyValueManager.GetInt("Count", activity));
                Assert.Equal(1.5f, KeyValueManager.GetFloat("Ratio", activity));
                Assert.Equal(1L << 40, KeyValueManager.GetLong("Stamp", activity));
                Assert.Equal(new[] { "이바다", "이구름" }, KeyValueManager.GetList("Names", activity));

                // A missing key yields the pinned defaults: an empty string, false, -1 for each
                // numeric getter, and an empty list below.
                Assert.Equal(("", false, -1, -1f, -1L), (KeyValueManager.GetString("x", activity), KeyValueManager.GetBool("x", activity),
                    KeyValueManager.GetInt("x", activity), KeyValueManager.GetFloat("x", activity), KeyValueManager.GetLong("x", activity)));
                Assert.Empty(KeyValueManager.GetList("x", activity));
            }
            finally
            {
                // Shutdown runs even when an assertion fails, and it runs before the temporary
                // folder is deleted.
                AndroidHost.Shutdown();
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
