/*
 * Logs the seeded teacher in through the device console and drives the class list: presence and
 * absence ticks, sending them, search, child details, reloading and logout. Each test starts a
 * fresh Phone. Teacher puts the login commands before a test's own, and StateOf reads a child's
 * stored check state from the server, so a test can check both the dumps and what a send stored.
 * Taps suffixed #n act on the n-th listed row, as the assertions show for #1 and the first child.
 */
using System.Linq;
using CommonData;
using IManager.Server;
using Xunit;

namespace IManager.Tests
{
    /// <summary>What the teacher does on TeacherMainActivity, through the device after the seed teacher logs in.</summary>
    [Collection("Server")]
    public class TeacherTests
    {
        /// <summary>
        /// Concat keeps the login steps first, so the given commands run on TeacherMainActivity.
        /// </summary>
        static string[] Teacher(params string[] commands) => Phone.LogIn("teacher@imanager.test", "teach123").Concat(commands).ToArray();

        /// <summary>
        /// Single throws when no child or more than one child has the name, so a renamed or
        /// duplicated seed child fails the test here.
        /// </summary>
        static ChildCheckState StateOf(Phone phone, string name) => phone.Server.State.Children.Single(c => c.Name == name).State;

        [Fact]
        public void ClassListShowsChildrenAndAnEmptyClassShowsTheAnimation()
        {
            using var phone = new Phone();
            string screen = phone.Run(Teacher("screen"));

            Assert.Contains("TeacherMainActivity", screen);
            Assert.Contains("TextViewSchoolClass TextView \"햇님어린이집 | 해바라기반\"\n  TextViewTeacher TextView \"최선생 선생님\"", screen);
            // The seed class holds four children; counting TextViewChildName occurrences checks
            // that exactly four rows are drawn.
            Assert.Contains("TextViewTotalChildCount TextView \"재원생 리스트 4명\"", screen);
            Assert.Contains("ImageViewChildPhoto ImageView image teacher_main_child_photo\n  TextViewChildName TextView \"김하늘\"", screen);
            Assert.Equal(4, screen.Split("TextViewChildName").Length - 1);

            // A second teacher with academy 2 is added straight into the server state, and the run
            // expects that class to have no children: the empty-list animation and a count of 0.
            phone.Server.State.Accounts.Add(new AccountRecord { UserUid = 9, Email = "moon@imanager.test", Password = "teach123", AccountType = AccountType.TEACHER, AcademyUid = 2 });
            string empty = phone.Run(Phone.LogIn("moon@imanager.test", "teach123").Append("screen").ToArray());

            Assert.Contains("LottieViewEmptyList LottieAnimationView animation empty_list.json", empty);
            Assert.Contains("TextViewTotalChildCount TextView \"재원생 리스트 0명\"", empty);
            Assert.DoesNotContain("TextViewChildName", empty);
        }

        [Fact]
        public void CheckPresentOrAbsentTapAgainUnchecksAndTheSendButtonChanges()
        {
            using var phone = new Phone();
            string screen = phone.Run(Teacher("screen", "tap ButtonCheckChild#1", "tap ButtonNotHereChild#2", "screen",
                "tap ButtonCheckChild#1", "tap ButtonNotHereChild#2", "screen"));
            // Skip(1) drops the text before the first dump, leaving the dumps before the taps,
            // after the ticks and after the repeated taps.
            string[] shots = screen.Split("TeacherMainActivity\n").Skip(1).ToArray();

            // With nothing ticked, the send button has its plain background; any tick switches it
            // to the commit background, and a second tap on the same button clears the tick.
            Assert.Contains("ButtonCheckAllCheck Button \"등원처리 보내기\" background teacher_check_btn_1", shots[0]);
            Assert.Contains("\"김하늘\"\n  ImageViewCheckChild ImageView image teacher_click\n", shots[1]);
            // A row holds one tick at a time: the second child is marked absent, so its present
            // image stays unclicked.
            Assert.Contains("\"박별\"\n  ImageViewCheckChild ImageView image teacher_unclick\n  ButtonCheckChild Button \"등원\"\n  ImageViewNotHereChild ImageView image teacher_click", shots[1]);
            Assert.Contains("background teacher_check_commit_btn", shots[1]);
            Assert.DoesNotContain("image teacher_click", shots[2]);
            Assert.Contains("background teacher_check_btn_1", shots[2]);
        }

        [Fact]
        public void SendCountsTheChecksStoresTheStatesAndKeepsOnlyUnchecked()
        {
            using var phone = new Phone();
            // Two present ticks and one absent tick, then send. The result dialog counts them, its
            // OK leads to a completion dialog, and the second OK returns to the list.
            string screen = phone.Run(Teacher("tap ButtonCheckChild#1", "tap ButtonCheckChild#2", "tap ButtonNotHereChild#3",
                "tap ButtonCheckAllCheck", "screen", "tap Button_OkBt", "screen", "tap Button_OkBt", "screen"));

            Assert.Contains("TeacherCheckChildResultDialogActivity\n", screen);
            Assert.Contains("TextView_CheckCount TextView \"등원 2명\"\n  TextView_NotHereCount TextView \"결석 1명\"", screen);
            Assert.Contains("TextView_Title TextView \"등원처리\"", screen);
            Assert.Contains("등원처리가 완료되었습니다", screen);
            // Only the last list dump is checked. The three ticked children are dropped, leaving
            // one unticked row, while the server stores Attendance for the present ticks, Miss for
            // the absent one and Unknown for the untouched child.
            string after = screen.Substring(screen.LastIndexOf("TeacherMainActivity"));
            Assert.Contains("재원생 리스트 1명", after);
            Assert.Equal(new[] { "이바다" }, after.Split("TextViewChildName TextView \"").Skip(1).Select(s => s.Split('"')[0]));
            Assert.Equal(ChildCheckState.Attendance, StateOf(phone, "김하늘"));
            Assert.Equal(ChildCheckState.Attendance, StateOf(phone, "박별"));
            Assert.Equal(ChildCheckState.Miss, StateOf(phone, "이구름"));
            Assert.Equal(ChildCheckState.Unknown, StateOf(phone, "이바다"));
        }

