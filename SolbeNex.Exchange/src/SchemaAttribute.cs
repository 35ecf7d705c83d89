using System;
using System.Diagnostics;
using System.Reflection;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Associates a <see cref="Item"/>-derived class with its type, its outlook message class, its webdav content class and its webdav property definition classes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class SchemaAttribute : Attribute
	{
		private readonly Type _PropertyDefinitionClass;
		private readonly string _OutlookMessageClass;
		private readonly string _WebDavContentClass;
		private Type[] _AdditionalPropertyDefinitionClasses;

		/// <summary>
		/// Gets the type of the property definitions.
		/// </summary>
		public Type PropertyDefinitionClass { [DebuggerStepThrough] get { return _PropertyDefinitionClass; } }


		/// <summary>
		/// Gets the <see cref="Type"/>s of additional property definitions.
		/// </summary>
		public Type[] AdditionalPropertyDefinitionClasses
		{
			get { return _AdditionalPropertyDefinitionClasses; }
			set { _AdditionalPropertyDefinitionClasses = value; }
		}

		/// <summary>
		/// Gets the outlook message class.
		/// </summary>
		public string OutlookMessageClass { get { return _OutlookMessageClass; } }

		/// <summary>
		/// Gets the webdav content class.
		/// </summary>
		public string WebDavContentClass { get { return _WebDavContentClass; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaAttribute"/> class.
		/// </summary>
		/// <param name="outlookMessageClass">The outlook message class.</param>
		/// <param name="webDavContentClass">The webdav content class.</param>
		/// <param name="propertyDefinitionClass">The type of the property definitions.</param>
		public SchemaAttribute(string outlookMessageClass, string webDavContentClass, Type propertyDefinitionClass)
		{
			this._PropertyDefinitionClass = propertyDefinitionClass;
			_OutlookMessageClass = outlookMessageClass;
			_WebDavContentClass = webDavContentClass;
			_AdditionalPropertyDefinitionClasses = new Type[] { };
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaAttribute"/> class.
		/// </summary>
		/// <param name="propertyDefinitionClass">The type of the property definitions.</param>
		public SchemaAttribute(Type propertyDefinitionClass)
		{
			this._PropertyDefinitionClass = propertyDefinitionClass;
			_AdditionalPropertyDefinitionClasses = new Type[] { };
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaAttribute"/> class.
		/// </summary>
		/// <param name="outlookMessageClass">The outlook message class.</param>
		/// <param name="propertyDefinitionClass">The type of the property definitions.</param>
		public SchemaAttribute(string outlookMessageClass, Type propertyDefinitionClass)
		{
			this._PropertyDefinitionClass = propertyDefinitionClass;
			_OutlookMessageClass = outlookMessageClass;
			_AdditionalPropertyDefinitionClasses = new Type[] { };
		}

		/// <summary>
		/// Returns an array of the <see cref="SchemaAttribute"/> instances associated with a  <paramref name="classType"/>.
		/// </summary>
		/// <param name="classType">The class to inspect.</param>
		/// <returns>The <see cref="SchemaAttribute"/> instances found, including inherited ones.</returns>
		public static SchemaAttribute[] GetAttributes(Type classType) { return GetAttributes(classType, true); }

		/// <summary>
		/// Returns an array of the <see cref="SchemaAttribute"/> instances associated with a  <paramref name="classType"/>.
		/// </summary>
		/// <param name="classType">The class to inspect.</param>
		/// <param name="includeInheritedClasses">If <see langword="true"/>, attributes inherited from base classes are included in the search.</param>
		/// <returns>The <see cref="SchemaAttribute"/> instances found.</returns>
		public static SchemaAttribute[] GetAttributes(Type classType, bool includeInheritedClasses)
		{
			return Array.ConvertAll(Attribute.GetCustomAttributes(classType, typeof(SchemaAttribute), includeInheritedClasses), input => (SchemaAttribute)input);
		}
	}
}
