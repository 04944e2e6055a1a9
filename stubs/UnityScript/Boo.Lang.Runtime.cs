// Stand-in for the Boo runtime (Boo.Lang.Runtime, which also makes the namespace Boo.Lang that
// the scripts name): the conversions the scripts converted from UnityScript call.
using System;
using System.Reflection;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        // The value as the asked type: itself when it already is one, a numeric or enum
        // conversion, or a conversion operator of either type; else InvalidCastException.
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value))
                return value;
            if (toType.IsEnum)
                return Enum.ToObject(toType, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(toType))
                return Convert.ChangeType(value, toType);
            foreach (Type t in new[] { toType, value.GetType() })
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == toType
                        && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                        return m.Invoke(null, new[] { value });
            throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
        }

        public static float UnboxSingle(object value) { return Convert.ToSingle(value); }

        public static int UnboxInt32(object value) { return Convert.ToInt32(value); }

        public static bool UnboxBoolean(object value) { return Convert.ToBoolean(value); }
    }
}
