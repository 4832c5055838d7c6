/*
 * Provides small WinForms helpers: an interface that exposes a component container, and message
 * boxes captioned "RISr2". One of the boxes is plain, the other is owned by a top-most form.
 */
using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Controls
{
    public interface IComponents
    {
        System.ComponentModel.IContainer Components { get; }
    }

    public static class MessageBoxCS
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text, "RISr2");
        }
    }

    /// <summary>A message box kept above every other window.</summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string text)
        {
            // The hidden form exists only to own the box; it is disposed when the box closes.
            using (Form topMost = new Form())
            {
                topMost.TopMost = true;
                return MessageBox.Show(topMost, text, "RISr2");
            }
        }
    }
}
