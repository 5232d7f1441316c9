/*
 * Puts dots into a phone number and returns null, empty, shorter-than-9 or already-dotted input
 * unchanged.
 */
namespace IManager_Native.Utill
{
    /// <summary>
    /// 전화번호 사이에 "." 을 넣습니다 (01012345678 -> 010.1234.5678, 0212345678 -> 02.1234.5678)
    /// </summary>
    public static class ConvertPhoneNumberFormat
    {
        public static string ConvertFormat(string phone)
        {
            if (string.IsNullOrEmpty(phone) || phone.Length < 9 || phone.Contains("."))
                return phone;

            // For "021234567", head 2 and tail 5 give "02.123.4567".
            int head = phone.StartsWith("02") ? 2 : 3;
            int tail = phone.Length - 4;
            return $"{phone.Substring(0, head)}.{phone.Substring(head, tail - head)}.{phone.Substring(tail)}";
        }
    }
}
