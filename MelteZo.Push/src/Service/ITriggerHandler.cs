/*
 * Contract for a component that receives triggers one at a time and returns nothing.
 */
using MelteZo.Push.Model;

namespace MelteZo.Push.Service;

public interface ITriggerHandler
{
    void HandleTrigger(ITrigger trigger);
}
