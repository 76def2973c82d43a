using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Finds the methods that property storages call on their owners, and wraps them in cached open instance delegates
	/// whose first argument is the target
	/// </summary>
	public static class MethodCacheAttributeHelpers
	{
		/// <summary>
		/// Returns the cached delegate, else the instance method with the given name on the type or its bases, most derived first,
		/// without parameters when parameterType is null, else with one parameter assignable to or from parameterType
		/// </summary>
		/// <returns>The delegate, null if no method was found</returns>
		public static TDelegate GetMethod<TDelegate>(this Type declaringType, Type parameterType, string name, ref TDelegate cache) where TDelegate : class
		{
			if (cache != null)
			{
				return cache;
			}

			for (var type = declaringType; type != null; type = type.BaseType)
			{
				var method = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					.FirstOrDefault(m => m.Name == name && ParametersMatch(m.GetParameters(), parameterType));

				if (method != null)
				{
					return GenerateMethodWrapper(declaringType, ref cache, method);
				}
			}

			return null;
		}

		private static bool ParametersMatch(ParameterInfo[] parameters, Type parameterType)
		{
			if (parameterType == null)
			{
				return parameters.Length == 0;
			}

			return parameters.Length == 1 && (parameters[0].ParameterType.IsAssignableFrom(parameterType) || parameterType.IsAssignableFrom(parameters[0].ParameterType));
		}

		/// <summary>
		/// Wraps the given method in a delegate whose first argument is the target, the others being cast to the method's parameters,
		/// and stores it in the cache
		/// </summary>
		public static TDelegate GenerateMethodWrapper<TDelegate>(this Type declaringType, ref TDelegate cache, MethodInfo method) where TDelegate : class
		{
			if (cache != null)
			{
				return cache;
			}

			var invoke = typeof(TDelegate).GetMethod("Invoke");
			var arguments = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			var methodParameters = method.GetParameters();
			Expression call = Expression.Call(Expression.Convert(arguments[0], method.DeclaringType), method,
				methodParameters.Select((p, i) => (Expression)Expression.Convert(arguments[i + 1], p.ParameterType)));

			if (invoke.ReturnType != typeof(void) && call.Type != invoke.ReturnType)
			{
				call = Expression.Convert(call, invoke.ReturnType);
			}

			cache = Expression.Lambda<TDelegate>(call, arguments).Compile();
			return cache;
		}
	}
}
