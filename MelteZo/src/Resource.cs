/*
 * Exposes the Android resource constants under the app's namespace.
 */
namespace MelteZo;

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
