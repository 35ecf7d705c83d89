/*
 * Checks the Exchange protocol layer without a server. It covers property definitions that carry
 * both a WebDAV name and an EWS field path, the WebDAV search text built from an expression tree,
 * and the EWS restriction objects the constraint converter builds from the same kind of tree. Each
 * test takes its inputs from the static WellknownProperties definitions and the Expression factory
 * methods. It then inspects the results by casting to the concrete EWS types, so a definition
 * mapped to a different path kind fails at the cast rather than at an equality check.
 */
using System;
using Microsoft.Exchange.WebServices;
using SolbeNex.Exchange;
using SolbeNex.Exchange.ExchangeWebServices;
using SolbeNex.Exchange.WebDav;
using SolbeNex.Expressions;
using Xunit;

namespace SolbeNex.Tests {
    public class ExchangeProtocolTests {
        [Fact]
        public void PropertyDefinitionsGiveWebDavNamesAndWebServicesPaths() {
            // a URI names the WebDAV property; the EWS path is the unindexed field, if any
            Assert.Equal("urn:schemas:contacts:fileas", WellknownProperties.Contact.FileAs.Name);
            // WebServicesId is held as a general path, so it must be cast to the unindexed form
            // before FieldURI can be read.
            Assert.Equal(UnindexedFieldURIType.contactsFileAs, ((PathToUnindexedFieldType)WellknownProperties.Contact.FileAs.WebServicesId).FieldURI);
            // DAV:isfolder has only a WebDAV name, so its EWS path is null.
            Assert.Null(WellknownProperties.Dav.IsFolder.WebServicesId);

            // a MAPI id: the type comes from T; without an unindexed field the EWS path is the extended tag
            Assert.Equal("http://schemas.microsoft.com/mapi/proptag/x0e270102", WellknownProperties.Security.SecurityDescriptor.Name);
            // SecurityDescriptor has no unindexed field, so its path falls back to the extended
            // form.
            PathToExtendedFieldType tag = (PathToExtendedFieldType)WellknownProperties.Security.SecurityDescriptor.WebServicesId;
            // The tag is text in lower-case hex with a 0x prefix, and its digits match those right
            // after the x in the proptag URI above.
            Assert.Equal("0x0e27", tag.PropertyTag);
            // The MAPI type travels as its own field beside the tag, not inside it.
            Assert.Equal(MapiPropertyTypeType.Binary, tag.PropertyType);
            Assert.Equal("http://schemas.microsoft.com/mapi/proptag/x00360003", WellknownProperties.Item.Sensitivity.Name);
            // Sensitivity has a MAPI proptag name and also an unindexed EWS field. Where both
            // exist, the unindexed field is the path used.
            Assert.Equal(UnindexedFieldURIType.itemSensitivity, ((PathToUnindexedFieldType)WellknownProperties.Item.Sensitivity.WebServicesId).FieldURI);
            Assert.Equal("http://schemas.microsoft.com/mapi/proptag/x00170003", WellknownProperties.Item.Importance.Name);
            // StoreEntryId has no unindexed field, so the cast to the extended form must succeed
            // and expose the tag.
            Assert.Equal("0x0ffb", ((PathToExtendedFieldType)WellknownProperties.Item.StoreEntryId.WebServicesId).PropertyTag);

            // a property set and a long id, here multi-valued
            Assert.Equal("http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/0x8055", WellknownProperties.DistributionList.Members.Name);
            // A named property is addressed by a property set and a numeric id instead of a tag.
            PathToExtendedFieldType named = (PathToExtendedFieldType)WellknownProperties.DistributionList.Members.WebServicesId;
            Assert.Equal(DistinguishedPropertySetType.Address, named.DistinguishedPropertySetId);
            // The id 0x8055 is the same number as the last segment of the property's URI name.
            Assert.Equal(0x8055, named.PropertyId);
            // Members is multi-valued, so its MAPI type is the array form of Binary.
            Assert.Equal(MapiPropertyTypeType.BinaryArray, named.PropertyType);

            // a dictionary entry
            PathToIndexedFieldType indexed = (PathToIndexedFieldType)WellknownProperties.Contact.HomeAddressCity.WebServicesId;
            // Address parts live in a dictionary field, so the path is indexed: a field URI plus a
            // key.
            Assert.Equal(DictionaryURIType.contactsPhysicalAddressCity, indexed.FieldURI);
            // The key is the string for the address kind, and home-address fields use "Home".
            Assert.Equal("Home", indexed.FieldIndex);

            // a flag set in a flags-enum property
            var properties = new SolbeNex.Data.PropertyCollection();
            // With true, SetFlagValue sets the Cancelled bit on the stored value. Since the
            // collection starts empty, the value read back is Cancelled alone, with no other bits.
            PropertyHelper.SetFlagValue(WellknownProperties.CalendarItem.AppointmentState, AppointmentState.Cancelled, true, properties);
            Assert.Equal(AppointmentState.Cancelled, properties.GetPropertyValue(WellknownProperties.CalendarItem.AppointmentState));
        }

