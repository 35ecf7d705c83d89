using System;
using System.Globalization;
using System.Text;
using SolbeNex.Data;
using SolbeNex.Exchange;
using SolbeNex.Expressions;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// Provides methods to format (encode) an <see cref="Expression"/> object into a SQL select-command.
	/// </summary>
	internal class WebDavExpressionFormatter : IExpressionFormatter
	{
		#region IExpressionFormatter Members

		/// <summary>
		/// Formats the the specified expression into a filter expression so it can be used as an URi.
		/// </summary>
		/// <param name="expression">The <see cref="Expression"/> object that should be formatted.</param>
		/// <returns>Returns the formatted filter expression.</returns>
		public string FormatExpression(Expression expression)
		{
			var sb = new StringBuilder();
			FormatExpressionInternal(expression, sb);
			return sb.ToString();
		}

		private static void FormatExpressionInternal(Expression expression, StringBuilder sb)
		{
			// filter out empty expression
			if (expression is NullExpression)
				return;

			// parse logical operations
			var op = expression as OperatorExpression;
			if (op != null)
			{
				sb.Append("(");
				var i = 0;
				foreach (var expr in op.Expressions)
				{
					i++;
					if (i > 1)
					{
						if (op is AndExpression)
							sb.Append(" AND ");
						else if (op is OrExpression)
							sb.Append(" OR ");
					}
					else
					{
						if (op is NotExpression)
							sb.Append("NOT ");
					}
					FormatExpressionInternal(expr, sb);
				}
				sb.Append(")");
				return;
			}

			if (FormatAs(expression as CompareExpression<string>, sb))
				return;

			if (FormatAs(expression as CompareExpression<int>, sb))
				return;

			if (FormatAs(expression as CompareExpression<int?>, sb))
				return;

			if (FormatAs(expression as CompareExpression<byte[]>, sb))
				return;

			if (FormatAs(expression as CompareExpression<Guid>, sb))
				return;

			if (FormatAs(expression as CompareExpression<Guid?>, sb))
				return;

			if (FormatAs(expression as CompareExpression<bool>, sb))
				return;

			if (FormatAs(expression as CompareExpression<bool?>, sb))
				return;

			if (FormatAs(expression as CompareExpression<long>, sb))
				return;

			if (FormatAs(expression as CompareExpression<long?>, sb))
				return;

			if (FormatAs(expression as CompareExpression<DateTime>, sb))
				return;

			if (FormatAs(expression as CompareExpression<DateTime?>, sb))
				return;

			if (FormatAs(expression as CompareExpression<double>, sb))
				return;

			if (FormatAs(expression as CompareExpression<double?>, sb))
				return;

			if (FormatAs(expression as BetweenExpression<int>, sb))
				return;

			if (FormatAs(expression as BetweenExpression<float>, sb))
				return;

			if (FormatAs(expression as BetweenExpression<double>, sb))
				return;

			if (FormatAs(expression as BetweenExpression<DateTime>, sb))
				return;

			if (FormatAs(expression as LikeExpression, sb))
				return;

			{
				var propertyType = ((ICompareExpression)expression).PropertyDefinition.Type;
				var underlyingType = Nullable.GetUnderlyingType(propertyType);
				if (underlyingType != null)
					propertyType = underlyingType;
				if (propertyType.IsEnum &&
					FormatAs(((IEnumExpression)expression).ToIntExpression(), sb))
					return;
			}

			throw new NotSupportedException(string.Format(Properties.Resources.TheConstructIsNotSupportedByThisFormatter, expression.GetType().FullName));
		}
		#endregion

		/// <summary>
		/// Formats a <see cref="PropertyDefinition"/> of the type <typeparamref name="T"/> into the XML compatible filter string.
		/// </summary>
		/// <typeparam name="T">The data type of the <see cref="PropertyDefinition"/> and <paramref name="value"/> object.</typeparam>
		/// <param name="propertyDefinition">The <see cref="PropertyDefinition"/> that should be formatted.</param>
		/// <param name="compareType">The comparison rule that should apply for the property.</param>
		/// <param name="value">The value of the specified <paramref name="propertyDefinition"/> that should be formatted.</param>
		/// <param name="sb">The <see cref="StringBuilder"/> where the resulting string should be placed.</param>
		private static void FormatAs<T>(PropertyDefinition<T> propertyDefinition, CompareType compareType, T value, StringBuilder sb)
		{
			// strings are special...
			var baseType = typeof(T);
			if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Nullable<>))
				baseType = Nullable.GetUnderlyingType(baseType);
			if (baseType == typeof(string))
			{
				var s = PropertyEncoder.EncodeValueForExpression(value);
				if (s == null)
				{
					// some special treatment for (property ==| !=) NULL
					AppendNullComparison(sb, compareType, propertyDefinition);
					return;
				}
				sb.AppendFormat("(\"{0}\" {1} '{2}')", propertyDefinition.Name, GetOperator(compareType), s);
				return;
			}

			var encodedValue = PropertyEncoder.EncodeValueForExpression(value);
			if (encodedValue != null)
                sb.AppendFormat("\"{0}\" {1} CAST(\"{2}\" AS \"{3}\")", propertyDefinition.Name, GetOperator(compareType), encodedValue, PropertyEncoder.GetDataType<T>());
            else
				AppendNullComparison(sb, compareType, propertyDefinition);
		}

		/// <summary>
		/// Appends a 'is null' or 'is not null' comparison to the given <see cref="StringBuilder"/>.
		/// </summary>
		/// <typeparam name="T">The data type of the <see cref="PropertyDefinition"/>.</typeparam>
		/// <param name="sb">The <see cref="StringBuilder"/> to append the comparison to.</param>
		/// <param name="compareType">The <see cref="CompareType"/> that was applied to the <paramref name="propertyDefinition"/>.</param>
		/// <param name="propertyDefinition">The <see cref="PropertyDefinition"/> that was to be compared to NULL.</param>
		private static void AppendNullComparison<T>(StringBuilder sb, CompareType compareType, PropertyDefinition<T> propertyDefinition)
		{
			if (compareType == CompareType.Equals)
				sb.AppendFormat("(\"{0}\" IS NULL)", propertyDefinition.Name);
			else if (compareType == CompareType.NotEquals)
				sb.AppendFormat("(\"{0}\" IS NOT NULL)", propertyDefinition.Name);
			else
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The comparison operator {0} is not valid when comparing with NULL", compareType));
		}

		/// <summary>
		/// Formats a <see cref="LikeExpression"/> into the XML compatible filter string.
		/// </summary>
		/// <param name="expression">The <see cref="LikeExpression"/> object that should be formatted.</param>
		/// <param name="sb">The <see cref="StringBuilder"/> where the resulting string should be placed.</param>
		/// <returns>Returns <see langword="true"/> when the given expression could be processed.</returns>
		private static bool FormatAs(LikeExpression expression, StringBuilder sb)
		{
			if (expression == null)
				return false;
			var encodedValue = PropertyEncoder.EncodeValueForExpression(expression.Value);
			if (encodedValue == null)
				throw new InvalidOperationException("The LIKE comparison can not be used with the NULL value");
			sb.AppendFormat("(\"{0}\" LIKE '{1}')", expression.PropertyDefinition.Name, encodedValue);
			return true;
		}

		/// <summary>
		/// Formats a <see cref="BetweenExpression{T}"/> into the XML compatible filter string.
		/// </summary>
		/// <typeparam name="T">The data type of the expression.</typeparam>
		/// <param name="expression">The <see cref="BetweenExpression{T}"/> object that should be formatted.</param>
		/// <param name="sb">The <see cref="StringBuilder"/> where the resulting string should be placed.</param>
		/// <returns>Returns <see langword="true"/> when the given expression could be processed.</returns>
		private static bool FormatAs<T>(BetweenExpression<T> expression, StringBuilder sb) where T : struct
		{
			if (expression == null)
				return false;
			Expression lower;
			if ((expression.BoundaryInclusion & BoundaryInclusion.IncludeLower) == BoundaryInclusion.IncludeLower)
				lower = Expression.GreaterOrEqual<T>(expression.PropertyDefinition, expression.Value);
			else
				lower = Expression.Greater<T>(expression.PropertyDefinition, expression.Value);

			Expression upper;
			if ((expression.BoundaryInclusion & BoundaryInclusion.IncludeUpper) == BoundaryInclusion.IncludeUpper)
				upper = Expression.SmallerOrEqual<T>(expression.PropertyDefinition, expression.UpperValue);
			else
				upper = Expression.Smaller<T>(expression.PropertyDefinition, expression.UpperValue);

			FormatExpressionInternal(Expression.And(lower, upper), sb);
			return true;
		}

		/// <summary>
		/// Formats a <see cref="CompareExpression{T}"/> into the XML compatible filter string.
		/// </summary>
		/// <typeparam name="T">The data type of the expression.</typeparam>
		/// <param name="expression">The <see cref="CompareExpression{T}"/> object that should be formatted.</param>
		/// <param name="sb">The <see cref="StringBuilder"/> where the resulting string should be placed.</param>
		/// <returns>Returns <see langword="true"/> when the given expression could be processed.</returns>
		private static bool FormatAs<T>(CompareExpression<Nullable<T>> expression, StringBuilder sb) where T : struct
		{
			if (expression == null)
				return false;
			FormatAs(expression.PropertyDefinition, expression.CompareType, expression.Value, sb);
			return true;
		}

		/// <summary>
		/// Formats a <see cref="CompareExpression{T}"/> into the XML compatible filter string.
		/// </summary>
		/// <typeparam name="T">The data type of the expression.</typeparam>
		/// <param name="expression">The <see cref="CompareExpression{T}"/> object that should be formatted.</param>
		/// <param name="sb">The <see cref="StringBuilder"/> where the resulting string should be placed.</param>
		/// <returns>Returns <see langword="true"/> when the given expression could be processed.</returns>
		private static bool FormatAs<T>(CompareExpression<T> expression, StringBuilder sb)
		{
			if (expression == null)
				return false;
			FormatAs(expression.PropertyDefinition, expression.CompareType, expression.Value, sb);
			return true;
		}

		private static string GetOperator(CompareType op)
		{
			switch (op)
			{
				case CompareType.Equals:
					return "=";
				case CompareType.NotEquals:
					return "<>";
				case CompareType.Greater:
					return ">";
				case CompareType.GreaterOrEqual:
					return ">=";
				case CompareType.Smaller:
					return "<";
				case CompareType.SmallerOrEqual:
					return "<=";
				default:
					throw new NotSupportedException(string.Format(Properties.Resources.OperatorNotSupportedException, op));
			}
		}
	}
}
