namespace JaltaLio.Definitions
{
    /// <summary>
    /// The nType of CashDrawer.Update: money put into the drawer (1) or taken out of it.
    /// </summary>
    public static class CashDrawerTransactionTypes
    {
        public const int In = 1;
        public const int Out = 2;
    }
}
