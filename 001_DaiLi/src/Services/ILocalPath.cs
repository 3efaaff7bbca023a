/*
 * Contract: LocalStorePath maps a URL string to a string, and IsExist returns a bool for a path.
 */
namespace DaiLi.Services
{
    public interface ILocalPath
    {
        string LocalStorePath(string url);
        bool IsExist(string path);
    }
}
