using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolbeNex.Data;

namespace SolbeNex.Exchange
{
   static class SchemaHelper
   {
      public static IPropertyDefinition[] ExtractFieldValues(Type t)
      {
         List<IPropertyDefinition> fieldValues = new List<IPropertyDefinition>();
         // Internal definitions are read by the item classes too, so they are loaded as well.
         foreach(FieldInfo fieldInfo in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
         {
            IPropertyDefinition definition = (IPropertyDefinition)fieldInfo.GetValue(null);
            fieldValues.Add(definition);
            // An address is read from its display name and address type as well.
            if (definition is Extensibility.EmailAddressPropertyDefinition address)
            {
               fieldValues.AddRange(address.Parts);
            }
         }
         return fieldValues.ToArray();
      }

      /// <summary>
      /// Gets the property definitions of the schema of an item or folder class: the fields of the
      /// property definition classes of all its Schema attributes, inherited ones included.
      /// </summary>
      public static IEnumerable<IPropertyDefinition> GetSchema(Type t)
      {
         List<IPropertyDefinition> definitions = new List<IPropertyDefinition>();
         foreach(SchemaAttribute attribute in SchemaAttribute.GetAttributes(t, true))
         {
            definitions.AddRange(ExtractFieldValues(attribute.PropertyDefinitionClass));
            foreach(Type definitionClass in attribute.AdditionalPropertyDefinitionClasses ?? Type.EmptyTypes)
            {
               definitions.AddRange(ExtractFieldValues(definitionClass));
            }
         }
         return definitions.Distinct().ToArray();
      }
   }
}
