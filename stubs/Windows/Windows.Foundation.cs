// Stand-in for the Windows Runtime namespace Windows.Foundation: only what SydaRex touches.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
