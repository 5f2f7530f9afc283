/*
 * Declares an abstract metadata service: checking whether an entity exists, and retrieving
 * metadata for one entity, one attribute or the whole set, with EntityInternalItems narrowing the
 * entity and whole retrievals.
 */
namespace ZenreNo.CRMWrapper
{
    public abstract class CrmMetadataWebService
    {
        #region Custom methods
        public abstract bool ExistEntityMetadata(string entityName);
        public abstract EntityInternalMetadata RetrieveEntityMetadata(string entityName, EntityInternalItems f);
        public abstract InternalMetadata RetrieveMetadata(EntityInternalItems f);
        public abstract InternalAttributeMetadata RetrieveAttributeMetadata(string entityName, string attributeName);
        #endregion
    }
}
