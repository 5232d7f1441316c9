using CommonData;
using IManager_Native.Utill;
using Xunit;

namespace IManager.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// Groups follow the prefix: an 11-digit 010 number splits 3-4-4, a 02 number 2-4-4, a
        /// 10-digit 031 number 3-3-4. Empty and null come back unchanged.
        /// </summary>
        [Theory]
        [InlineData("01012345678", "010.1234.5678")]
        [InlineData("0212345678", "02.1234.5678")]
        [InlineData("0311234567", "031.123.4567")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void PhoneNumberGetsDotsBetweenItsGroups(string phone, string expected)
        {
            Assert.Equal(expected, ConvertPhoneNumberFormat.ConvertFormat(phone));
        }

        [Fact]
        public void ZipRoundTripKeepsKoreanText()
        {
            // The JSON carries Hangul, so the round trip covers multibyte UTF-8 text as well as
            // ASCII.
            string json = "{\"Name\":\"햇님어린이집\",\"Result\":0}";
            string zipped = GZipManager.Zip(json);

            Assert.NotEqual(json, zipped);
            Assert.Equal(json, GZipManager.UnZip(zipped));
        }

        [Fact]
        public void StateAliasesMeanTheSameState()
        {
            // 앱의 switch 문들이 서로 다른 이름으로 같은 상태를 비교합니다
            Assert.Equal(ChildCheckState.Unknown, ChildCheckState.None);
            Assert.Equal(ChildCheckState.Attendance, ChildCheckState.TeacherOK);
            Assert.Equal(ChildCheckState.Attendance, ChildCheckState.CHECK_ARRIVE_SCHOOL);
            Assert.Equal(ChildCheckState.Miss, ChildCheckState.NotHere);
            Assert.Equal(ChildCheckState.AttendanceWait, ChildCheckState.GotoSchool);
            Assert.Equal(ChildCheckState.MissWait, ChildCheckState.Absence);
            // ParentOK is pinned to 3, so renumbering the enum fails here.
            Assert.Equal(3, (int)ChildCheckState.ParentOK);
            Assert.Equal(ErrorType.OK, ErrorType.SUCCESS);
            Assert.Equal(ErrorType.OK, ErrorType.None);
        }
    }
}
