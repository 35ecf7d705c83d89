using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
    /// <summary>
    /// Describes a property modification and provides methods to construct
    /// ExchangeWS Soap Complex Types that are used to modify object properties.
    /// </summary>
    internal class PropertyModification
    {
        #region *** Constructor ***

        /// <summary>
        /// Constructor for modification types where no value property must be provided.
        /// </summary>
        /// <param name="name">The case-insensitive unique name/key of the
        /// attribute.</param>
        /// <param name="propertyUri">The Uri of the folder property as defined in
        /// Microsoft.Exchange.WebServices.DictionaryURIType</param>
        public PropertyModification(string name, BasePathToElementType propertyUri)
            : this(name, PropertyModificationType.Remove, propertyUri, null)
        { }   // <-- constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The case-insensitive unique name/key of the
        /// attribute.</param>
        /// <param name="propertyUri">The Uri of the folder property as defined in
        /// Microsoft.Exchange.WebServices.DictionaryURIType</param>
        /// <param name="newValue">The value to set. Will be ignored if
        /// modification type is Remove.</param>
        public PropertyModification(string name, PropertyModificationType modification,
            BasePathToElementType propertyUri, object newValue)
        {
            this._ModificationType = modification;
            this._Name = name;
            this._PropertyUri = propertyUri;
            this._NewValue = newValue;
        }   // <-- constructor

        #endregion  // Constructor

        #region *** Fields ***

        private readonly string _Name;

        /// <summary>
        /// Gets the case-insensitive unique name/key of the
        /// attribute.
        /// </summary>
        protected string Name
        {
            get
            {
                return _Name;
            }   // <-- getter
        }   // <-- property Name

        private readonly PropertyModificationType _ModificationType;

        /// <summary>
        /// Gets the modification type.
        /// </summary>
        protected PropertyModificationType ModificationType
        {
            get
            {
                return _ModificationType;
            }   // <-- getter
        }   // <-- property ModificationType

        private readonly BasePathToElementType _PropertyUri;

        /// <summary>
        /// Gets the Uri of the property as defined in
        /// Microsoft.Exchange.WebServices.DictionaryURIType or
        /// Microsoft.Exchange.WebServices.IndexedPropertyURIType.
        /// </summary>
        protected BasePathToElementType PropertyUri
        {
            get
            {
                return _PropertyUri;
            }   // <-- getter
        }   // <-- property PropertyUri

        private readonly object _NewValue;

        /// <summary>
        /// Gets the value to set. Will be ignored if modification type
        /// is Remove.
        /// </summary>
        protected object NewValue
        {
            get
            {
                return _NewValue;
            }
        }   // <-- property NewValue
        #endregion  // Fields

        #region *** Methods ***

        /// <summary>
        /// Gets the ExchangeWS object to apply the modification to the server
        /// as part of the parental folder.
        /// </summary>
        /// <returns></returns>
        public FolderChangeDescriptionType GetFolderPropertyUpdateDescription()
        {
            switch (_ModificationType)
            {
                case PropertyModificationType.Append:
                    return CreateFolderAddPropertyDescription();
                case PropertyModificationType.Remove:
                    return CreateFolderDeletePropertyDescription();
            }   // <-- switch

            return CreateFolderUpdateModification();
        }   // <-- method GetFolderPropertyUpdateDescription

        /// <summary>
        /// Gets the ExchangeWS object to apply the modification to the server
        /// as part of the parental item.
        /// </summary>
        /// <returns></returns>
        public ItemChangeDescriptionType GetItemPropertyUpdateDescription()
        {
            switch (_ModificationType)
            {
                case PropertyModificationType.Append:
                    return CreateItemAddPropertyDescription();
                case PropertyModificationType.Remove:
                    return CreateItemDeletePropertyDescription();
            }   // <-- switch

            return CreateItemUpdateModification();
        }   // <-- method GetItemPropertyUpdateDescription

        /// <summary>
        /// Creates the item to be added or updated to the server as part of an
        /// add or set modification type property update.
        /// </summary>
        /// <returns></returns>
        protected virtual ItemType CreateItem()
        {
            throw new NotImplementedException();
        }   // <-- method CreateItem

        /// <summary>
        /// Creates the ItemChangeDescriptionType for an update (set) operation.
        /// </summary>
        private ItemChangeDescriptionType CreateItemUpdateModification()
        {
            return new SetItemFieldType()
            {
                Item = this.PropertyUri,
                Item1 = CreateItem()
            };
        }   // <-- method CreateItemUpdateModification

        /// <summary>
        /// Creates the ItemChangeDescriptionType for a delete operation.
        /// </summary>
        private ItemChangeDescriptionType CreateItemDeletePropertyDescription()
        {
            return new DeleteItemFieldType()
            {
                Item = this.PropertyUri
            };
        }   // <-- method CreateItemDeletePropertyDescription

        /// <summary>
        /// Creates the ItemChangeDescriptionType for an append (add) operation.
        /// </summary>
        private ItemChangeDescriptionType CreateItemAddPropertyDescription()
        {
            return new AppendToItemFieldType()
            {
                Item = this.PropertyUri,
                Item1 = CreateItem()
            };
        }   // <-- method CreateItemAddPropertyDescription

        /// <summary>
        /// Creates the folder to be added or updated to the server as part of an
        /// add or set modification type property update.
        /// </summary>
        /// <returns></returns>
        protected virtual BaseFolderType CreateFolder()
        {
            throw new NotImplementedException();
        }   // <-- method CreateFolder

        /// <summary>
        /// Creates the FolderChangeDescriptionType for an update (set) operation.
        /// </summary>
        private FolderChangeDescriptionType CreateFolderUpdateModification()
        {
            return new SetFolderFieldType()
            {
                Item = this.PropertyUri,
                Item1 = CreateFolder()
            };
        }   // <-- method CreateFolderUpdateModification

        /// <summary>
        /// Creates the FolderChangeDescriptionType for a delete operation.
        /// </summary>
        private FolderChangeDescriptionType CreateFolderDeletePropertyDescription()
        {
            return new DeleteFolderFieldType()
            {
                Item = this.PropertyUri
            };
        }   // <-- method CreateFolderDeletePropertyDescription

        /// <summary>
        /// Creates the FolderChangeDescriptionType for an append (add) operation.
        /// </summary>
        private FolderChangeDescriptionType CreateFolderAddPropertyDescription()
        {
            return new AppendToFolderFieldType()
            {
                Item = this.PropertyUri,
                Item1 = CreateFolder()
            };
        }   // <-- method CreateFolderAddPropertyDescription
        #endregion  // Methods
    }   // <-- class PropertyModification
}   // <-- namespace
