using System;

namespace JaltaLio.DataAccess.Server
{
    /// <summary>
    /// Marks an area class with the contract it serves, so it can be found by that interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataAccessObjectAttribute : Attribute
    {
        public Type InterfaceType { get; private set; }

        public DataAccessObjectAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }
    }
}
