/*
 * Receives JSON strings from page JavaScript, deserializes them into a JSBridgeContainer and hands
 * them to the JSBridgeEngine resolved from the IoC container. Text that fails to parse is logged
 * as fatal, and BedRequest is pushed back to the UI instead.
 */
using System;
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;
using Newtonsoft.Json;
using JSBridgeContainer = Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO.JSBridgeContainer;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.JSBridge.JSInterfaces
{
    public class JSBridgeInterface : Java.Lang.Object
    {
        /// <summary>
        /// Both attributes are needed for the method to be callable from JavaScript. Because it is
        /// async void, the page gets no result, and the call returns to the WebView at the first
        /// await that yields.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export]
        public async void SendMessageToXCore(Java.Lang.String message)
        {
            JSBridgeContainer jsBridgeContainer = null;
            try
            {
                jsBridgeContainer = JsonConvert.DeserializeObject<JSBridgeContainer>(message.ToString());
            }
            catch (Exception e)
            {
                LannorelLogger.Instance.Fatal(e);
                // The page is told the request was bad.
                await Mvx.IoCProvider
                    .Resolve<JSBridgeEngine>().PushToUI(Core.JSBridge.DTO.JSBridgeContainer.BedRequest);
                return;
            }
            
            await Mvx.IoCProvider
                .Resolve<JSBridgeEngine>().PushToNative(jsBridgeContainer);
        }
    }
}
