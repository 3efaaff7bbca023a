/*
 * Entry point that blocks in Phone.Run until the app closes or the input ends.
 */
namespace DaiLi.Droid
{
    //在设备上运行: 命令从标准输入读, 屏幕打印到标准输出
    public static class Program
    {
        public static void Main()
        {
            PhoneDevice.Phone.Run(System.Console.In, System.Console.Out);
        }
    }
}
