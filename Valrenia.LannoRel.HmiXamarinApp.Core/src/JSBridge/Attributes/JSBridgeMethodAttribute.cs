using System;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes
{
    /// <summary>
    /// Marks a method that handles the page's messages to a route, for example
    /// "ws/project/native-back". The method takes no parameter, the message
    /// (JSBridgeContainer), its data (JObject) or its data read into the parameter's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public sealed class JSBridgeMethodAttribute : Attribute
    {
        public JSBridgeMethodAttribute(string route)
        {
            Route = route;
        }

        public string Route { get; }
    }
}
