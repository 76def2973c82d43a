using System;

namespace AlviVik.XAMLUtilities
{
	public static class GeneralHelpers
	{
		/// <summary>
		/// Names the target, if it is a named object that has no name yet
		/// </summary>
		public static void SetName(object target, string name)
		{
			var namedObject = target as INamedObject;
			if (namedObject != null && string.IsNullOrEmpty(namedObject.Name))
				namedObject.Name = name;
		}

		/// <summary>
		/// Calls the action when the value is a <typeparamref name="T"/>
		/// </summary>
		public static void ActOnNotNull<T>(object value, Action<T> action) where T : class
		{
			var target = value as T;
			if (target != null)
				action(target);
		}

		/// <summary>
		/// The name of a named object, else its text
		/// </summary>
		public static string GetName(this object target)
		{
			var namedObject = target as INamedObject;
			return namedObject != null ? namedObject.Name : target.ToString();
		}

		/// <summary>
		/// The description of a described object or command, else null
		/// </summary>
		public static string GetDescription(this object target)
		{
			var describedObject = target as IDescribedObject;
			if (describedObject != null)
				return describedObject.Description;
			var command = target as INamedCommand;
			return command != null ? command.Description : null;
		}
	}
}
