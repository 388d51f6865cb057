namespace AlnoNor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Security.Cryptography;
    using System.Text;
    using Rhino;
    using Rhino.UI;

    internal static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }
    }

    internal static class Notice
    {
        static readonly HashSet<Guid> shown = new HashSet<Guid>();
        static bool pending = false;
        static string message;
        static string link;
        static void ShowText(string text)
        {
            Dialogs.ShowEditBox(Messages.NoticeTitle(), Messages.DialogTitleMessage(), text, true, out string edited);
        }
        static void ShowLink(string text, string url)
        {
            if (Dialogs.ShowMessage(text + System.Environment.NewLine + System.Environment.NewLine + Messages.PressOkToOpenLink() + System.Environment.NewLine + url, Messages.DialogTitleMessage(), ShowMessageButton.OKCancel, ShowMessageIcon.Information) == ShowMessageResult.OK
                && IsWebLink(url))
                Process.Start(url);
        }
        static bool IsWebLink(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        public static bool IsPending() => pending;
        public static void Post(string text, string url)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            var key = Hash(text);
            if (shown.Contains(key)) return;
            shown.Add(key);

            message = text.Trim();
            link = url.Trim();
            pending = true;

            InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
            InstanceEditDC.Instance().Redraw();
        }
        public static void Show()
        {
            if (string.IsNullOrEmpty(link)) ShowText(message);
            else ShowLink(message, link);
            message = null; link = null;
            pending = false;
        }
        static Guid Hash(string text)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }
}
