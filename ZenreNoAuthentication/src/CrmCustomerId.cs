/*
 * Identifies a CRM record by entity type code, type name and GUID, and fetches the matching cached
 * dynamic entity by dispatching on the type code.
 */
using System;
using ZenreNo.CRMWrapper;
using System.Web.Security;

namespace ZenreNo.Authentication
{
   public class CrmCustomerId
   {
      /// <summary>
      /// Defaults (2, "contact") match the contact branch of GetDynUser, so a default-constructed
      /// id resolves as a contact with an empty GUID.
      /// </summary>
      private int _typeCode=2;
      private string _typeName="contact";
      private Guid _CrmId=Guid.Empty;

      public CrmCustomerId()
      {
      }

      public CrmCustomerId(int tpCde, Guid Id)
      {
         _typeCode=tpCde;
         // Reads the typeCode property after _typeCode is assigned, so the name comes from the new
         // code.
         _typeName=CRMUtil.TypeName(typeCode);
         _CrmId=Id;
      }

      public CrmCustomerId(string tpnm, Guid Id)
      {
         _typeName=tpnm;
         _typeCode=(int)CRMUtil.typeCode(tpnm);
         _CrmId=Id;
      }

      public int typeCode
      {
         get { return _typeCode; }
         set { _typeCode=value; }
      }

      public string typeName
      {
         get { return _typeName; }
         // Setters leave code and name independent; GetDynUser reads only typeCode.
         set { _typeName=value; }
      }

      public Guid CrmId
      {
         get { return _CrmId; }
         set { _CrmId=value; }
      }

      public DynEntity GetDynUser(CRMWrapperBase wrapper, ResetWrapperHandler fn)
      {
         DynEntity dyn=null;
         // Codes 1, 2, 4 and 8 map to account, contact, lead and systemuser; any other code
         // returns null.
         switch(typeCode)
         {
            case 1: dyn=DynEntity.GetFromCache<TELVELORDynAccount>("account", wrapper, fn, CrmId);break;
            case 2: dyn=DynEntity.GetFromCache<TELVELORDynContact>("contact", wrapper, fn, CrmId);break;
            case 4: dyn=DynEntity.GetFromCache<ADNDynLead>("lead", wrapper, fn, CrmId);break;
            case 8: dyn=DynEntity.GetFromCache<ADNDynSystemUser>("systemuser", wrapper, fn, CrmId);break;
         }
         return dyn;
      }

      public override string ToString()
      {
         return string.Format("CrmCustomerId typeCode: {0}, typeName: {1}, CrmId: {2}", typeCode, typeName, CrmId);
      }
   }
}
