/*
 * Logs each page console message with its source, line and text at debug level, and returns true
 * to mark it handled.
 */
using System;
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients
{
    public class LannorelWebChromeClient : WebChromeClient
    {
        public override bool OnConsoleMessage(ConsoleMessage cm)
        {
            LannorelLogger.Instance.Debug($"JS.Console> #{cm.SourceId()} : #{cm.LineNumber()} : #{cm.Message()} #{Environment.NewLine}");
            return true;
        }
    }
}
