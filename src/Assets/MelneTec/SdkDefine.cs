/*
 * Fixed string codes in four families; the first digit, 1 to 4, marks the BANNER_, REWARD_, FULL_
 * or INSERT_ group and the last digits number the members from 001.
 */
namespace Assets.MelneTec
{
    public static class SdkDefine
    {
        public static string BANNER_WIN = "10001";
        public static string BANNER_FAIL = "10002";
        public static string BANNER_START = "10003";

        public static string REWARD_RELIFE = "20001";
        public static string REWARD_ENTERLEVEL = "20002";
        public static string REWARD_FAIL = "20003";

        public static string FULL_RESULT = "30001";
        public static string FULL_ENTER = "30002";

        public static string INSERT_RESULT = "40001";
        public static string INSERT_TIMING = "40002";
    }
}
