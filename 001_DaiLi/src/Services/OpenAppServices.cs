/*
 * Contract with two void calls: Open takes a URL, and InstallApk takes a path.
 */
namespace DaiLi.Services
{
    public interface IOpenAppServices
    {
        void Open(string url);
        void InstallApk(string path);
    }
}
