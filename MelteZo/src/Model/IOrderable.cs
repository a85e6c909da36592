/*
 * Declares moving an item from one integer index to another, together with an OrderChanged event.
 */
using System;

namespace MelteZo.Model
{
    public interface IOrderable
    {
        event EventHandler OrderChanged;

        void ChangeOrdinal(int oldIndex, int newIndex);
    }
}
