/*
 * SMS purposes. Register is zero, so a default value means Register.
 */
using System;

namespace DaiLi.Enum
{
    public enum SMSType
    {
        Register = 0,
        FindPassword = 1
    }
}
