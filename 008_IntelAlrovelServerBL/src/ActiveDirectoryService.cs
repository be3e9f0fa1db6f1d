using System.Collections.Generic;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Browsing the directory (Active Directory) that the settings name: its domains, the org units under one, the
   /// groups whose names begin with a text, and whether every configured server answers.
   /// </summary>
   public class ActiveDirectoryService
   {
      private readonly IAdDataAccess _adDataAccess;
      private readonly IDataAccess _dataAccess;

      public ActiveDirectoryService(IAdDataAccess adDataAccess)
      {
         _adDataAccess = adDataAccess;
      }

      public ActiveDirectoryService(IAdDataAccess adDataAccess, IDataAccess dataAccess)
         : this(adDataAccess)
      {
         _dataAccess = dataAccess;
      }

      public IEnumerable<ActiveDirectoryNavTreeModel> GetOrgUnitsFromParent(string parentOu)
      {
         return _adDataAccess.GetOus(parentOu);
      }

      public IEnumerable<AdGroup> FindMatchingActiveDirectoryGroup(string group)
      {
         return _adDataAccess.FindGroup(group);
      }

      /// <summary>
      /// Throws unless the org exists and every configured server answers a query.
      /// </summary>
      public void TestConnection(string orgId)
      {
         if (!HelperMethods.ValidateOrgId(_dataAccess, orgId))
            throw new ApiException(ApiError.OrgNotFound);
         _adDataAccess.TestConnection();
      }

      public IEnumerable<AdDomain> GetAdDomains()
      {
         return _adDataAccess.GetAdDomains();
      }
   }
}
