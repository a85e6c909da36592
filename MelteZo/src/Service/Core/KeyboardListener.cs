/*
 * Declares two keyboard events, KeyboardWillShow and KeyboardWillHide, each carrying
 * KeyboardEventArgs.
 */
using System;

namespace MelteZo.Service.Core
{
    public interface KeyboardListener
    {
        event EventHandler<KeyboardEventArgs> KeyboardWillShow;
        event EventHandler<KeyboardEventArgs> KeyboardWillHide;
    }
}
