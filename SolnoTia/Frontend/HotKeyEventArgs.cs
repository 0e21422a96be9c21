using System;
using System.Windows.Forms;
using RensaRix.Shared;

namespace SolnoTia.Backend
{
    /// <summary>
    /// A key combination the keyboard hook listens for: two modifiers and a key.
    /// </summary>
    public class HotKey
    {
        public ModifierKeys Modifier1 { get; private set; }
        public ModifierKeys Modifier2 { get; private set; }
        public Keys Key { get; private set; }

        public HotKey(ModifierKeys modifier1, ModifierKeys modifier2, Keys key)
        {
            Modifier1 = modifier1;
            Modifier2 = modifier2;
            Key = key;
        }
    }

    /// <summary>
    /// Carries the hot-key that was pressed to HotKeyEventHandler subscribers.
    /// </summary>
    public class HotKeyEventArgs : EventArgs
    {
        public HotKey HotKey { get; private set; }

        public HotKeyEventArgs(HotKey hotKey)
        {
            HotKey = hotKey;
        }
    }
}
