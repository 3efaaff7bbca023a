/*
 * Order kinds: Normal at zero, then VipPackage and AreaPackage ten apart.
 */
using System;

namespace DaiLi.Enum
{
    public enum OrderType
    {
        Normal = 0,
        VipPackage = 10,
        AreaPackage = 20
    }
}
