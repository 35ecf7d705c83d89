using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SolbeNex.Exchange.WebDav
{
   static class SchemaHelper
   {
      public static string[] ExtractFieldValues(Type t)
      {
         List<string> fieldValues = new List<string>();
         foreach(FieldInfo fieldInfo in t.GetFields(BindingFlags.Public | BindingFlags.Static))
         {
            fieldValues.Add((string)fieldInfo.GetValue(null));
         }
         return fieldValues.ToArray();
      }

   }
}
