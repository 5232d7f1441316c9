using Xunit;

namespace IManager.Tests
{
    /// <summary>Intro, login, auto-login, join and terms, through the device as a user starts the app.</summary>
    [Collection("Server")]
    public class StartJobsTests
    {
        [Fact]
        public void IntroShowsItsLogoAndAnimationThenLogin()
        {
            using var phone = new Phone();
            string screen = phone.Run("wait 2", "screen", "wait 1.5", "screen");

            Assert.Contains("IntroActivity\n  - LinearLayout\n  ImageView_IntroLogo ImageView image Intro_Logo1\n  animation_view LottieAnimationView animation Intro.json", screen);
            Assert.Contains("LoginActivity", screen);
        }
    }
}
