namespace Framework.Services
{
    /// <summary>
    /// 本地键值存储 (各平台实现)
    /// </summary>
    public interface IStorageService
    {
        /// <summary>
        /// 读取; 没有该键时返回 default(T)
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// 保存 (已有则覆盖)
        /// </summary>
        void Save<T>(string key, T value);

        /// <summary>
        /// 是否存在该键
        /// </summary>
        bool Contains(string key);

        /// <summary>
        /// 删除
        /// </summary>
        void Remove(string key);
    }
}
