/*
 * Ordered callback lists with no duplicates, for zero to three arguments. Each class keeps the
 * callbacks in a linked list for ordered calls and in a dictionary from each callback to its node.
 * The dictionary lets Add reject a repeat and lets Remove unlink a callback without scanning. Call
 * invokes callbacks in the order they were first added.
 */
using System.Collections.Generic;

namespace TMPro
{
	public class FastAction
	{
		/// <summary>
		/// Both collections always hold the same callbacks; Add and Remove update them together.
		/// </summary>
		private LinkedList<System.Action> delegates = new LinkedList<System.Action>();
		private Dictionary<System.Action, LinkedListNode<System.Action>> lookup = new Dictionary<System.Action, LinkedListNode<System.Action>>();

		public void Add (System.Action rhs) 
		{
			// Delegates compare equal when they target the same method on the same object, so
			// adding such a delegate twice keeps only the first; a null callback makes the
			// dictionary throw.
			if (lookup.ContainsKey(rhs)) 
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove (System.Action rhs) 
		{
			LinkedListNode<System.Action> node = null;
			// Removing a callback that was never added, or was already removed, does nothing.
			if (lookup.TryGetValue (rhs, out node)) 
			{
				lookup.Remove (rhs);
				delegates.Remove (node);
			}
		}
		public void Call () 
		{
			// Next is read after each call while the node is still listed, so a callback added
			// during Call is appended and invoked in the same pass.
			LinkedListNode<System.Action> next;
			for (LinkedListNode<System.Action> current = delegates.First; current != null; current = next) 
			{
				next = current.Next;
				current.Value();
				if (current.List != null)
					next = current.Next;
			}
		}
	}
	
	public class FastAction<A> 
	{
		private LinkedList<System.Action<A>> delegates = new LinkedList<System.Action<A>>();
		private Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>> lookup = new Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>>();

		/// <summary>
		/// Same scheme as the parameterless version, passing one argument to every callback.
		/// </summary>
		public void Add (System.Action<A> rhs) 
		{
            if (lookup.ContainsKey(rhs)) 
				return;

			lookup[rhs] = delegates.AddLast(rhs);
        }
		public void Remove (System.Action<A> rhs) 
		{
            LinkedListNode<System.Action<A>> node = null;
            if (lookup.TryGetValue (rhs, out node))
            {
                lookup.Remove (rhs);
                delegates.Remove (node);
            }
        }
        public void Call (A a) 
        {
            LinkedListNode<System.Action<A>> next;
            for (LinkedListNode<System.Action<A>> current = delegates.First; current != null; current = next) 
            {
                next = current.Next;
                current.Value(a);
                if (current.List != null)
                    next = current.Next;
            }
        }
    }
	
	/// <summary>
	/// Two-argument version with the same add, remove and ordering rules.
	/// </summary>
	public class FastAction<A, B> 
	{
		private LinkedList<System.Action<A, B>> delegates = new LinkedList<System.Action<A, B>>();
		private Dictionary<System.Action<A, B>, LinkedListNode<System.Action<A, B>>> lookup = new Dictionary<System.Action<A, B>, LinkedListNode<System.Action<A, B>>>();

		public void Add (System.Action<A, B> rhs) 
		{
			if (lookup.ContainsKey(rhs)) 
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
		public void Remove (System.Action<A, B> rhs) 
		{
			LinkedListNode<System.Action<A, B>> node = null;
			if (lookup.TryGetValue (rhs, out node))
            {
				lookup.Remove (rhs);
				delegates.Remove (node);
			}
		}
		public void Call (A a, B b) 
		{
			LinkedListNode<System.Action<A, B>> next;
			for (LinkedListNode<System.Action<A, B>> current = delegates.First; current != null; current = next) 
			{
				next = current.Next;
				current.Value(a, b);
				if (current.List != null)
					next = current.Next;
			}
		}
	}
	
	/// <summary>
	/// Three-argument version; its callbacks are separate from those held in the other FastAction
	/// classes.
	/// </summary>
	public class FastAction<A, B, C> 
	{
		private LinkedList<System.Action<A, B, C>> delegates = new LinkedList<System.Action<A, B, C>>();
        private Dictionary<System.Action<A, B, C>, LinkedListNode<System.Action<A, B, C>>> lookup = new Dictionary<System.Action<A, B, C>, LinkedListNode<System.Action<A, B, C>>>();

        public void Add (System.Action<A, B, C> rhs) 
		{
            if (lookup.ContainsKey(rhs)) 
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
        public void Remove (System.Action<A, B, C> rhs) 
		{
            LinkedListNode<System.Action<A, B, C>> node = null;
            if (lookup.TryGetValue (rhs, out node))
            {
                lookup.Remove (rhs);
                delegates.Remove (node);
            }
        }
        public void Call (A a, B b, C c) 
        {
            LinkedListNode<System.Action<A, B, C>> next;
            for (LinkedListNode<System.Action<A, B, C>> current = delegates.First; current != null; current = next) 
            {
                next = current.Next;
                current.Value(a, b, c);
                if (current.List != null)
                    next = current.Next;
            }
        }
    }
}
