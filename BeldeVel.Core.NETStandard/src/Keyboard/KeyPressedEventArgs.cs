/*
 * The key code that a keyboard listener received.
 */
using System;

namespace BeldeVel.Core.NETStandard.Keyboard {
    public class KeyPressedEventArgs : EventArgs {
        public KeyPressedEventArgs(int keyCode) {
            KeyCode = keyCode;
        }

        public int KeyCode { get; }
    }
}
