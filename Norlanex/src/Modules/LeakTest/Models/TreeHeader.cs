/*
 * Groups tree items under a header that has a name and a date, keeping at most one item per Id.
 * Items come in through AddTreeItem and leave through RemoveTreeItem, which also deselects them so
 * the change reaches TreeItem's selection event. Dispose removes every item this way and then
 * drops the collection, while the finalizer only drops it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.Interfaces;

namespace Norlanex.Modules.LeakTest.Models
{
    public class TreeHeader : EventAggregatorBindableBase, IDisposable
    {
        #region Constructor/Destructor
        /// <summary>
        /// The parameterless constructor uses the name No Date and the current time.
        /// </summary>
        public TreeHeader() : this("No Date", DateTime.Now)
        {
        }

        internal TreeHeader(string name, DateTime date)
        {
            this.Name = name;
            this.Date = date;
            this.Collection = new ObservableCollection<TreeItem>();
        }

        ~TreeHeader()
        {
            this.Dispose(false);
        }

        #endregion

        #region Properties

        private string _Name = "No Date";
        public ObservableCollection<TreeItem> Collection { get; private set; }
        private DateTime _Date;
        private bool _Disposed;

        public DateTime Date
        {
            get { return this._Date; }
            set { this.SetProperty(ref this._Date, value); }
        }

        public string Name
        {
            get { return this._Name; }
            set { this.SetProperty(ref this._Name, value); }
        }

        #endregion

        #region Methods

        internal void AddTreeItem(TreeItem treeItem)
        {
            if (treeItem == null) { return; }
            // A null item, or one whose Id is already present, is ignored rather than added twice.
            if (this.Collection.Any(q => q.Id == treeItem.Id)) { return; }

            this.Collection.Add(treeItem);
        }

        internal bool HasItems()
        {
            return this.Collection.Any();
        }

        internal void RemoveTreeItem(Guid id)
        {
            //
            // Item not found in collection.
            //
            if (!this.Collection.Any(q => q.Id == id)) { return; }

            TreeItem tmp = this.Collection.FirstOrDefault(q => q.Id == id);

            if (tmp == null) { return; }

            this.Collection.Remove(tmp);
            // Deselecting after removal sends a selection change for an item that was selected,
            // and an unselected one raises nothing.
            tmp.IsSelected = false;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    if (this.Collection != null)
                    {
                        // Removal runs over a copy because RemoveTreeItem changes Collection,
                        // which a live enumeration would not allow.
                        List<TreeItem> items = new List<TreeItem>(this.Collection);

                        items.ForEach(q => this.RemoveTreeItem(q.Id));
                    }
                }

                // Collection is null from here on, whether disposal was explicit or came from the
                // finalizer, so the other members cannot be used after disposal.
                this.Collection = null;
                this._Disposed = true;
            }
        }

        #endregion
    }
}
