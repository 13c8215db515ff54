/*
 * Wraps a reflected method in a strongly typed delegate. The delegate type is built from the
 * method's parameter types followed by its return type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class MethodExtensions
{
   /// <summary>
   /// Creates a Func<> or Action<> with matching parameters depending on the <c>ReturnType</c> of the MethodInfo
   /// </summary>
   /// <param name="methodInfo">The MethodInfo associated with the method.</param>
   /// <param name="target">
   /// The instance of the class that contains the method. Null if the method is static.
   /// </param>
   /// <returns>the Func<> or Action<> that represents the given <c>MethodInfo</c></returns>
   public static Delegate CreateDelegate(this MethodInfo methodInfo, object target)
   {
      var parameters = methodInfo.GetParameters().Select(p => p.ParameterType).ToArray(); // Method params
      // GetDelegateType gives an Action<> when the last type is void and a Func<> otherwise; e.g.
      // int M(string, bool) gives Func<string, bool, int>.
      Type delegateType = Expression.GetDelegateType(parameters.Append(methodInfo.ReturnType).ToArray());

      // Static methods are bound without a target. For instance methods, target must be compatible
      // with the declaring type, or CreateDelegate throws.
      return methodInfo.IsStatic
         ? methodInfo.CreateDelegate(delegateType)
         : methodInfo.CreateDelegate(delegateType, target);
   }
}
