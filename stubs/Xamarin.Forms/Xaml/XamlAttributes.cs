// Stand-in for Xamarin.Forms: the attributes and exception of Xamarin.Forms.Xaml (XamlResourceId, XamlFilePath, XamlCompilation, XamlParseException).
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    // Written by the XAML build step into each X.xaml.g.cs: ties the embedded resource to its x:Class.
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public string ResourceId { get; set; }
        public string Path { get; set; }
        public Type Type { get; set; }

        public XamlResourceIdAttribute(string resourceId, string path, Type type)
        {
            ResourceId = resourceId;
            Path = path;
            Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public string FilePath { get; }

        public XamlFilePathAttribute(string filePath = "")
        {
            FilePath = filePath;
        }
    }

    [Flags]
    public enum XamlCompilationOptions
    {
        Compile = 1 << 1
    }

    // Accepted for source compatibility; the stand-in always loads the embedded XAML at run time.
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationOptions XamlCompilationOptions { get; set; }

        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }

        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(FormatMessage(message, xmlInfo), innerException)
        {
        }

        static string FormatMessage(string message, IXmlLineInfo xmlInfo)
        {
            if (xmlInfo == null || !xmlInfo.HasLineInfo())
                return message;
            return string.Format("Position {0}:{1}. {2}", xmlInfo.LineNumber, xmlInfo.LinePosition, message);
        }
    }
}
