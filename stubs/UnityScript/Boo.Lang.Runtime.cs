// Stand-in for the Boo runtime (Boo.Lang.Runtime, which also makes the namespace Boo.Lang that
// the scripts name): the conversions the scripts converted from UnityScript call.
using System;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static float UnboxSingle(object value) { return Convert.ToSingle(value); }

        public static int UnboxInt32(object value) { return Convert.ToInt32(value); }

        public static bool UnboxBoolean(object value) { return Convert.ToBoolean(value); }
    }
}
