/*
 * Check kinds numbered apart from ChildCheckState; here Miss is 5, not 2.
 */
using Newtonsoft.Json;

namespace IManager_Native.Data
{
    public enum CheckType
    {
        Default = 0,
        TeacherOK = 1,
        TeacherNotHere = 2,
        ParentOK = 3,
        ParentNotHere = 4,
        Miss = 5,
    }
}
