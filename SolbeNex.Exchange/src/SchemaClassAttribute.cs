/*
 * Marks a class with one or more schema class types, and because the attribute is inherited, base
 * classes can declare them too. GetAttributes returns every instance on a type, including
 * inherited ones, as a typed array.
 */
using System;
using SolbeNex.DirectoryServices;

namespace SolbeNex.Exchange
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public sealed class SchemaClassAttribute : Attribute
  {
    private Type _SchemaClass;

    public Type SchemaClass
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return this._SchemaClass;
      }
    }

    public SchemaClassAttribute(Type schemaClass)
    {
      this._SchemaClass = schemaClass;
    }

    public static SchemaClassAttribute[] GetAttributes(Type t)
    {
      // GetCustomAttributes returns Attribute[], so each element is cast to get a typed array; a
      // type with no such attribute yields an empty array.
      return Array.ConvertAll<Attribute, SchemaClassAttribute>(Attribute.GetCustomAttributes(t, typeof(SchemaClassAttribute), true), delegate(Attribute input)
      {
        return (SchemaClassAttribute)input;
      }
      );
    }
  }
}