        [Fact]
        public void WebDavFormatterWritesACompoundSearchCondition() {
            Expression expression = Expression.And(
                Expression.Or(Expression.Equals(WellknownProperties.Item.Subject, "Tom's"), Expression.Equals(WellknownProperties.Item.Subject, null)),
                Expression.Not(Expression.Equals(WellknownProperties.Dav.IsFolder, true)),
                Expression.GreaterOrEqual(WellknownProperties.Item.Sensitivity, Sensitivity.Private));
            // The expected text shows the formatter's rules. Property names are double-quoted.
            // String constants are single-quoted, with an apostrophe doubled, so Tom's becomes
            // 'Tom''s'. Equality with null becomes IS NULL. Other constants are wrapped in CAST
            // with a quoted literal, so true becomes CAST("1" AS "boolean") and
            // Sensitivity.Private becomes CAST("2" AS "int"). The And puts its three operands
            // inside one outer pair of parentheses.
            Assert.Equal("(((\"http://schemas.microsoft.com/mapi/proptag/x0037001f\" = 'Tom''s') OR (\"http://schemas.microsoft.com/mapi/proptag/x0037001f\" IS NULL))"
                + " AND (NOT \"DAV:isfolder\" = CAST(\"1\" AS \"boolean\"))"
                + " AND \"http://schemas.microsoft.com/mapi/proptag/x00360003\" >= CAST(\"2\" AS \"int\"))", new WebDavExpressionFormatter().FormatExpression(expression));
        }

        [Fact]
        public void ConstraintConverterBuildsAnEwsRestriction() {
            Expression expression = Expression.And(
                Expression.NotEquals(WellknownProperties.Item.Subject, "x"),
                new BetweenExpression<int?>(WellknownProperties.Item.ReminderMinutesBeforeStart, 5, 10, BoundaryInclusion.IncludeLower));
            // ConvertExpression returns a wrapper whose Item is the root of the restriction. The
            // And becomes an AndType with one entry per operand.
            AndType and = (AndType)ConstraintConverter.ConvertExpression(expression).Item;
            Assert.Equal(2, and.Items.Length);
            // NotEquals is built as a NotType around an IsEqualTo, not as a separate not-equal
            // node.
            IsEqualToType equal = (IsEqualToType)((NotType)and.Items[0]).Item;
            Assert.Equal(UnindexedFieldURIType.itemSubject, ((PathToUnindexedFieldType)equal.Item).FieldURI);
            // Constants are sent as text, so the comparison value reads back as the string "x".
            Assert.Equal("x", ((ConstantValueType)equal.FieldURIOrConstant.Item).Value);
            // A between becomes a nested And of two comparisons on the same property.
            AndType between = (AndType)and.Items[1];
            Assert.IsType<IsGreaterThanOrEqualToType>(between.Items[0]);
            // With IncludeLower, the lower bound uses >= and the upper bound uses a strict <. So
            // for bounds 5 and 10, the value 5 matches and 10 does not.
            IsLessThanType upper = (IsLessThanType)between.Items[1];
            // The upper bound 10 is sent as the text "10".
            Assert.Equal("10", ((ConstantValueType)upper.FieldURIOrConstant.Item).Value);
            // An expression kind with no EWS mapping, here NullExpression, makes the converter
            // throw NotImplementedException.
            Assert.Throws<NotImplementedException>(() => ConstraintConverter.ConvertExpression(new NullExpression()));
        }
    }
}