        [Fact]
        public void SearchShowsMatchesAndBackShowsAll()
        {
            using var phone = new Phone();
            // The third child is ticked before the search for "이", which keeps two rows; #1 in the
            // found list is that ticked child, so tapping it clears the earlier tick.
            string screen = phone.Run(Teacher("tap ButtonCheckChild#3", "type EditTextChildName 이", "tap ButtonSearch", "screen",
                "tap ButtonCheckChild#1", "screen", "back", "screen"));
            string[] shots = screen.Split("TeacherMainActivity\n").Skip(1).ToArray();

            Assert.Equal(2, shots[0].Split("TextViewChildName").Length - 1);
            Assert.Contains("\"이구름\"\n  ImageViewCheckChild ImageView image teacher_click\n", shots[0]);
            Assert.DoesNotContain("\"김하늘\"", shots[0]);
            // a child checked before the search is unchecked by a tap in the found list
            Assert.Contains("\"이구름\"\n  ImageViewCheckChild ImageView image teacher_unclick\n", shots[1]);
            Assert.Contains("background teacher_check_btn_1", shots[1]);
            // Back from the search restores all four rows.
            Assert.Equal(4, shots[2].Split("TextViewChildName").Length - 1);
        }

        [Fact]
        public void ChildInfoShowsParentsAndBusAndCalls()
        {
            using var phone = new Phone();
            // #1 opens the first child's details. The call buttons send CALL intents with the dots
            // of the shown numbers removed: 010.2000.0001 becomes tel:01020000001.
            string screen = phone.Run(Teacher("tap ButtonChildInfo#1", "screen", "tap Button_CallMom", "tap Button_CallFather", "screen"));

            Assert.Contains("ChildInfoDialogActivity", screen);
            Assert.Contains("TextView_Child_Name TextView \"김하늘\"", screen);
            Assert.Contains("TextView_Mom_Info TextView \"박엄마 | 010.2000.0001\"", screen);
            Assert.Contains("TextView_Father_Info TextView \"김아빠 | 010.2000.0002\"", screen);
            Assert.Contains("TextView_Car_Info TextView \"서울 12가 3456호차 | 정기사 기사님\"", screen);
            Assert.Contains("intent: android.intent.action.CALL tel:01020000001\nintent: android.intent.action.CALL tel:01020000002", screen);
        }

        [Fact]
        public void LogoReloadsTheClassFromTheServer()
        {
            using var phone = new Phone();
            // Sending one present tick drops that child, so the list shows 3 rows. Tapping the
            // title logo fetches the class again and shows all 4, with the earlier tick cleared.
            string screen = phone.Run(Teacher("tap ButtonCheckChild#1", "tap ButtonCheckAllCheck", "tap Button_OkBt", "tap Button_OkBt",
                "screen", "tap CommonDialogView_titleImage", "screen"));
            string[] shots = screen.Split("TeacherMainActivity\n").Skip(1).ToArray();

            Assert.Contains("재원생 리스트 3명", shots[0]);
            Assert.Contains("재원생 리스트 4명", shots[1]);
            Assert.Contains("TextViewChildName TextView \"김하늘\"\n  ImageViewCheckChild ImageView image teacher_unclick", shots[1]);
        }

        [Fact]
        public void LogoutAsksThenLoginWithoutLoggingInAgainAndBackTwiceEnds()
        {
            using var phone = new Phone();
            // The first back shows a toast asking for a second press, and the second back ends the
            // app, which prints "app ended" last.
            string ended = phone.Run(Teacher("back", "screen", "back"));
            Assert.Contains("toast: 한번 더 누르시면 종료합니다.", ended);
            Assert.EndsWith("app ended\n", ended);

            // Auto-login is ticked here, yet after the logout is confirmed the app goes to
            // LoginActivity and does not return to the teacher screen within 2.5 s.
            string screen = phone.Run(Phone.LogIn("teacher@imanager.test", "teach123", auto: true).Concat(new[]
                { "tap CommonDialogView_SubButton", "tap RelativeLayoutLogout", "screen", "tap Button_OkBt", "wait 2.5", "screen" }).ToArray());
            Assert.Contains("CommonDialogActivity\n", screen);
            Assert.Contains("TextView_Message TextView \"정말 로그아웃 하시겠어요?\"", screen);
            // Only the output after the last dialog message is checked, so the teacher dump from
            // before the logout does not count.
            string last = screen.Substring(screen.LastIndexOf("TextView_Message"));
            Assert.Contains("\nLoginActivity\n", last);
            Assert.DoesNotContain("TeacherMainActivity", last);
        }
    }
}
