/// <summary>
/// Exception type that carries only a message, passed on to System.Exception.
/// </summary>
public class WalnutException : System.Exception
{
    public WalnutException(string message) : base(message) { }
}
