using System;
using System.Globalization;

using SolbeNex.Data;

namespace SolbeNex.Exchange {
  /// <summary>
  /// Provides helper methods for flag-valued properties.
  /// </summary>
  public static class PropertyHelper {
    /// <summary>
    /// Checks the flag value.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    /// <param name="flags">
    /// The flags.
    /// </param>
    /// <returns>
    /// Null, if the value is not specified. True, if the specified flags are set in 
    /// the value; false, otherwise.
    /// </returns>
    public static bool? CheckFlagValue<T>(T? value, T flags) where T : struct, IConvertible {
      if (!value.HasValue)
        return null;

      int flagValue = flags.ToInt32(CultureInfo.InvariantCulture);
      return ((value.Value.ToInt32(CultureInfo.InvariantCulture) & flagValue) == flagValue);
    }

    /// <summary>
    /// Sets the property flag to the specified value.
    /// </summary>
    /// <param name="propertyDefinition">
    /// The property definition.
    /// </param>
    /// <param name="flag">
    /// The property flag.
    /// </param>
    /// <param name="enableFlag">
    /// Specifies whether to enable or disable the flag.
    /// </param>
    /// <param name="properties">
    /// The property collection.
    /// </param>
    public static void SetFlagValue<T>(PropertyDefinition<T?> propertyDefinition, T flag, bool enableFlag, PropertyCollection properties) where T : struct, IConvertible {
      int originalValue, value;
      originalValue = value = properties.GetPropertyValue(propertyDefinition).GetValueOrDefault().ToInt32(CultureInfo.InvariantCulture);

      var flagValue = flag.ToInt32(CultureInfo.InvariantCulture);
      
      if (enableFlag)
        value |= flagValue;
      else
        value &= ~flagValue;

      if (value == originalValue)
        return;

      var result = (T?)(typeof(T).IsEnum ? Enum.ToObject(typeof(T), value) : Convert.ChangeType(value, typeof(T)));
      properties.SetPropertyValue(propertyDefinition, result);
    }
  }
}
