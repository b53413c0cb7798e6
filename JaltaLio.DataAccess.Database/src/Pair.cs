namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Two values returned together; as a DataRow they become the columns First and Second.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public TFirst First { get; set; }
        public TSecond Second { get; set; }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
