namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Holds one value as a property, so a value type or string becomes a single "Value" column
	/// when reflected into a table.
	/// </summary>
	public class ValueWrapper<T>
	{
		public T Value { get; set; }

		public ValueWrapper(T value)
		{
			Value = value;
		}
	}
}
