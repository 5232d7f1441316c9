/*
 * Holds client-side state: a child with a check flag and a local image path, plus a static user id
 * and push token that PacketManager copies into requests.
 */
using CommonData.Data;

namespace IManager_Native.Data
{
    /// <summary>
    /// 모바일 전용 자녀 정보
    /// </summary>
    public class MobileChildData
    {
        public Child ChildData = new Child();
        public bool IsChecked;
        public string ImageRealPath;
    }

    public static class UserData
    {
        public static int UserUID;
        public static bool IsAldetra;
    }

    public static class CommonStaticData
    {
        public static string FireBaseToken;
    }
}
