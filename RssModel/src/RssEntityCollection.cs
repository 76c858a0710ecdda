using System;
using System.Collections;

namespace Rss.Model
{
	/// <summary>
	///		Strongly typed model of ArrayList. 
	/// </summary>
	public sealed class RssEntityCollection : ICollection
	{
		/// <summary>
		/// Throws if index is out of range. AddRange does not check element types, so a
		/// non-RssEntity added that way fails this cast.
		/// </summary>
		public RssEntity this[int index] { get { return (RssEntity)entityArray[index]; } }
		
		/// <summary>
		///		Clear out the collection.
		/// </summary>
		public void Clear()
		{
			entityArray.Clear();
		}

		public void CopyTo(Array a, int index)
		{
			entityArray.CopyTo(a, index);
		}

		public bool Contains(RssEntity entity)
		{
			// Contains, IndexOf and Remove match entities by Equals.
			return entityArray.Contains(entity);
		}

		public int Count { get { return entityArray.Count; } }

		/// <summary>
		/// Not synchronized, so callers sharing the collection across threads must lock on SyncRoot
		/// themselves.
		/// </summary>
		public object SyncRoot {  get { return this; } }

		public bool IsSynchronized { get { return false; } }

		/// <summary>
		///		Retrieve an enumerator into the entity array.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return entityArray.GetEnumerator();
		}
		
		/// <summary>
		///		Add an entity to the entity array.
		/// </summary>
		public void Add(RssEntity entity)
		{
			entityArray.Add(entity);
		}

		/// <summary>
		///		Wrap the AddRange in an interface.
		/// </summary>
		public void AddRange(ICollection c)
		{
			// Elements are copied without a type check; they must all be RssEntity for the indexer
			// and typed loops to work.
			entityArray.AddRange(c);
		}
		
		public int IndexOf(RssEntity entity)
		{
			return entityArray.IndexOf(entity);
		}
		
		/// <summary>
		///		Remove a given entity from the entity array, if present.
		/// </summary>
		public void Remove(RssEntity entity)
		{
			entityArray.Remove(entity);
		}

		/// 
		///		Sort the entities by title.
		/// 
		public void Sort()
		{
			// Order comes from the elements' IComparable; Sort throws if an entity does not
			// implement it.
			entityArray.Sort();
		}

		/// <summary>
		///		This is our core collection that we wrap.
		/// </summary>
		private ArrayList entityArray = new ArrayList();
	}

}
