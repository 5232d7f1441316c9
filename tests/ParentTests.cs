using System;
using System.IO;
using System.Linq;
using CommonData;
using Xunit;

namespace IManager.Tests
{
    /// <summary>Search school, child registration, parent main, child management and add child, through the device.</summary>
    [Collection("Server")]
    public class ParentTests
    {
        /// <summary>
        /// Pager takes a page index appended to it. Menu is the dialog sub-button that opens the
        /// side menu used by later steps.
        /// </summary>
        const string Pager = "swipe viewPagerChild ", Menu = "tap CommonDialogView_SubButton";

        /// <summary>Logs in, types the commands, returns what each `screen` printed (index 0: before the first).</summary>
        static string[] Screens(Phone phone, string id, params string[] commands) =>
            phone.Run(Phone.LogIn(id).Concat(commands).Append("screen").ToArray()).Split("Activity\n");

        /// <summary>
        /// The data folder is created here because a test may pick this file before the first Run.
        /// </summary>
        static string Picture(Phone phone)
        {
            string file = Path.Combine(Directory.CreateDirectory(phone.DataDir).FullName, "pic.png");
            File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGM4kWIERwzEcQBCchXhIRsTawAAAABJRU5ErkJggg=="));
            return file;
        }

        /// <summary>
        /// The server keeps each upload under the last segment of its URI. FF D8 starts a JPEG, so
        /// the PNG picked on the device must arrive as JPEG.
        /// </summary>
        static void AssertJpeg(Phone phone, string uri) =>
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, phone.Server.State.Picture(uri.Substring(uri.LastIndexOf('/') + 1)).Take(2));

        [Fact]
        public void SearchSchoolListsFindsNoneAndPicksAnAcademy()
        {
            using var phone = new Phone();
            Phone.NewParent();
            // Typing 없는 matches no academy. 어린이집 matches two, and #2 taps the second of them.
            string[] s = Screens(phone, "new@imanager.test", "screen",
                "type editTextSearchSchool 햇님", "tap buttonSearch", "wait 0.5", "screen",
                "type editTextSearchSchool 없는", "key editTextSearchSchool ENTER", "wait 0.5", "screen",
                "type editTextSearchSchool 어린이집", "key editTextSearchSchool ENTER", "wait 0.5", "screen",
                "tap ButtonCheckAll#2");

            // Splitting on "Activity\n" leaves each activity's name at the end of the piece before
            // its dump. s[0] ending in SearchSchool means the first dump is SearchSchoolActivity,
            // and s[4] ending in InsertChildInfo is the screen reached after the last tap.
            Assert.EndsWith("SearchSchool", s[0]);
            Assert.Contains("textViewSearchTitle TextView \"검색 결과(1)\"", s[2]);
            Assert.Contains("TextViewSchoolTitle TextView \"햇님어린이집\"", s[2]);
            Assert.Single(s[3].Split('\n'), line => line == "toast: 검색된 결과가 없습니다");   // one search a key press
            Assert.Contains("검색 결과(2)", s[4]);
            Assert.Contains("TextViewSchoolTitle TextView \"달님어린이집\"", s[4]);
            Assert.EndsWith("InsertChildInfo", s[4]);
        }

