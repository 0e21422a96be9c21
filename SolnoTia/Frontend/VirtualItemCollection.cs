/*
 * Keeps an ordered list of VirtualItem. On each add, insert, remove or clear, it sets or clears
 * the items' Owner and raises ItemAdded or ItemRemoved. Every item receives the collection's own
 * owner object as its Owner. The mutators hide the List methods with new rather than overriding
 * them, so calls made through a List<VirtualItem> or IList reference skip the owner updates and
 * events. AddRange, InsertRange and RemoveRange loop over the single-item methods and raise one
 * event per item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SolnoTia.Backend;
using SolnoTia.Frontend;

namespace SolnoTia.Frontend {
    public class VirtualItemCollection : List<VirtualItem> {
        public event VirtualItemEventHandler ItemAdded;
        public event VirtualItemEventHandler ItemRemoved;

        // Members
        private object p_Owner;
        public object Owner {
            get { return p_Owner; }
        }


        public VirtualItemCollection(object owner) : base() {
            try {
                p_Owner = owner;
            }
            catch {
            }
        }

        /// <summary>
        /// Owner is set before the item enters the list, so OwnerChanged handlers run while the
        /// item is not yet in it. ItemAdded carries a one-element array.
        /// </summary>
        public new void Add(VirtualItem item) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            // Set owner
            item.Owner = p_Owner;

            base.Add(item);

            // Call added event
            OnItemAdded(new VirtualItemEventArgs(new VirtualItem[] { item }));
        }

        public new void AddRange(IEnumerable<VirtualItem> items) {
            if (items == null) {
                throw new ArgumentNullException("items");
            }

            foreach (VirtualItem item in items) {
                this.Add(item);
            }
        }

        /// <summary>
        /// Owners are released and the items copied before the list is emptied; then a single
        /// ItemRemoved carries all of them. An empty collection still raises it, with an empty
        /// array.
        /// </summary>
        public new void Clear() {
            List<VirtualItem> c = new List<VirtualItem>();
            foreach (VirtualItem item in this) {
                // Release owner
                item.Owner = null;
                c.Add(item);
            }

            base.Clear();

            // Call removed event
            OnItemRemoved(new VirtualItemEventArgs(c.ToArray()));
        }

        /// <summary>
        /// index must name an existing position (0 to Count-1), so inserting at Count or into an
        /// empty collection throws; appending goes through Add.
        /// </summary>
        public new void Insert(int index, VirtualItem item) {
            if (index < 0 || index > this.Count - 1) {
                throw new ArgumentOutOfRangeException("index");
            }
            if (item == null) {
                throw new ArgumentNullException("item");
            }

            // Set owner
            item.Owner = p_Owner;

            base.Insert(index, item);

            // Call insert event
            OnItemAdded(new VirtualItemEventArgs(new VirtualItem[] { item }));
        }

        /// <summary>
        /// Each item goes in just after the previous one, so inserting A and B at 1 puts A at 1 and
        /// B at 2.
        /// </summary>
        public new void InsertRange(int index, IEnumerable<VirtualItem> items) {
            if (index < 0 || index > this.Count - 1) {
                throw new ArgumentOutOfRangeException("index");
            }
            if (items == null) {
                throw new ArgumentNullException("items");
            }

            int i = index;
            foreach (VirtualItem item in items) {
                this.Insert(i, item);
                i++;
            }
        }

        public new void Remove(VirtualItem item) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }

            // Release owner
            item.Owner = null;

            base.Remove(item);

            // Call the removed event
            OnItemRemoved(new VirtualItemEventArgs(new VirtualItem[] { item }));
        }

        public new void RemoveAt(int index) {
            if (index < 0 || index > this.Count - 1) {
                throw new ArgumentOutOfRangeException("index");
            }

            this.Remove(this[index]);
        }

        /// <summary>
        /// Items after a removed one shift down, so the loop removes at index every time. Index 2
        /// with count 3 removes the items first at positions 2, 3 and 4 and raises ItemRemoved
        /// three times.
        /// </summary>
        public new void RemoveRange(int index, int count) {
            if (index < 0 || index > this.Count - 1) {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 1 || count > this.Count - index) {
                throw new ArgumentOutOfRangeException("count");
            }

            for (int i = index; i < index + count; i++) {
                this.RemoveAt(index);
            }
        }

        protected virtual void OnItemAdded(VirtualItemEventArgs e) {
            if (this.ItemAdded != null) {
                this.ItemAdded(this, e);
            }
        }

        protected virtual void OnItemRemoved(VirtualItemEventArgs e) {
            if (this.ItemRemoved != null) {
                this.ItemRemoved(this, e);
            }
        }

    }
}
