/*
 * Empty result of a removal; it carries no data back.
 */
namespace JaltaLio.Storage
{
    public class RemoveResponse
    {
    }
}