        [Fact]
        public void InsertChildInfoConfirmsAndRegistersAcademyParentsAndChildWithPhoto()
        {
            using var phone = new Phone();
            Phone.NewParent();
            // The birthday starts as 201801, six digits, so the first tap of the button is
            // refused. 20181305 is refused next, then 20180105 reaches the confirm, which is
            // cancelled once and accepted after the photo.
            string[] s = Screens(phone, "new@imanager.test",
                "type editTextSearchSchool 달님", "tap buttonSearch", "wait 0.5", "tap ButtonCheckAll",
                "type editTextChildName 새싹", "type editTextBirthDay 201801", "type editTextMomName 엄마",
                "type editTextMomPhoneNumber 01011112222", "type editTextFatherName 아빠", "screen",
                "type editTextFatherPhoneNumber 01033334444", "type editTextMomName", "screen", "type editTextMomName 엄마",
                "tap buttonAddChildParent", "screen",
                "type editTextBirthDay 20181305", "tap buttonAddChildParent", "type editTextBirthDay 20180105",
                "tap buttonAddChildParent", "tap Button_CancelBt", "wait 1", "screen", "tap buttonPhoto", "pick " + Picture(phone), "wait 0.5",
                "tap buttonAddChildParent", "screen", "tap Button_OkBt", "wait 1");

            Assert.DoesNotContain("buttonAddChildParent", s[1] + s[2]);   // not all filled, then one cleared
            // A six-digit birthday and month 13 both get the same toast right after the tap.
            Assert.Contains("buttonAddChildParent Button \"등록하기\"\ntoast: 생일을 정확히 입력해주세요", s[3]);
            Assert.Contains("buttonAddChildParent Button \"등록하기\"\ntoast: 생일을 정확히 입력해주세요", s[4]);
            Assert.EndsWith("InsertChildInfo", s[3]);   // a cancelled confirm stays here
            // The confirm shows the birthday exactly as typed and joins each parent's name and
            // phone with " | ".
            Assert.Contains("TextView_Child_Name TextView \"새싹\"\n  TextView_Child_Birthday TextView \"20180105\"\n  " +
                "TextView_Mom_Info TextView \"엄마 | 01011112222\"\n  TextView_Father_Info TextView \"아빠 | 01033334444\"", s[5]);

            var state = phone.Server.State;
            var parent = state.Accounts.Single(a => a.Email == "new@imanager.test");
            var child = state.Children.Single(c => c.ParentUid == parent.UserUid);
            // The academy saved is the one picked (uid 2), and the mother's name survives being
            // cleared and retyped.
            Assert.Equal((2, "엄마", "01033334444"), (parent.AcademyUid, parent.MotherName, parent.FatherPhone));
            Assert.Equal(("새싹", new DateTime(2018, 1, 5)), (child.Name, child.Birth));
            AssertJpeg(phone, child.PictureUri);
            Assert.EndsWith("ParentMain", s[5]);
            // After OK, the main screen shows the server's URI, not the local file.
            Assert.Contains("ImageViewSoloChildPhoto ImageView image " + child.PictureUri, s[6]);
            // The dump prints the newline between academy and class as an escaped \n.
            Assert.Contains("TextViewSoloSchoolNameTitle TextView \"달님어린이집\\n별빛반\"\n  TextViewSoloChildNameTitle TextView \"새싹\"", s[6]);
        }

        [Fact]
        public void InsertChildInfoSaysSoWhenTheServerRefusesTheAcademyOrTheParents()
        {
            // each academy update flips the new parent between teacher (refused) and parent: the 1st confirm fails
            // at the academy, the 2nd gets past it and fails at the parents' info
            using var phone = new Phone((request, state) =>
            {
                var parent = state.Accounts.Single(a => a.Email == "new@imanager.test");
                // The search flips first, so the first academy update is answered while the
                // account is a teacher.
                if (request.Contains("SEARCH_ACADEMY") || request.Contains("UPDATE_PARENT_ACADMEY"))
                    parent.AccountType = parent.AccountType == AccountType.NORMAL ? AccountType.TEACHER : AccountType.NORMAL;
            });
            Phone.NewParent();
            string[] s = Screens(phone, "new@imanager.test",
                "type editTextSearchSchool 달님", "tap buttonSearch", "wait 0.5", "tap ButtonCheckAll",
                "type editTextChildName 새싹", "type editTextBirthDay 20180105", "type editTextMomName 엄마",
                "type editTextMomPhoneNumber 01011112222", "type editTextFatherName 아빠", "type editTextFatherPhoneNumber 01033334444",
                "tap buttonAddChildParent", "tap Button_OkBt", "wait 1", "screen", "tap buttonAddChildParent", "tap Button_OkBt", "wait 1");

            const string Refused = "toast: 아이 정보를 업데이트 하지 못 했어요\\n다시 시도해주세요";
            // [^15..] is the length of "InsertChildInfo"; both confirms leave the app on that
            // screen.
            Assert.Equal(("InsertChildInfo", "InsertChildInfo"), (s[0][^15..], s[1][^15..]));
            Assert.Contains(Refused, s[1]);
            Assert.Contains(Refused, s[2]);
            Assert.DoesNotContain("dialog:", s[1] + s[2]);
            var state = phone.Server.State;
            var parent = state.Accounts.Single(a => a.Email == "new@imanager.test");
            // The second attempt's academy update stuck (uid 2). The parents' info was refused, so
            // the mother's name stays null and no child is created.
            Assert.Equal((2, (string)null), (parent.AcademyUid, parent.MotherName));
            Assert.DoesNotContain(state.Children, c => c.ParentUid == parent.UserUid);
        }

