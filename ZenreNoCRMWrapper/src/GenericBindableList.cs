/*
 * Turns a CRM business entity collection into a list of typed DynEntity objects that a data grid
 * can bind to. The constructor wraps each dynamic entity in a T. All the entities share one
 * metadata object taken from a lazily created EntityConfig. Each entity also passes its property
 * descriptor collection on to the next entity it builds. The IList members delegate to an inner
 * List, and a nested enumerator walks that list by index.
 */
using System;
using System.Collections.Generic;
using ZenreNo.CRMWrapper.CRM4ADDisco;
using ZenreNo.CRMWrapper.CRM4Server;
using ZenreNo.CRMWrapper.Authentication;
using System.Collections;
using System.ComponentModel;
using System.Web;

using System.Security.Principal;
using System.Web.Configuration;
using ZenreNo.Settings;
using System.Globalization;

using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Bindable entity list, we need this class in order to fill dataGridView columns automatically
    /// the attribute name and label information will be retrieved automatically from CRM and inserted in columnDescriptors
    /// </summary>
    public class GenericBindableList<T> : IList<T> where T : DynEntity
    {
        public CRMWrapperBase wrapper { get { return _wrapper; } }

        public string entityName { get { return _entityName; } }

        private CRMWrapperBase _wrapper;
        private EntityConfig _TConfig;
        /// <summary>
        /// Created on first access from the wrapper and the entity name. The constructor reads it
        /// for each entity, so every entity gets the same entityMetaData instance.
        /// </summary>
        public EntityConfig TConfig
        {
            get
            {
                if (_TConfig == null)
                {
                    _TConfig = new EntityConfig(wrapper, entityName);
                    if (CRMTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "GenericBindableList<T> TConfig created vflag: {0},isAdmin: {1}, DisplayMask: [{2}] ", 
                            _TConfig.entityFlags, true, _TConfig.DisplayMask),
                            CRMTraceSwitch.Sw.Info);
                }
                return _TConfig;
            }
        }

        private List<T> _dynEntities = new List<T>(); 		/// our list of DynEntities
        /// <summary>
        /// Starts as true and can be changed through the setter. No member that changes the list
        /// checks this flag; it is only reported to callers.
        /// </summary>
        private bool _IsReadOnly = true;
        private string _entityName = string.Empty;

        /// <summary>
        /// default Ctor for a GenericBindableList
        /// </summary>
        /// <param name="crmEntities"></param>        
        public GenericBindableList(CRMWrapperBase w, InternalBusinessEntityCollection crmEntities)
        {
            // The entity name is read before any entity is built, because TConfig needs it when
            // the first entity asks for metadata.
            _entityName = w.Util.ExtractEntityName(crmEntities);
            _wrapper = w;

            #region Build PropertyDescriptorCollection, all the named properties in this list of entities will be the list of columns
            // Starts as null, so the first T is built without descriptors. Each later T receives
            // the collection left by the entity before it, which lets all entities share column
            // definitions. T needs a public constructor that accepts the wrapper, the dynamic
            // entity, a descriptor collection and one more argument, which is passed as null. If
            // no such constructor exists, CreateInstance throws.
            PropertyDescriptorCollection _columnDescriptors = null;
            /// Loop over DynamicEntities in the InternalBusinessEntityCollection
            w.Util.ExecForEachDynamicEntity(crmEntities,
                delegate(InternalDynamicEntity bu)
                {                    
                    /// Build DynEntity 
                    T e = (T)System.Activator.CreateInstance(typeof(T),
                                                                            new object[]{
                                                                            w,
                                                                            bu,
                                                                            _columnDescriptors,
                                                                            null});
                    // Metadata is assigned before PropertyDescriptorCollection is read, so the
                    // descriptors handed to the next entity can reflect the CRM attribute
                    // metadata.
                    e.EntityMData = TConfig.entityMetaData;
                    /// Get PropertyDescriptorCollection either dynamically generated or refreshed by EntityMData
                    _columnDescriptors = e.PropertyDescriptorCollection;
                    
                    /// Add it to the list
                    _dynEntities.Add(e);
                    // Returns true after each entity has been added to the list.
                    return true;
                });
            #endregion
        }

        #region IList<T> Members

        /// <summary>
        /// Reads and writes the inner list directly, so an index outside 0 to Count-1 raises the
        /// List's ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index]
        {
            get { return _dynEntities[index]; }
            set { _dynEntities[index] = value; }
        }

        public int IndexOf(T item)
        {
            return _dynEntities.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            _dynEntities.Insert(index, item);
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            _dynEntities.Add(item);
        }

        public bool Contains(T item)
        {
            return _dynEntities.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _dynEntities.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            return _dynEntities.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Enumerates the live inner list. There is no version check, so changes made while
            // enumerating are not detected.
            return new GenericBindableListEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new GenericBindableListEnumerator(this);
        }

        #endregion

        #region IList<T> Members
        public void RemoveAt(int index)
        {
            _dynEntities.RemoveAt(index);
        }

        #endregion

        #region ICollection<T> Members
        public void Clear()
        {
            _dynEntities.Clear();
        }

        public int Count
        {
            get { return _dynEntities.Count; }
        }

        public bool IsReadOnly
        {
            get
            { return _IsReadOnly; }
            set
            { _IsReadOnly = value; }
        }
        #endregion	//to allow datagridview to add rows we have to change this..

        #region Enumerator class
        /// <summary>
        /// Walks the owning list by index, starting before the first item. For three items,
        /// MoveNext returns true at indexes 0, 1 and 2. At index 2 it returns false, because 2 + 1
        /// &gt;= 3.
        /// </summary>
        private class GenericBindableListEnumerator : IEnumerator<T>
        {
            private GenericBindableList<T> _entityList;
            private int _index = -1;

            internal GenericBindableListEnumerator(GenericBindableList<T> entityList)
            {
                _entityList = entityList;
            }

            #region IDisposable Members

            public void Dispose()
            {
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    // Before the first MoveNext, or after Reset, this raises CRMWrapperException.
                    // An index that has gone out of range because items were removed raises
                    // InvalidOperationException instead.
                    if (_index < 0) throw new CRMWrapperException("CRMBindable: Current not set");
                    try
                    {
                        return _entityList[_index];
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            /// <summary>
            /// Unlike the non-generic Current, this reads the list directly. Before MoveNext the
            /// index is -1, so the list indexer throws ArgumentOutOfRangeException.
            /// </summary>
            public T Current
            {
                get
                {
                    return _entityList[_index];
                }
            }

#endregion

            /// <summary>
            /// Once the last index is reached the index stops advancing, so repeated calls keep
            /// returning false. An empty list returns false at once.
            /// </summary>
            public bool MoveNext()
            {
                if (_entityList._dynEntities.Count == 0 || _index + 1 >= _entityList._dynEntities.Count)
                {
                    return false;
                }
                _index++;
                return true;
            }

            /// <summary>
            /// Puts the index back before the first item, so the next MoveNext starts again from
            /// index 0.
            /// </summary>
            public void Reset()
            {
                _index = -1;
            }
        }
        #endregion
    }
}
