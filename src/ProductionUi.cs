/*
 * Static helpers with no state: one caption for every message box, the signed-in login with a
 * fallback, SVG icons from the DevExpress image cache, and capitalised status text.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using melvinix;
using BravaZo.Data;

namespace BravaZo
{
    /// <summary>The module's one home for the title, message boxes, and the shared icons.</summary>
    internal static class ProductionUi
    {
        public const string Title = "BravaZo";

        /// <summary>The signed-in user's login, as the desktop's session module has it.
        /// Falls back to the environment account name when the session has none.</summary>
        public static string CurrentUser
        {
            get
            {
                string user = null;
                // Any failure reading the session is swallowed, so the account name below takes
                // over.
                try { user = PubClass.PUserName; } catch { }
                if (string.IsNullOrWhiteSpace(user)) user = Environment.UserName;
                // Both sources are trimmed, so " ann " comes back as "ann".
                return user.Trim();
            }
        }

        public static SvgImage Icon(string name)
        {
            // A name such as "save" is looked up as svgimages/save.svg; any exception yields null
            // instead.
            try { return DevExpress.Images.ImageResourceCache.Default.GetSvgImage("svgimages/" + name + ".svg"); }
            catch { return null; }
        }

        public static void SetIcon(BarItem item, string name)
        {
            // A null icon clears the item's image rather than failing.
            item.ImageOptions.SvgImage = Icon(name);
        }

        /// <summary>A status word for display, with its first letter in upper case.</summary>
        public static string StatusText(string status)
        {
            string text = ProductionRules.Describe(status);
            // An empty description comes back as is, avoiding text[0]; "on hold" becomes "On
            // hold".
            return text.Length == 0 ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        public static void Info(IWin32Window owner, string message)
        {
            XtraMessageBox.Show(owner, message, Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Warn(IWin32Window owner, string message)
        {
            XtraMessageBox.Show(owner, message, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Error(IWin32Window owner, string what, Exception exc)
        {
            // The caller's summary comes first, then a blank line, then the exception's message.
            XtraMessageBox.Show(owner, what + "\n\n" + exc.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
