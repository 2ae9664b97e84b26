using System;
using System.Linq;
using System.Reflection;

namespace IxdeRio.Core.Extensions
{
	/// <summary>
	/// Extends the <see cref="T:PropertyInfo"/> class.
	/// </summary>
	public static class PropertyInfoExtensions
	{
		/// <summary>
		/// Tries the get attribute.
		/// </summary>
		/// <typeparam name="T">The type of the attribute.</typeparam>
		/// <param name="propertyInfo">The property info.</param>
		/// <param name="attributeType">Type of the attribute.</param>
		/// <param name="inherit">If set to <c>true</c> inherit from base type attributes.</param>
		/// <param name="attribute">The attribute.</param>
		/// <returns>True if an attribute of the given type was found; otherwise, false.</returns>
		public static bool TryGetCustomAttribute<T>(this PropertyInfo propertyInfo, Type attributeType, out T attribute, bool inherit = false) where T : Attribute
		{
			attribute = null;
			// The lookup uses attributeType, not T.
			object[] attributes = propertyInfo.GetCustomAttributes(attributeType, inherit);
			if (attributes != null && attributes.Length > 0)
			{
				// Only the first attribute is returned. If it is not a T, attribute is null but
				// the method still returns true.
				attribute = attributes[0] as T;
				return true;
			}

			return false;
		}
	}
}
