using CommonData;
using IManager_Native.Util;
using Java.Nio.Channels;

namespace IManager_Native.Droid.Utill
{
    /// <summary>
    /// 작동 모드
    /// </summary>
    public enum Mode
    {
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
}
