/*
 * Typed wrappers over System.Enum.Parse for enum T; the overloads without a case flag ignore case.
 * TryParse turns any exception, such as a null or unknown name, into false, with default(T) as the
 * out value.
 */
using System;

namespace Valbezo
{
    public static class Enum<T>
    {
        public static T Parse(string value)
        {
            return Parse(value, true);
        }
        
        public static T Parse(string value, bool ignoreCase)
        {
            return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
        }

        public static bool TryParse(string value, out T returnedValue)
        {
            return TryParse(value, true, out returnedValue);
        }

        public static bool TryParse(string value, bool ignoreCase, out T returnedValue)
        {
            try
            {
                returnedValue = (T)System.Enum.Parse(typeof(T), value, ignoreCase);
                return true;
            }
            catch
            {
                returnedValue = default(T);
                return false;
            }
        }   
    }
}
