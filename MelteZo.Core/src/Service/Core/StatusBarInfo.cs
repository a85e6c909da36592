/*
 * Reports the status bar height as an int.
 */
namespace MelteZo.Service.Core;

public interface StatusBarInfo
{
    int GetStatusBarHeight();
}
