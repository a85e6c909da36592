/*
 * Extends Component with asynchronous prepare and release steps around a Present call that yields
 * a T.
 */
namespace VueSharp;

public interface PushableComponent<T> : Component
{
    public Task Prepare();
    public Task<T> Present(object state);
    public Task Release();
}
