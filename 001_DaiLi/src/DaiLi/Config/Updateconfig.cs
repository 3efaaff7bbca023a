/*
 * Update targets are numbered in steps of ten, from App at zero through AgentAndroidApp at sixty.
 */
namespace DaiLi.Enum
{
    public enum UpdateEnum
    {
        App = 0,
        Mobile = 10,
        IOSApp = 20,
        AndroidApp = 30,
        AgentApp = 40,
        AgentIOSApp = 50,
        AgentAndroidApp = 60
    }
}
