/*
 * Holds InitData entries read from a .NET configuration section, keyed by each entry's Product
 * value, and lets callers look entries up by position or key, add, remove and clear them. The
 * framework builds entries through the CreateNewElement overrides while it parses the section's
 * add, remove and clear directives. The public members pass straight through to the
 * ConfigurationElementCollection base methods.
 */
using System.Configuration;
using System.Runtime.CompilerServices;

namespace ZenreNo.Configuration
{
    public class InitDataCollection : ConfigurationElementCollection
    {
        public InitData this[int index]
        {
            get
            {
                return BaseGet(index) as InitData;
            }
            set
            {
                // The existing entry is removed first, so the new value takes its place instead of
                // pushing it one position down.
                if (BaseGet(index) != null)
                {
                    base.BaseRemoveAt(index);
                }
                base.BaseAdd(index, value);
            }
        }

        public InitData this[string Name]
        {
            get
            {
                // If no entry has this key, BaseGet returns null and so does this indexer.
                return (InitData) BaseGet(Name);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new InitData();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Product is the key, so the name indexer and Remove(string) match on it.
            return ((InitData) element).Product;
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // This lets the section use add, remove and clear directives on entries.
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        protected override ConfigurationElement CreateNewElement(string productName)
        {
            return new InitData(productName);
        }

        public string AddElementName
        {
            get
            {
                return base.AddElementName;
            }
            set
            {
                base.AddElementName = value;
            }
        }

        public string ClearElementName
        {
            get
            {
                return base.ClearElementName;
            }
            set
            {
                base.ClearElementName = value;
            }
        }

        public string RemoveElementName
        {
            get
            {
                return base.RemoveElementName;
            }
        }

        public int Count
        {
            get
            {
                return base.Count;
            }
        }

        public int IndexOf(InitData product)
        {
            return BaseIndexOf(product);
        }

        public void Add(InitData product)
        {
            BaseAdd(product);
        }

        protected override void BaseAdd(ConfigurationElement element)
        {
            // Passing false means adding an entry whose Product key is already present does not
            // throw.
            BaseAdd(element, false);
        }

        public void Remove(InitData productLic)
        {
            // The removal happens only if this element is in the collection, and it then removes
            // by its Product key.
            if (BaseIndexOf(productLic) >= 0)
            {
                BaseRemove(productLic.Product);
            }
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Remove(string name)
        {
            BaseRemove(name);
        }

        public void Clear()
        {
            BaseClear();
        }
    }
}
