// Stand-in for WinRT's Windows.Foundation.TypedEventHandler.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
