using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdeRio.Core.Data.Abstraction
{
	/// <summary>
	/// Holds a collection of database entity field binding informations.
	/// </summary>
	public class DbEntityBindings : IList<DbEntityBinding>
	{
		/// <summary>
		/// Holds the collection contents.
		/// </summary>
		private IList<DbEntityBinding> bindings;

		/// <summary>
		/// Initializes a new instance of the <see cref="P:DbEntityBindings"/> class.
		/// </summary>
		/// <param name="tableName">The name of the databse table the entity binds to.</param>
		public DbEntityBindings(string tableName)
		{
			// The name is stored exactly as given; null or empty values are not rejected.
			this.TableName = tableName;
			// Each instance owns its own list, so bindings added to one collection never show up
			// in another.
			this.bindings = new List<DbEntityBinding>();
		}

		/// <summary>
		/// Gets or sets the name of the databse table the entity binds to.
		/// </summary>
		/// <value>
		/// The name of the databse table the entity binds to.
		/// </value>
		public string TableName { get; private set; }

		#region IList<DbEntityBinding> Members

		#region IList<DbEntityBinding> Members

		/// <summary>
		/// Gets or sets the <see cref="IxdeRio.Core.Data.Abstraction.DbEntityBinding"/> at the specified index.
		/// </summary>
		public DbEntityBinding this[int index]
		{
			// The inner list checks the index, so an index equal to Count throws here, although
			// Insert accepts it.
			get { return this.bindings[index]; }
			// Replaces the entry in place; the same binding may then appear more than once.
			set { this.bindings[index] = value; }
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1"/>.
		/// </summary>
		/// <param name="binding">The object to locate in the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
		/// <returns>
		/// The index of <paramref name="binding"/> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(DbEntityBinding binding)
		{
			// Matching uses EqualityComparer<DbEntityBinding>.Default, so two bindings with equal
			// fields match only if DbEntityBinding defines its own equality.
			return this.bindings.IndexOf(binding);
		}

		/// <summary>
		/// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="binding"/> should be inserted.</param>
		/// <param name="binding">The object to insert into the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is not a valid index in the
		///     <see cref="T:System.Collections.Generic.IList`1"/>.
		/// </exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.
		/// </exception>
		public void Insert(int index, DbEntityBinding binding)
		{
			// An index equal to Count is valid and appends the binding at the end.
			this.bindings.Insert(index, binding);
		}

		/// <summary>
		/// Removes the <see cref="T:System.Collections.Generic.IList`1"/> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="index"/> is not a valid index in the
		///     <see cref="T:System.Collections.Generic.IList`1"/>.
		/// </exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.
		/// </exception>
		public void RemoveAt(int index)
		{
			this.bindings.RemoveAt(index);
		}

		/// <summary>
		/// Adds an binding to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <param name="binding">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public void Add(DbEntityBinding binding)
		{
			// No null or duplicate check is made; adding the same binding twice counts it twice.
			this.bindings.Add(binding);
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public void Clear()
		{
			this.bindings.Clear();
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
		/// </summary>
		/// <param name="binding">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <returns>
		/// true if <paramref name="binding"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
		/// </returns>
		public bool Contains(DbEntityBinding binding)
		{
			return this.bindings.Contains(binding);
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="arrayIndex">Index of the array.</param>
		public void CopyTo(DbEntityBinding[] array, int arrayIndex)
		{
			// Throws if the array is too short to hold all bindings from arrayIndex on.
			this.bindings.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get { return this.bindings.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly
		{
			// Always false, so callers may add, remove and replace bindings freely.
			get { return false; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <param name="binding">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <returns>
		/// true if <paramref name="binding"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="binding"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public bool Remove(DbEntityBinding binding)
		{
			// Only the first matching occurrence is removed; any duplicates stay.
			return this.bindings.Remove(binding);
		}

		#endregion

		#region IEnumerable<DbEntityBinding> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<DbEntityBinding> GetEnumerator()
		{
			// Changing the collection while enumerating makes the next MoveNext throw
			// InvalidOperationException.
			return this.bindings.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
		/// </returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Delegates to the same inner list, so both enumerations return bindings in the same
			// order.
			return this.bindings.GetEnumerator();
		}

		#endregion

		#endregion
	}
}
