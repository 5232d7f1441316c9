/*
 * Starts the app through the device console, one fresh Phone per test, and follows the intro,
 * login, auto-login, join and the terms pages by the screen dumps, dialogs and toasts it prints.
 * Server-side effects are read from phone.Server.State. Server behavior is changed either through
 * the Phone's answered hook or by disposing the server.
 */
using System.Linq;
using Xunit;

namespace IManager.Tests
{
    /// <summary>Intro, login, auto-login, join and terms, through the device as a user starts the app.</summary>
    [Collection("Server")]
    public class StartTests
    {
        [Fact]
        public void IntroShowsItsLogoAndAnimationThenLogin()
        {
            using var phone = new Phone();
            // The dump at 2 s catches the intro; by 3.5 s in all the app has moved on, and the
            // regex requires the last dump to be LoginActivity with only indented widget lines
            // after it.
            string screen = phone.Run("wait 2", "screen", "wait 1.5", "screen");

            Assert.Contains("IntroActivity\n  - LinearLayout\n  ImageView_IntroLogo ImageView image Intro_Logo1\n  animation_view LottieAnimationView animation Intro.json", screen);
            Assert.Matches(@"\nLoginActivity\n(  .*\n)*$", screen);
            Assert.DoesNotContain("LoginActivity", phone.Run("wait 0.5", "back", "wait 3", "screen"));   // left before the login
        }

        [Theory]
        [InlineData("mom1@imanager.test", "parent123", "ParentMainActivity")]
        [InlineData("teacher@imanager.test", "teach123", "TeacherMainActivity")]
        [InlineData("new@imanager.test", "parent123", "SearchSchoolActivity")]
        public void LoginLandsEachAccountOnItsScreen(string id, string password, string activity)
        {
            using var phone = new Phone();
            // The new parent is created straight through PacketManager for every row, so the third
            // row has an account without an academy; the other rows use accounts already on the
            // server.
            Phone.NewParent();

            string screen = phone.Run([.. Phone.LogIn(id, password), "screen"]);

            // StartsWith relies on the run printing nothing before its single dump, so the dump's
            // header is the landing activity.
            Assert.StartsWith(activity + "\n", screen);
        }

        [Fact]
        public void LoginRefusalsShowTheirDialog()
        {
            using var phone = new Phone();
            // Four refusals in a row: empty id, empty password, wrong password and unknown id.
            // Each dialog is closed with its OK button before the next attempt, and the two
            // attempts that reach the server wait 3 s for the answer.
            string screen = phone.Run(
                "wait 3", "tap login_ButtonLoginStart", "screen", "tap Button_OkBt",
                "type login_EditTextID mom1@imanager.test", "tap login_ButtonLoginStart", "screen", "tap Button_OkBt",
                "type join_EditTextPassword wrong12", "tap login_ButtonLoginStart", "wait 3", "screen", "tap Button_OkBt",
                "type login_EditTextID nobody@imanager.test", "tap login_ButtonLoginStart", "wait 3", "screen");

            Assert.Contains("CommonDialogActivity", screen);
            Assert.Contains("TextView_Message TextView \"아이디가 입력되지 않았어요\"", screen);
            Assert.Contains("TextView_Message TextView \"비밀번호가 입력되지 않았어요\"", screen);
            Assert.Contains("TextView_Message TextView \"비밀번호를 다시 확인해주세요\"", screen);
            Assert.Contains("TextView_Message TextView \"아이디를 다시 확인해주세요\"", screen);

            // With the server disposed the login request cannot be answered, and the dialog then
            // shows a login-failure title instead of one of the messages above.
            phone.Server.Dispose();
            Assert.Contains("TextView_Title TextView \"로그인 실패\"", phone.Run([.. Phone.LogIn("mom1@imanager.test"), "screen"]));
        }

        [Fact]
        public void AutoLoginOnTheNextStartButNotRightAfterLogout()
        {
            using var phone = new Phone();
            // Ticking auto-login stores it in the data folder, so the next run on the same Phone
            // skips the login screen.
            phone.Run(Phone.LogIn("mom1@imanager.test", auto: true));

            // After 6 s the auto-login has reached the parent main screen. The side menu is
            // opened, logout is confirmed, and 4 s later the login screen shows with the
            // auto-login box still ticked.
            string screen = phone.Run("wait 6", "screen", "tap CommonDialogView_SubButton", "tap RelativeLayoutLogout",
                "screen", "tap Button_OkBt", "wait 4", "screen");

            Assert.StartsWith("ParentMainActivity\n", screen);
            Assert.Contains("TextView_Message TextView \"정말 로그아웃 하시겠어요?\"", screen);
            Assert.Matches(@"\nLoginActivity\n(  .*\n)*$", screen);
            Assert.Contains("login_ImageViewAutoLoginCheck ImageView image menu_common_join_radio_yes", screen);

            // unticked at the next login: the start after that stays on the login screen
            phone.Run("wait 3", "type join_EditTextPassword parent123", "tap login_ButtonAutoLogin", "tap login_ButtonLoginStart", "wait 3");
            // Tapping the auto-login button during that login toggles the stored tick off, so this
            // start waits on LoginActivity and its dump is the whole output.
            Assert.Matches(@"^LoginActivity\n(  .*\n)*$", phone.Run("wait 6", "screen"));
        }

