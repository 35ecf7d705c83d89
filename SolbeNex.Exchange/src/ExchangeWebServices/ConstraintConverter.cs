/*
 * Translates a tree of SolbeNex expressions into an Exchange Web Services RestrictionType, the
 * filter sent with a search. ConvertExpression casts the node with "as" to each supported shape in
 * turn. A failed cast passes null, so that TryConvertExpression overload returns false and the
 * next one is tried. And, Or, Not and Between nodes call back into ConvertExpression for their
 * children and keep only each result's Item, so the nesting is rebuilt from the leaves up.
 * Comparisons are the leaves, each pairing a property id with a serialized constant.
 */
using System;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Expressions;
using System.Collections.Generic;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	internal static class ConstraintConverter
	{
		public static RestrictionType ConvertExpression(Expression expression)
		{
			if (expression == null) throw new ArgumentNullException("expression");

			SearchExpressionType item;
			// The || stops at the first overload that returns true, so a node that implements
			// several of these types is handled by the earliest one in this list.
			if (TryConvertExpression(expression as AndExpression, out item) ||
				TryConvertExpression(expression as OrExpression, out item) ||
				TryConvertExpression(expression as NotExpression, out item) ||
				TryConvertExpression(expression as ICompareExpression, out item) ||
				TryConvertExpression(expression as IBetweenExpression, out item))
			{
				return new RestrictionType { Item = item };
			}

			// A node that matches none of the five shapes throws here instead of being left out of
			// the filter.
			throw new NotImplementedException(String.Format(Properties.Resources.NotImplementedException_UnsupportedExpressionType, expression.GetType().FullName));
		}

		private static bool TryConvertExpression(IBetweenExpression expression, out SearchExpressionType result)
		{
			if (expression == null)
			{
				result = null;
				return false;
			}

			// No between element is emitted; the node's Explode result is converted like any other
			// expression, and only its inner Item is kept.
			result = ConvertExpression(expression.Explode()).Item;
			return true;
		}

		private static bool TryConvertExpression(ICompareExpression expression, out SearchExpressionType result)
		{
			if (expression == null)
			{
				result = null;
				return false;
			}

			var needsNot = false;
			TwoOperandExpressionType item;

			switch (expression.CompareType)
			{
				case CompareType.Equals:
					item = new IsEqualToType();
					break;

				case CompareType.Greater:
					item = new IsGreaterThanType();
					break;

				case CompareType.GreaterOrEqual:
					item = new IsGreaterThanOrEqualToType();
					break;

				case CompareType.Smaller:
					item = new IsLessThanType();
					break;

				case CompareType.SmallerOrEqual:
					item = new IsLessThanOrEqualToType();
					break;

				case CompareType.NotEquals:
					// NotEquals is built as IsEqualTo and then wrapped in NotType below, so a != 5
					// becomes Not(a == 5).
					item = new IsEqualToType();
					needsNot = true;
					break;

				default:
					throw new NotSupportedException(String.Format(Properties.Resources.NotSupportedException_UnsupportedOperator, expression.CompareType));
			}

			var constant = new ConstantValueType();
			constant.Value = WebServiceHelper.SerializeValue(expression.Value);
			// This cast throws InvalidCastException when the property definition does not
			// implement IExchangePropertyDefinition.
			item.Item = ((IExchangePropertyDefinition)expression.PropertyDefinition).WebServicesId;
			item.FieldURIOrConstant = new FieldURIOrConstantType();
			item.FieldURIOrConstant.Item = constant;

			if (needsNot)
			{
				result = new NotType { Item = item };
			}
			else
			{
				result = item;
			}

			return true;
		}

		private static bool TryConvertExpression(NotExpression expression, out SearchExpressionType result)
		{
			if (expression == null)
			{
				result = null;
				return false;
			}

			// Only Expressions[0] is converted.
			result = new NotType { Item = ConvertExpression(expression.Expressions[0]).Item };
			return true;
		}

		private static bool TryConvertExpression(AndExpression expression, out SearchExpressionType result)
		{
			if (expression == null)
			{
				result = null;
				return false;
			}

			// Children are converted in order, and an empty Expressions list gives an AndType with
			// an empty Items array.
			var items = new List<SearchExpressionType>();

			foreach (var subExpression in expression.Expressions)
			{
				items.Add(ConvertExpression(subExpression).Item);
			}

			result = new AndType { Items = items.ToArray() };

			return true;
		}

		private static bool TryConvertExpression(OrExpression expression, out SearchExpressionType result)
		{
			if (expression == null)
			{
				result = null;
				return false;
			}

			// Same as the And case, but the items are wrapped in OrType.
			var items = new List<SearchExpressionType>();

			foreach (var subExpression in expression.Expressions)
			{
				items.Add(ConvertExpression(subExpression).Item);
			}

			result = new OrType { Items = items.ToArray() };

			return true;
		}
	}
}
