using System;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Names an area class as a trace source, with a description of what it accesses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TraceSourceAttribute : Attribute
    {
        public string Name { get; private set; }
        public string Description { get; private set; }

        public TraceSourceAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