        [Fact]
        public void ParentMainWithOneChildGoesToSchoolCallsAndLogsOutThroughTheMenu()
        {
            using var phone = new Phone();
            string[] s = Screens(phone, "mom1@imanager.test", "screen",
                "tap ButtonSoloGotoSchool", "screen", "tap ButtonOK", "wait 0.5", "tap ButtonCallBus", "tap ButtonCallTeacher", "screen",
                Menu, "screen", "tap ButtonMenuClose", "screen", Menu, "tap RelativeLayoutLogout", "screen", "tap Button_OkBt", "wait 0.5");

            // DayOfWeek counts from Sunday as 0, matching the order of the weekday characters.
            string today = $"{DateTime.Now:yyyy년 MM월 dd일} {"일월화수목금토"[(int)DateTime.Now.DayOfWeek]}요일";
            Assert.Contains($"TextViewSoloSchoolNameTitle TextView \"햇님어린이집\\n해바라기반\"\n  TextViewSoloChildNameTitle TextView \"김하늘\"\n  TextViewSoloToday TextView \"{today}\"", s[1]);
            Assert.Contains("TextViewBus TextView \"서울 12가 3456호차 | 정기사기사님\"", s[1]);
            Assert.Contains("TextViewTeacher TextView \"한햇님 | 02.1234.5678\"", s[1]);
            Assert.Contains("TextViewTitle TextView \"아이등원\"", s[2]);
            Assert.Contains("TextViewSoloChildStateMessage TextView \"등원 확인을 기다려 주세요\"", s[3]);
            Assert.Contains("TextViewSoloUpdate TextView \"등원 중..\"", s[3]);
            // The bus is called first, then the teacher. The teacher's number is dialled without
            // the dots it is shown with.
            Assert.Contains("intent: android.intent.action.CALL tel:01033334444\nintent: android.intent.action.CALL tel:0212345678", s[3]);
            Assert.Equal(ChildCheckState.Unknown, phone.Server.State.Children[0].State);   // this path sends nothing
            Assert.Contains("TextViewChildManager TextView \"아이관리\"", s[4]);
            // Closing the menu removes IncludeMenu from the dump.
            Assert.DoesNotContain("IncludeMenu", s[5]);
            Assert.Contains("TextView_Message TextView \"정말 로그아웃 하시겠어요?\"", s[6]);
            // s[6] ending in Login means the screen after the logout OK is LoginActivity.
            Assert.EndsWith("Login", s[6]);
        }

