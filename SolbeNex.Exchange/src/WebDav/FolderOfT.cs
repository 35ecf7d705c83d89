/*
 * Folder whose items are exposed as a typed collection of ItemType, built from the folder's Url
 * and Connection after the base constructor has set them. The protected constructor also lets
 * subclasses mark the folder as new, so that saving creates it.
 */
namespace SolbeNex.Exchange.WebDav
{
    public class Folder<ItemType> : FolderBase where ItemType : Item, new()
    {
        public Folder(string path, Connection connection, params string[] propertiesToLoad) : base(path, connection, propertiesToLoad)
        {
            Initialize();
        }

        protected Folder(string path, Connection connection, bool isNew, params string[] propertiesToLoad)
            : base(path, connection, isNew, propertiesToLoad)
        {
            this.Initialize();
        }

        void Initialize()
        {
            _Items = new ItemCollection<ItemType>(Url, Connection);
        }

        ItemCollection<ItemType> _Items;

        public ItemCollection<ItemType> Items
        {
            get { return _Items; }
        }
    }

}
