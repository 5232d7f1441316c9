/*
 * Turns a server ErrorType into the Korean message shown to the user, with one fixed string per
 * listed value chosen by a single switch; nothing is stored and no call order matters.
 */
namespace CommonData
{
    public static class SEnum
    {
        /// <summary>
        /// 서버 오류를 사용자에게 보여줄 문구로 바꿉니다.
        /// </summary>
        public static string ErrorTypeToString(ErrorType errorType)
        {
            switch (errorType)
            {
                case ErrorType.OK: return "성공했습니다";
                case ErrorType.WrongID: return "아이디를 다시 확인해주세요";
                case ErrorType.WrongPassword: return "비밀번호를 다시 확인해주세요";
                case ErrorType.EmailAccountOnly: return "이메일 계정만 사용할 수 있어요";
                case ErrorType.AlreadyExistsID: return "이미 사용중인 아이디 입니다";
                case ErrorType.WrongAcademy: return "어린이집 정보가 올바르지 않아요";
                case ErrorType.UnknownPictureType: return "사진 형식을 알 수 없어요";
                case ErrorType.InvalidUserUid: return "사용자 정보가 올바르지 않아요";
                case ErrorType.InvalidChildUid: return "아이 정보가 올바르지 않아요";
                case ErrorType.CanUseOnlyParent: return "학부모만 사용할 수 있어요";
                case ErrorType.CanUseOnlyTeacher: return "선생님만 사용할 수 있어요";
                case ErrorType.NoPermission: return "권한이 없어요";
                // Any ErrorType without its own case, such as an integer cast to the enum that
                // matches no member, falls here and gets the generic unknown-error message instead
                // of an exception.
                default: return "알 수 없는 오류가 발생했어요";
            }
        }
    }
}
