/*
 * Contract pairing an OnKeyPressed entry point for key codes with a KeyPressed event.
 */
using System;

namespace BeldeVel.Core.NETStandard.Keyboard {
    public interface IKeyboardListener {
        event EventHandler<KeyPressedEventArgs> KeyPressed;

        void OnKeyPressed(int KeyCode);
    }
}
