// Stand-in for Windows' toast notification platform (Microsoft.Toolkit.Uwp.Notifications over WinRT),
// which does not exist here. Only the members ToastService calls; Show prints one line per toast to
// standard output. No click can reach OnActivated here: there is no notification centre.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public enum ToastGenericAppLogoCrop { Default, Circle }

    public class ToastContentBuilder
    {
        private readonly List<string> texts = new List<string>();
        private readonly List<string> arguments = new List<string>();
        private Uri appLogo;
        private Uri inlineImage;

        public ToastContentBuilder AddArgument(string key, string value)
        {
            // Key and value are joined without escaping, whereas the toolkit encodes ';', '=' and
            // '%' so that Parse gets back values that contain them.
            arguments.Add(key + "=" + value);
            return this;
        }

        public ToastContentBuilder AddText(string text)
        {
            texts.Add(text);
            return this;
        }

        /// <summary>
        /// The crop hint is ignored here, while the toolkit applies it to the app logo.
        /// </summary>
        public ToastContentBuilder AddAppLogoOverride(Uri uri, ToastGenericAppLogoCrop? hintCrop = null)
        {
            appLogo = uri;
            return this;
        }

        public ToastContentBuilder AddInlineImage(Uri uri)
        {
            inlineImage = uri;
            return this;
        }

        public void Show()
        {
            Console.WriteLine($"Toast: {string.Join(" | ", texts)} | logo: {appLogo?.LocalPath} | image: {inlineImage?.LocalPath} | arguments: {string.Join(";", arguments)}");
        }
    }

    public class ToastNotificationActivatedEventArgsCompat
    {
        public string Argument { get; set; }
    }

    public delegate void OnActivated(ToastNotificationActivatedEventArgsCompat e);

    public static class ToastNotificationManagerCompat
    {
        public static event OnActivated OnActivated;
    }

    public class ToastArguments
    {
        private readonly Dictionary<string, string> values;

        private ToastArguments(Dictionary<string, string> values) { this.values = values; }

        public static ToastArguments Parse(string toastArgumentsStr)
        {
            return new ToastArguments((toastArgumentsStr ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : ""));
        }

        public string this[string key] => values[key];
    }
}
