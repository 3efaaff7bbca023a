/*
 * Pairs an id with the image shown when selected and the one shown when not.
 */
using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 等级图标选中/未选中的图片
    /// </summary>
    public class TapImageModel
    {
        public string Id { get; set; }
        public string TapedSource { get; set; }
        public string UnTapedSource { get; set; }
    }
}
