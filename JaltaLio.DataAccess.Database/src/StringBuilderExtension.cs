using System;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public static class StringBuilderExtension
    {
        /// <summary>
        /// Replaces the first occurrence of oldValue only (ordinal match); nothing changes when it is absent.
        /// </summary>
        public static void ReplaceOnce(StringBuilder sb, string oldValue, string newValue)
        {
            int index = sb.ToString().IndexOf(oldValue, StringComparison.Ordinal);
            if (index < 0) return;
            sb.Remove(index, oldValue.Length).Insert(index, newValue);
        }
    }
}