        [Fact]
        public void JoinChecksEachRuleThenTheAccountLogsIn()
        {
            using var phone = new Phone();
            // The teacher button is picked and a taken id is checked before a free one. Each join
            // tap then fails on the next unmet rule, giving one toast per tap in the asserted
            // order: short password, passwords differ, phone number missing, terms not agreed,
            // then success.
            string screen = phone.Run(
                "wait 3", "tap join_ButtonJoin", "tap join_ButtonTeacher", "screen",
                "type join_EditTextEmail mom1@imanager.test", "tap join_ButtonCheckID", "screen",
                "type join_EditTextEmail newmom@imanager.test", "tap join_ButtonCheckID",
                "type join_EditTextPassword abc", "tap join_ButtonJoin",
                "type join_EditTextPassword abcdef", "type join_EditTextPasswordCheck abcdeg", "tap join_ButtonJoin",
                "type join_EditTextPasswordCheck abcdef", "tap join_ButtonJoin",
                "type join_EditTextPhoneNumber 01055556666", "tap join_ButtonJoin",
                "tap joon_ButtonCheckProvision", "tap join_ButtonJoin", "screen",
                "type login_EditTextID newmom@imanager.test", "type join_EditTextPassword abcdef",
                "tap login_ButtonLoginStart", "wait 3", "screen");

            Assert.Contains("join_ImageViewParentCheck ImageView image menu_common_radio_no", screen);
            Assert.Contains("join_ImageViewTeacherCheck ImageView image menu_common_radio_yes", screen);
            Assert.Contains("toast: 아이디를 다시 확인해 주세요\n", screen);
            Assert.Contains("toast: 사용가능한 아이디 입니다\ntoast: 비밀번호길이가 짧습니다 :(\ntoast: 비밀번호가 일치하지 않습니다 :(\n" +
                "toast: 휴대폰 번호를 입력해주세요 :)\ntoast: 약관에 동의해주세요 :)\ntoast: 회원가입이 완료되었습니다 :)\\n로그인 해주세요\n", screen);
            // Picking the teacher button makes the server record the new account as TEACHER, so
            // its login lands on an empty class list.
            Assert.Equal(CommonData.AccountType.TEACHER, phone.Server.State.Accounts.Single(a => a.Email == "newmom@imanager.test").AccountType);
            Assert.Contains("\nTeacherMainActivity\n", screen);
            Assert.Contains("TextViewTotalChildCount TextView \"재원생 리스트 0명\"", screen);
        }

        [Fact]
        public void JoinSaysWhyTheServerRefusedAndAsksForANewCheckAfterTheIdChanges()
        {
            // the id is taken by someone else right after its check said it was free
            using var phone = new Phone((request, state) =>
            {
                // The hook fires after the email check has already been answered as free, so the
                // added account only affects the join that follows, which the server refuses.
                if (request.Contains("CHECK_EMAIL_REQ"))
                    state.Accounts.Add(new IManager.Server.AccountRecord { UserUid = 99, Email = "late@imanager.test" });
            });
            // After the refusal the id is changed and join is tapped without a new check; the app
            // stays on JoinActivity and asks for a duplicate check.
            string screen = phone.Run(
                "wait 4", "tap join_ButtonJoin", "type join_EditTextEmail late@imanager.test", "tap join_ButtonCheckID",
                "type join_EditTextPassword abcdef", "type join_EditTextPasswordCheck abcdef", "type join_EditTextPhoneNumber 01055556666",
                "tap joon_ButtonCheckProvision", "tap join_ButtonJoin", "wait 1",
                "type join_EditTextEmail mom1@imanager.test", "tap join_ButtonJoin", "wait 1", "screen");

            Assert.StartsWith("JoinActivity\n", screen);
            Assert.Contains("toast: 사용가능한 아이디 입니다\ntoast: 이미 사용중인 아이디 입니다\ntoast: 아이디 중복확인을 해주세요 :)\n", screen);
        }

        [Fact]
        public void TermsShowTheServersTwoTextsInWebViews()
        {
            using var phone = new Phone();
            // The terms page shows two texts from the server in its two WebViews; the assertions
            // check only their opening words.
            string screen = phone.Run("wait 3", "tap join_ButtonJoin", "tap join_ButtonShowMeTheProvision", "screen");

            Assert.Contains("ProvisionActivity", screen);
            Assert.Contains("TextView_Provision WebView \"아이 매니저 이용약관", screen);
            Assert.Contains("TextView_PersonalInformation WebView \"개인정보 수집 및 이용 안내", screen);
        }
    }
}
