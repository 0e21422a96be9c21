/*
 * Holds the controls of one owner object in order, attaching each control that enters through Add
 * or Insert to that owner and detaching each that leaves through Remove or Clear. Each change
 * raises ControlAdded or ControlRemoved. The range methods loop over the single-item methods, so
 * they raise one event per control, while Clear raises one event for all of them. These members
 * hide List's own methods rather than override them, so calls made through a List reference skip
 * the owner updates and the events.
 */
namespace SolnoTia.Frontend
{
    // Import namespaces
    using System;
    using System.Collections.Generic;

    // Define definition
    public class VirtualControlCollection : List<VirtualControl>
    {
        // Define owner member
        private Object p_Owner;

        // Define child events
        public event VirtualControlEventHandler ControlAdded;
        public event VirtualControlEventHandler ControlRemoved;

        // Define properties
        public Object Owner
        {
            get { return p_Owner; }
        }

        // Define constructor
        public VirtualControlCollection(Object owner)
        {
            try
            {
                p_Owner = owner;
            }
            catch
            {
            }
        }

        // Define methods
        public new void Add(VirtualControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.Owner = p_Owner;
            base.Add(control);
            OnControlAdded(new VirtualControlEventArgs(new VirtualControl[] { control }));
        }
        public void AddRange(IEnumerable<VirtualControl> controls)
        {
            if (controls == null)
            {
                throw new ArgumentNullException("controls");
            }
            foreach (VirtualControl control in controls)
            {
                Add(control);
            }
        }
        public new void Clear()
        {
            // Controls are detached and copied out before the base list is emptied, since
            // afterwards they can no longer be enumerated. The single ControlRemoved carries them
            // all, or an empty array when the collection was already empty.
            List<VirtualControl> list = new List<VirtualControl>();
            foreach (VirtualControl control in this)
            {
                control.Owner = null;
                list.Add(control);
            }
            base.Clear();
            OnControlRemoved(new VirtualControlEventArgs(list.ToArray()));
        }
        public new void Insert(int index, VirtualControl control)
        {
            // Valid indexes run from 0 to Count - 1, so inserting at Count is rejected and an
            // empty collection rejects every index; appending goes through Add.
            if ((index < 0) || (index > (Count - 1)))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.Owner = p_Owner;
            base.Insert(index, control);
            OnControlAdded(new VirtualControlEventArgs(new VirtualControl[] { control }));
        }
        public void InsertRange(int index, IEnumerable<VirtualControl> controls)
        {
            if ((index < 0) || (index > (Count - 1)))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (controls == null)
            {
                throw new ArgumentNullException("controls");
            }
            // Advancing the position keeps the source order: index 1 with controls A and B puts A
            // at 1 and B at 2, and each Insert rechecks the index against the grown Count.
            int offset = index;
            foreach (VirtualControl control in controls)
            {
                Insert(offset, control);
                offset += 1;
            }
        }
        public new void Remove(VirtualControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            control.Owner = null;
            base.Remove(control);
            OnControlRemoved(new VirtualControlEventArgs(new VirtualControl[] { control }));
        }
        public new void RemoveAt(int index)
        {
            if ((index < 0) || (index > (Count - 1)))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            // base.Remove works by value, so if the same control is held twice, its first
            // occurrence is the one removed.
            Remove(this[index]);
        }
        public void RemoveRange(int index, int count)
        {
            if ((index < 0) || (index > (Count - 1)))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if ((count < 1) || (count > (Count - index)))
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // Later items shift down after each removal, so the same index is removed count times:
            // index 2 with count 3 removes the original items 2, 3 and 4, each with its own event.
            for (int i = index; i < (index + count); i++)
            {
                RemoveAt(index);
            }
        }
        protected virtual void OnControlAdded(VirtualControlEventArgs e)
        {
            if (ControlAdded != null)
            {
                ControlAdded(this, e);
            }
        }
        protected virtual void OnControlRemoved(VirtualControlEventArgs e)
        {
            if (ControlRemoved != null)
            {
                ControlRemoved(this, e);
            }
        }
    }
}
