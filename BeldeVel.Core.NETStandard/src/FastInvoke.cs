/*
 * Compiles expression trees into delegates that read or write a property or field through
 * object-typed values, so each access skips a reflection call. The getters box the member value to
 * object, and the setter casts an object back to the member's type before assigning it.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BeldeVel.Core.NETStandard {
    public static class FastInvoke {
        /// <summary>
        /// Returns a getter method for a given object and desired property using reflections
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static Func<Object, Object> BuildUntypedGetter(PropertyInfo property) {
            // Expression.TypeAs needs a reference or nullable type, so a property declared on a
            // struct fails here. For an instance of the wrong type the cast yields null, and the
            // compiled getter throws when called.
            var targetType = property.DeclaringType;
            ParameterExpression exInstance = Expression.Parameter(typeof(object), "t");
            var exTypedInstance = Expression.TypeAs(exInstance, targetType);
            var exPropertyGet = Expression.Property(exTypedInstance, property);
            var exConvertPropertyToObject = Expression.Convert(exPropertyGet, typeof(object));
            return Expression.Lambda<Func<object, object>>(exConvertPropertyToObject, exInstance).Compile();
        }

        public static Func<T, Object> BuildUntypedGetter<T>(MemberInfo memberInfo) {
            var targetType = memberInfo.DeclaringType;
            // The lambda's parameter is typed as the declaring type, so T has to be compatible
            // with it or Expression.Lambda throws.
            ParameterExpression exInstance = Expression.Parameter(targetType, "t");
            var exMemberAccess = Expression.MakeMemberAccess(exInstance, memberInfo);
            var exConvertPropertyToObject = Expression.Convert(exMemberAccess, typeof(object));
            return Expression.Lambda<Func<T, object>>(exConvertPropertyToObject, exInstance).Compile();
        }

        public static Action<T, Object> BuildUntypedSetter<T>(MemberInfo memberInfo) {
            var sourceType = memberInfo.DeclaringType;
            // MakeMemberAccess accepts only fields and properties, so event and method members
            // pass GetUnderlyingType but fail on the next lines. At call time, a null value for a
            // value-type member or a value of the wrong type makes the convert throw.
            var targetType = memberInfo.GetUnderlyingType();
            ParameterExpression exInstance = Expression.Parameter(sourceType, "t");
            MemberExpression exMemberAccess = Expression.MakeMemberAccess(exInstance, memberInfo);
            ParameterExpression objInstance = Expression.Parameter(typeof(object), "p");
            UnaryExpression exConvertedValue = Expression.Convert(objInstance, targetType);
            var exAssign = Expression.Assign(exMemberAccess, exConvertedValue);
            return Expression.Lambda<Action<T, object>>(exAssign, exInstance, objInstance).Compile();
        }

        static Type GetUnderlyingType(this MemberInfo member) {
            switch (member.MemberType) {
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Method:
                    return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
                default:
                    throw new ArgumentException
                    (
                     "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
                    );
            }
        }
    }
}
