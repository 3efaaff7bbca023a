using System;

namespace DaiLi.Model
{
    /// <summary>
    /// 图片验证码，Data 为设备标识
    /// </summary>
    public class VCodeModel : ModelBase<string>
    {
    }
}
