/*
 * Holds DynEntity objects built from a business-entity collection behind IList<DynEntity>. The
 * constructor fetches entity metadata once and shares one descriptor collection and the given
 * column set with every entity it creates. The list operations delegate to an inner List, and a
 * custom enumerator walks it by index.
 */
using System;
using System.Collections.Generic;

namespace ZenreNo.CRMWrapper
{
  using System.ComponentModel;
  using System.Collections;

  public class BindableList :IList<DynEntity>
  {
    PropertyDescriptorCollection _columnDescriptors;

    /// <summary>
    /// Starts as true. Its only use is in the IsReadOnly property, which callers may overwrite.
    /// </summary>
    bool _IsReadOnly = true;

    // Use typed list for support of generic types
    List<DynEntity> _dynEntities = new List<DynEntity>();  

    /// <summary>
    /// Derives the entity name from the collection, then fetches metadata for that entity with its
    /// attributes, so the descriptors cover the attribute list. Each record is then wrapped in a
    /// DynEntity that shares those descriptors and s, in the order ExecForEachDynamicEntity visits
    /// them.
    /// </summary>
    public BindableList(CRMWrapperBase w, InternalBusinessEntityCollection BusinessEntities, InternalColumnSet s)
    {
      string entityName = w.Util.ExtractEntityName(BusinessEntities);

      EntityInternalMetadata meta = w.adminRetrieveEntityMetadata(entityName, EntityInternalItems.EntityOnly | EntityInternalItems.IncludeAttributes);
      this._columnDescriptors = w.StaticCreatePropertyDescriptorCollection(meta);

      // Création compléte
      w.Util.ExecForEachDynamicEntity(BusinessEntities,
                                      new DynamicEntityDelegate(bu =>
                                      {
                                        this._dynEntities.Add(new DynEntity(w, bu, this._columnDescriptors, s));
                                        return true;
                                      }
                                     ));

    }

    #region IList<DynEntity> Membres

    public DynEntity this[int index]
    {
      get
      {
        return this._dynEntities[index];
      }
      set
      {
        this._dynEntities[index] = value;
      }
    }

    public int IndexOf(DynEntity item)
    {
      return this._dynEntities.IndexOf(item);
    }

    public void Insert(int index, DynEntity item)
    {
      this._dynEntities.Insert(index, item);
    }

    #endregion


    #region ICollection<DynEntity> Membres

    public void Add(DynEntity item)
    {
      this._dynEntities.Add(item);
    }


    public bool Contains(DynEntity item)
    {
      return this._dynEntities.Contains(item);
    }

    public void CopyTo(DynEntity[] array, int arrayIndex)
    {
      this._dynEntities.CopyTo(array, arrayIndex);
    }

    #endregion

    #region IEnumerable<DynEntity> Membres


    public bool Remove(DynEntity item)
    {
      
      return this._dynEntities.Remove(item);
    }
    class BindableListEnumerator : IEnumerator<DynEntity>
    {
      BindableList _entityList;
      /// <summary>
      /// -1 means "before the first item"; MoveNext must be called before Current.
      /// </summary>
      int _index = -1;

      internal BindableListEnumerator(BindableList entityList)
      {
        _entityList = entityList;
      }

      public void Dispose()
      {
      }

      /// <summary>
      /// Reads the live count on each call. For two items: index -1 becomes 0 (true), 0 becomes 1
      /// (true), then 1 + 1 &gt;= 2 gives false and the index stays 1.
      /// </summary>
      public bool MoveNext()
      {
        if (_entityList._dynEntities.Count == 0 || ((_index + 1) >= _entityList._dynEntities.Count))
          return false;

        _index++;
        return true;
      }

      public void Reset()
      {
        _index = -1;
      }

      /// <summary>
      /// Throws CRMWrapperException before the first MoveNext. It maps an index that has gone past
      /// the end, for example after items were removed, to InvalidOperationException.
      /// </summary>
      object IEnumerator.Current
      {
        get
        {
          if (_index < 0)
          {
            throw new CRMWrapperException("CRMBindable: Current not set");
          }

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
      /// Indexes directly with no check, so an out-of-range index surfaces as the inner list's
      /// ArgumentOutOfRangeException.
      /// </summary>
      public DynEntity Current
      {
        get
        {
          return _entityList[_index];
        }
      }
    }
    #endregion
    #region IEnumerable<DynEntity> Membres

    IEnumerator<DynEntity> IEnumerable<DynEntity>.GetEnumerator()
    {
      return new BindableListEnumerator(this);
    }
    #endregion

    #region IEnumerable Membres

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new BindableListEnumerator(this);
    }

    #endregion

    #region IList<DynEntity> Membres


    public void RemoveAt(int index)
    {
      this._dynEntities.RemoveAt(index);
    }
    #endregion

    public void Clear()
    {
      _dynEntities.Clear();
    }
    #region ICollection<DynEntity> Membres


    public int Count
    {
      get { return _dynEntities.Count; }
    }

    public bool IsReadOnly
    {
      get { return _IsReadOnly; }
      set { _IsReadOnly = value; }
    }

    #endregion
  }
}
