using System;
using System.Text;
using System.Windows.Forms;

namespace BelriZo
{
    /// <summary>
    /// Watches every key typed in the application, as a keyboard-mode barcode scanner types a code,
    /// and hands each code to onScan when Enter ends it. The keys still reach their controls.
    /// </summary>
    internal class KeyboardHook : IMessageFilter, IDisposable
    {
        private const int WM_CHAR = 0x0102;

        private readonly Action<string> _onScan;
        private readonly StringBuilder _typed = new StringBuilder();

        public KeyboardHook(Action<string> onScan)
        {
            _onScan = onScan;
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_CHAR)
                return false;

            char c = (char)m.WParam.ToInt64();
            if (c == '\r')
            {
                if (_typed.Length > 0)
                {
                    string code = _typed.ToString();
                    _typed.Clear();
                    _onScan(code);
                }
            }
            else if (!char.IsControl(c))
            {
                _typed.Append(c);
            }
            return false;
        }

        public void Dispose() => Application.RemoveMessageFilter(this);
    }
}
