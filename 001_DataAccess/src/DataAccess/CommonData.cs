/*
 * Shared enums for a child's attendance check state, error result codes, account kinds and picture
 * storage kinds; several entries are alias names for the same number.
 */
using System;

namespace CommonData
{
    public enum ChildCheckState
    {
        Unknown = 0,
        Attendance = 1, // 출석
        Miss = 2,       // 결석
        AttendanceWait = 11,    // 출석 미검증
        MissWait = 12,          // 결석 미검증

        /// <summary>
        /// The aliases below reuse the values above, so CHECK_GO_SCHOOL and AttendanceWait, for
        /// example, are the same value 11 and compare equal.
        /// </summary>
        None = Unknown,
        NONE = Unknown,
        CHECK_NONE = Unknown,
        UnChecked = Unknown,
        GotoSchool = AttendanceWait,
        CHECK_GO_SCHOOL = AttendanceWait,
        TeacherOK = Attendance,
        Checked = Attendance,
        TeacherChecked = Attendance,
        CHECK_ARRIVE_SCHOOL = Attendance,
        NotHere = Miss,
        TeacherNotHere = Miss,
        CHECK_UNENNROLL_SCHOOL = Miss,
        Absence = MissWait,
        CHECK_ATTENDANCE = MissWait,
        /// <summary>
        /// ParentOK is the only entry here with a new value of its own, 3.
        /// </summary>
        ParentOK = 3,
    }

    public enum ErrorType
    {
        OK = 0,
        Success = OK,
        SUCCESS = OK,
        None = OK,
        /// <summary>
        /// Failures are negative; zero and its aliases mean success.
        /// </summary>
        WrongID = -1,
        WrongPassword = -2,
        EmailAccountOnly = -3,
        AlreadyExistsID = -5,
        WrongAcademy = -11,
        UnknownPictureType = -21,
        InvalidUserUid = -90,
        InvalidChildUid = -91,
        CanUseOnlyParent = -97,
        CanUseOnlyTeacher = -98,
        NoPermission = -99,
        
        Unknown = -999,
    }

    public enum AccountType
    {
        NORMAL = 0,     // 학부모
        TEACHER = 1,    // 선생님
    }

    public enum PictureType
    {
        Unknown = -1,
        Uri = 0,
        Binary = 1,
    }
}
