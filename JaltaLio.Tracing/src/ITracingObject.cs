/*
 * Gives every tracing object a read-only route back to its client.
 */
namespace JaltaLio.Tracing
{
    public interface ITracingObject
    {
        ITracingClient Client { get; }
    }
}
