/*
 * Plain field-only records for the child data: Child bundles a uid, name, birth date, picture,
 * today's check state, its Academy and ClassInfo objects, and the parent and driver contacts,
 * while ChildCheck carries only a child uid and a check state.
 */
using System;

namespace CommonData.Data
{
    public class Academy
    {
        public int AcademyUid;
        public string Name;
        public string OwnerName;
        public string Phone;
    }

    public class ClassInfo
    {
        public string Name;
        public string TeacherName;
        public string TeacherPhone;
    }

    public class Child
    {
        public int ChildUid;
        public string Name;
        public DateTime Birth;
        public string PictureUri;
        public ChildCheckState TodayState;

        public Academy Academy;
        public ClassInfo ClassInfo;

        public string FatherName;
        public string FatherPhone;
        public string MotherName;
        public string MotherPhone;

        public string CarNumber;
        public string DriverName;
        public string DriverPhone;
    }

    public class ChildCheck
    {
        /// <summary>
        /// Uses the same uid as Child.ChildUid, so a check carries no copy of the child's other
        /// fields.
        /// </summary>
        public int ChildUid;
        public ChildCheckState ChildCheckState;
    }
}
