/*
 * Persists the push state as JSON under one fixed key in MAUI Preferences and returns a fresh
 * default state when nothing is stored. SetState overwrites the whole stored value, and subclasses
 * supply IsRegistered.
 */
using MelteZo.Push.State;
using Microsoft.Maui.Storage;
using System.Text.Json;

namespace MelteZo.Push.Service;

public abstract class StateProviderPreferences : IStateProvider
{
    private const string StateKey = "TelroTraPersistentState";

    public PushRelatedState GetState()
    {
        var json = Preferences.Get(StateKey, null);
        return json == null ? new PushRelatedState() : JsonSerializer.Deserialize<PushRelatedState>(json);
    }

    public void SetState(PushRelatedState state)
    {
        string json = JsonSerializer.Serialize(state);
        Preferences.Set(StateKey, json);
    }

    public abstract bool IsRegistered { get; }
}
