namespace MelteZo.Core;

public class Resource : _Microsoft.Android.Resource.Designer.Resource {
}
