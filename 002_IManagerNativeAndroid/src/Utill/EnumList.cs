using CommonData;

namespace IManager_Native.Droid.Utill
{
    /// <summary>
    /// 작동 모드
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// 기본 (사진을 넘기지 않음)
        /// </summary>
        Default,

        /// <summary>
        /// 원아 추가
        /// </summary>
        AddChild, 

        /// <summary>
        /// 원아 수정
        /// </summary>
        InsertChild,

        /// <summary>
        /// 원아 관리
        /// </summary>
        ChildManager,

        /// <summary>
        /// 교사 메인
        /// </summary>
        TeacherMain,
    }

    /// <summary>
    /// StartActivityForResult 요청 코드
    /// </summary>
    public enum IntentResultType
    {
        /// <summary>
        /// 교사 메인 로그아웃 확인창
        /// </summary>
        TeacherMainLogoutDialog = 100,

        /// <summary>
        /// 교사 메인 등원처리 확인창
        /// </summary>
        TeacherMainCheckDialog = 101,

        /// <summary>
        /// 교사 메인 등원처리 완료창
        /// </summary>
        TeacherMainSuccessDialog = 102,
    }
}
