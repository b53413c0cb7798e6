/*
 * Declares a tracing object whose only member is a parameterless Update.
 */
namespace JaltaLio.Tracing
{
    public interface ITracingVersions : ITracingObject
    {
        void Update();
    }
}