        [Fact]
        public void ParentMainWithSeveralChildrenPagesMarksEachAndClosesOnSecondBack()
        {
            using var phone = new Phone();
            phone.Server.State.Children[2].AcademyUid = 2;   // 이구름 goes to 달님어린이집
            // Page 1 is the second child. Going to school is marked there, then absence on page 0.
            string[] s = Screens(phone, "mom2@imanager.test", "screen", Pager + "1", "screen",
                "tap ButtonGotoSchool", "tap ButtonOK", "wait 0.5", "screen", Pager + "0", "tap ButtonNotGotoSchool", "screen", "tap ButtonOK", "wait 0.5",
                "back", "screen", "back");

            Assert.Contains("TextViewChildNameTitle TextView \"이바다\"", s[1]);
            // Three pieces mean CircleViewUtill occurs exactly twice.
            Assert.Equal(3, s[1].Split("CircleViewUtill").Length);
            Assert.Contains("TextViewChildNameTitle TextView \"이구름\"", s[2]);
            Assert.Contains("TextViewBus TextView \"서울 12가 3456 | 정기사기사님\"", s[1]);
            // With the second child moved to academy 2, its page shows that academy's bus,
            // director block and teacher.
            Assert.Contains("TextViewBus TextView \"경기 34나 5678 | 강기사기사님\"\n  ButtonCallBus Button \"전화\"\n  RelativeLayoutDirectorParent RelativeLayout\n  - LinearLayout\n  TextViewTeacher TextView \"오달님 | 031.876.5432\"", s[2]);
            Assert.Contains("TextViewChildNameTitle TextView \"이구름\"", s[3]);
            Assert.Contains("TextViewBus TextView \"경기 34나 5678 | 강기사기사님\"", s[3]);
            Assert.Contains("TextViewTitle TextView \"아이결석\"", s[4]);
            Assert.Contains("TextViewChildNameTitle TextView \"이바다\"", s[5]);
            Assert.Contains("TextViewUpdate TextView \"결석\"", s[5]);
            // The first back only toasts; the second ends the app.
            Assert.Contains("toast: 한번 더 누르시면 종료합니다.", s[5]);
            Assert.EndsWith("app ended\n", s[5]);
            var children = phone.Server.State.Children;
            // A parent's marks go to the waiting states: absence to MissWait, going to school to
            // AttendanceWait.
            Assert.Equal((ChildCheckState.MissWait, ChildCheckState.AttendanceWait), (children[1].State, children[2].State));
        }

        [Fact]
        public void ParentMainWaitsWhenTheChildListIsRefusedAndCallsTheShownChildAfterOneIsGone()
        {
            using var phone = new Phone((request, state) =>
            {
                // The trailing comma keeps uid 2 from matching uids such as 20. Only logins are
                // checked, so mom2's login is untouched.
                if (request.Contains("LOGIN_REQ") && request.Contains("\"UserUid\":2,"))
                    state.Accounts.Single(a => a.UserUid == 2).AccountType = AccountType.TEACHER;   // mom1's child list is refused
                // Once the check is answered, the next child list holds one child, so the push's
                // refresh moves the screen to the solo layout.
                if (request.Contains("UPDATE_CHILD_CHECK_REQ"))
                    state.Children.RemoveAll(c => c.Name == "이구름");
            });
            // No commands follow the login, so refused[1] is the single appended dump.
            string[] refused = Screens(phone, "mom1@imanager.test");
            string[] s = Screens(phone, "mom2@imanager.test", Pager + "1", "tap ButtonGotoSchool", "tap ButtonOK", "wait 0.5",
                "push PSA_MESSAGE_NOT {\"Title\":\"등원확인\",\"Body\":\"이바다 등원\"}", "wait 1", "tap ButtonCallBus");

            Assert.EndsWith("ParentMain", refused[0]);
            Assert.Contains("TextViewChildWaitTitle TextView \"아직 등록대기중이네요\\n잠시만 기다려주세요 :)\"", refused[1]);
            Assert.Contains("TextViewSoloChildNameTitle TextView \"이바다\"", s[1]);
            // The bus call goes to the number of the child still shown.
            Assert.Contains("intent: android.intent.action.CALL tel:01033334444", s[1]);
        }

        [Fact]
        public void AldetraTapsTheStateLineToArriveAndBackToUnanswered()
        {
            using var phone = new Phone();
            string[] s = Screens(phone, "aldetra@imanager.test", "tap ButtonSoloGotoSchool", "tap ButtonOK", "wait 0.5",
                "tap TextViewSoloUpdate", "wait 0.5", "screen", "tap TextViewSoloUpdate");

            Assert.Contains("TextViewSoloChildStateMessage TextView \"아이가 어린이집에 도착하였습니다\"", s[1]);
            Assert.Contains("TextViewSoloUpdate TextView \"등원 확인\"", s[1]);
            // After both taps, the server still holds AttendanceWait from the go-to-school mark.
            Assert.Equal(ChildCheckState.AttendanceWait, phone.Server.State.Children[3].State);
            Assert.Contains("TextViewSoloChildStateMessage TextView \"오늘 우리 아이를 등원 시킬까요?\"", s[2]);
            Assert.Contains("ButtonSoloGotoSchool Button \"등원\"", s[2]);
        }

