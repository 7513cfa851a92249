/*
 * Turns each posted Notification into a Windows toast and lets a click on that toast open its
 * inline image. HandlePostToastRequest stores the image path as the toast argument "image", and
 * the handler that RegisterNotificationAction adds reads it back on activation. That handler must
 * be in place before clicks arrive, and each further call adds another one.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using Norsalio.Common;
using Norsalio.RestServer;
using System;
using System.Diagnostics;

namespace Norsalio.ToastNotification
{
    public class ToastService : IToastService
    {
        private static readonly Logger logger = new Logger("ToastService");

        public ResponseBody HandlePostToastRequest(Notification notification)
        {
            logger.Debug($"On toast '{notification.Title}': {notification.Content}");
            var builder = new ToastContentBuilder()
                .AddArgument("image", notification.InlineImage ?? "")
                .AddText(notification.Title)
                .AddText(notification.Content);
            Uri uri;
            // A null, empty or relative AppLogo fails TryCreate, so the toast keeps the app's own
            // logo.
            if (Uri.TryCreate(notification.AppLogo, UriKind.Absolute, out uri))
                builder.AddAppLogoOverride(uri, notification.AppLogoCrop == 1 ? ToastGenericAppLogoCrop.Circle : ToastGenericAppLogoCrop.Default);
            if (Uri.TryCreate(notification.InlineImage, UriKind.Absolute, out uri))
                builder.AddInlineImage(uri);
            builder.Show();
            // Success is reported whenever Show returns without throwing.
            return new ResponseBody { Result = true, Message = "Succeeded." };
        }

        /// <summary>
        /// A click on a shown toast opens that toast's alert image.
        /// </summary>
        public static void RegisterNotificationAction()
        {
            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                string image = ToastArguments.Parse(toastArgs.Argument)["image"];
                logger.Debug($"Toast clicked, open '{image}'");
                if (!string.IsNullOrEmpty(image))
                    Process.Start(image);
            };
        }
    }
}
