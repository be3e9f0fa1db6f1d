using System;

namespace Intel.Alrovel.Utilities.Extension
{
    /// <summary>
    /// Enum parsing that rejects numeric strings which name no defined member.
    /// </summary>
    public static class EnumExtensions
	{
		/// <summary>
		/// Try parsing an enumeration to it's type but also if the value is defined in the type.
		/// The <see cref="Enum.IsDefined"/> type is needed since enumerations are backed by a number
		/// and you can cast any number to the enumeration.
		/// </summary>
		/// <typeparam name="T">The enumeration container.</typeparam>
		/// <param name="instance">The enumeration instance.</param>
		/// <param name="value">The value from type T.</param>
		/// <param name="ignoreCase">If true, ignore case; otherwise, regard case.</param>
		/// <param name="result">
		/// When this method returns, contains the object of type T whose value is represented by value
		/// if the parse operation succeeds.
		/// </param>
		/// <returns>True if the value is defined as an enum of the instance.</returns>
		/// <exception cref="ArgumentException">T is not an enumeration type.</exception>
		public static bool TrySecureParse<T>(this Enum instance, string value, bool ignoreCase, out T result)
            where T : struct, IComparable, IFormattable, IConvertible
        {
            // TryParse alone accepts any number, such as "42", for any enum; IsDefined rejects it
            // unless a member has that value. A flags combination like "A, B" that is not itself a
            // declared member is rejected as well. The instance argument is not used.
            return Enum.TryParse(value, ignoreCase, out result) && Enum.IsDefined(typeof(T), result);
        }
    }
}