        [Fact]
        public void ChildManagementListsChildrenChangesAPhotoAndParentMainReloads()
        {
            using var phone = new Phone();
            string pic = Picture(phone);
            // ButtonPhoto#2 is the second child's photo button. The sub-button then returns to the
            // main screen, which is paged to that child.
            string[] s = Screens(phone, "mom2@imanager.test", Menu, "tap RelativeLayoutChildManager", "wait 0.5", "screen",
                "tap ButtonPhoto#2", "pick " + pic, "wait 0.5", "screen", "tap CommonDialogView_SubButton", "wait 0.5", Pager + "1");

            Assert.Contains("TextViewChildName TextView \"이바다\"\n  TextViewBirthDay TextView \"2018년07월21일\"\n  TextViewSchool TextView \"햇님어린이집|해바라기반\"", s[1]);
            Assert.Contains("TextViewChildName TextView \"이구름\"\n  TextViewBirthDay TextView \"2020년11월02일\"", s[1]);
            // Right after picking, the list shows the local file, before any server URI.
            Assert.Contains($"ImageViewChildPhoto ImageView image {pic}\n  - LinearLayout\n  TextViewChildName TextView \"이구름\"", s[2]);
            string uri = phone.Server.State.Children[2].PictureUri;
            AssertJpeg(phone, uri);
            Assert.EndsWith("ParentMain", s[2]);
            // The main screen reloads on return and shows the uploaded picture's server URI.
            Assert.Contains($"ImageViewChildPhoto ImageView image {uri}\n  TextViewSchoolNameTitle TextView \"햇님어린이집\\n해바라기반\"\n  TextViewChildNameTitle TextView \"이구름\"", s[3]);
        }

        [Fact]
        public void AddChildRefusesAShortBirthdayThenAddsTheChildToTheList()
        {
            using var phone = new Phone();
            // A four-digit birthday is stopped by a toast. An eight-digit one with month 13 gets
            // the retry dialog after the request.
            string[] s = Screens(phone, "mom1@imanager.test", Menu, "tap RelativeLayoutChildManager", "wait 0.5",
                "tap CommonDialogView_MainButton", "type AddChildEditTextChildName 김바람", "type AddChildEditTextBirthday 2019",
                "tap AddChildButtonRequest", "type AddChildEditTextBirthday 20191305", "tap AddChildButtonRequest", "wait 0.5", "screen", "tap Button_OkBt",
                "type AddChildEditTextBirthday 20190303", "tap AddChildButtonRequest", "wait 0.5", "screen",
                "tap Button_OkBt", "wait 0.5");

            Assert.Contains("toast: 생일을 정확히 입력해주세요", s[1]);
            Assert.Contains("TextView_Message TextView \"생일을 다시 입력해주세요 (ex.20181225)\"", s[1]);
            Assert.Contains("TextView_Title TextView \"아이 추가 완료\"", s[2]);
            var child = phone.Server.State.Children.Last();
            // ParentUid 2 is mom1's uid, the account logged in here.
            Assert.Equal((2, "김바람", new DateTime(2019, 3, 3)), (child.ParentUid, child.Name, child.Birth));
            Assert.EndsWith("ChildManagement", s[2]);
            Assert.Contains("TextViewChildName TextView \"김바람\"\n  TextViewBirthDay TextView \"2019년03월03일\"\n  TextViewSchool TextView \"햇님어린이집|해바라기반\"", s[3]);
        }

        [Fact]
        public void DownloadsPictureWhoseIdIsItsPathGivesThatPath()
        {
            // The document id after "raw:" is a URL-encoded absolute path, which getPath decodes.
            var picked = Android.Net.Uri.Parse("content://com.android.providers.downloads.documents/document/raw%3A%2Fstorage%2Femulated%2F0%2FDownload%2Fpic.jpg");
            // The context is null, so this path has to come from the URI alone.
            Assert.Equal("/storage/emulated/0/Download/pic.jpg", IManager_Native.Droid.Utill.GetRealFilePathUtill.getPath(null, picked));
        }
    }
}
