using System;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Marks an area class with the name it is served under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataAccessObjectAttribute : Attribute
    {
        public string Name { get; private set; }

        public DataAccessObjectAttribute(string name)
        {
            Name = name;
        }
    }
}
