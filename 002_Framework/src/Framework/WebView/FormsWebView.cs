/*
 * Holds the state of a Xamarin.Forms web view control that draws nothing itself. The content type
 * and address are bindable properties, so bindings can set them. Load progress comes in through
 * SendLoadProgress and goes out to loadProgess subscribers.
 */
using System;
using Xamarin.Forms;

namespace Framework.WebView
{
    /// <summary>
    /// 网页内容的类型
    /// </summary>
    public enum WebViewContentType
    {
        /// <summary>
        /// 网络地址
        /// </summary>
        URL
    }

    /// <summary>
    /// 网页控件 (显示由各平台的渲染器负责)
    /// </summary>
    public class FormsWebView : View
    {
        /// <summary>
        /// Defaults to URL, the only member of WebViewContentType, so the type is URL whether or
        /// not anything sets it.
        /// </summary>
        public static readonly BindableProperty ContentTypeProperty =
            BindableProperty.Create(nameof(ContentType), typeof(WebViewContentType), typeof(FormsWebView), WebViewContentType.URL);

        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(FormsWebView), null);

        /// <summary>
        /// 内容类型
        /// </summary>
        public WebViewContentType ContentType
        {
            get { return (WebViewContentType)GetValue(ContentTypeProperty); }
            set { SetValue(ContentTypeProperty, value); }
        }

        /// <summary>
        /// 网址
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// 加载进度 (0-100)
        /// </summary>
        public event Action<int> loadProgess;

        /// <summary>
        /// 渲染器报告加载进度
        /// </summary>
        public void SendLoadProgress(int progress)
        {
            // With no subscriber, the progress value is dropped.
            loadProgess?.Invoke(progress);
        }
    }
}
