/*
 * Opens the system settings at app level.
 */
namespace MelteZo.Service.Core;

public interface SystemAppLevelSettings
{
    void Open();
}
