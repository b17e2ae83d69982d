/*
 * Reports whether a member carries at least one attribute of type T, optionally including
 * inherited attributes.
 */
using System;
using System.Linq;
using System.Reflection;

namespace HyperCasual
{
    public static class ReflectionExtensions
    {
        public static bool HasCustomAttribute<T>(this MemberInfo mi, bool inherit) where T : Attribute
        {
            return mi.GetCustomAttributes(typeof(T), inherit).Any();
        }
    }
}
