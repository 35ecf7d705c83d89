namespace SolbeNex
{
    using System;

    /// <summary>
    /// Typed parsing and formatting of enumeration values, including flag combinations written as
    /// lists such as "Monday Wednesday".
    /// </summary>
    /// <typeparam name="T">The enumeration type.</typeparam>
    public static class Enum<T> where T : struct, Enum
    {
        /// <summary>
        /// Converts a member name, or a list of member names separated by spaces or commas, to
        /// the value; case is ignored. Unknown names throw an ArgumentException.
        /// </summary>
        public static T Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            string[] names = value.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return (T)Enum.Parse(typeof(T), string.Join(",", names), true);
        }

        /// <summary>
        /// Converts the value to its member names, separated by <paramref name="separator"/> when
        /// it combines several flags.
        /// </summary>
        public static string ToString(T value, string separator)
        {
            return string.Join(separator, value.ToString().Split(new string[] { ", " }, StringSplitOptions.None));
        }
    }
}
