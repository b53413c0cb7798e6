// Stands for Edanmo.OleStorage's StatStg (not served): the name and kind of one element of a storage.
namespace Edanmo.OleStorage
{
    public class StatStg
    {
        public enum ElementType
        {
            Storage = 1,
            Stream = 2
        }

        public StatStg(string name, ElementType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public ElementType Type { get; }
    }
}
