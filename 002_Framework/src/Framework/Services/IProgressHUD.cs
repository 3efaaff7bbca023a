namespace Framework.Services
{
    /// <summary>
    /// 加载提示框 (各平台实现)
    /// </summary>
    public interface IProgressHUD
    {
        /// <summary>
        /// 显示加载框; progress 为进度 (0-100), 小于 0 时只转圈不显示进度
        /// </summary>
        void show(string status, float progress = -1);

        /// <summary>
        /// 关闭加载框
        /// </summary>
        void dismiss();

        /// <summary>
        /// 显示一条提示 (Toast)
        /// </summary>
        /// <param name="message">提示内容</param>
        /// <param name="centered">是否居中显示</param>
        void showToast(string message, bool centered);

        /// <summary>
        /// 成功提示
        /// </summary>
        void showSuccess(string message);

        /// <summary>
        /// 失败提示
        /// </summary>
        void showError(string message);
    }
}
