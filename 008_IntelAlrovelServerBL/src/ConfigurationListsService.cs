using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The configurations (versions) of an org: each a named list of modules for hubs or for clients, with the
   /// modules' properties. Devices are told of every change through the configuration cache.
   /// </summary>
   public class ConfigurationListsService
   {
      private readonly IDataAccess _dataAccess;

      public ConfigurationListsService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// The org's configurations with their modules, a page of them when page and limit are given.
      /// </summary>
      public PaginatedData<FullConfigurationsModel> RetrieveFullConfigurations(string orgId, string sort, bool? ascend, string query, int? page, int? limit)
      {
         var all = _dataAccess.GetFullVersions(orgId, HelperMethods.GetCurrentCultureString(), sort, ascend, query, page, limit);
         // A configuration without modules comes as one row without a module, which the data access reads as a blank module.
         all.ForEach(c => c.Modules.RemoveAll(m => m.ModuleId == ""));
         var records = page.HasValue && limit.HasValue ? all.Skip((page.Value - 1) * limit.Value).Take(limit.Value).ToList() : all;
         return new PaginatedData<FullConfigurationsModel> { TotalRecords = all.Count, Records = records };
      }

      public FullConfigurationsModel RetrieveFullConfigurationById(string orgId, string id)
      {
         var configuration = _dataAccess.GetFullVersion(orgId, HelperMethods.GetCurrentCultureString(), id);
         if (configuration.VersionId == null)
            throw new ApiException(ApiError.ConfigurationDoesNotExist);
         configuration.Modules.RemoveAll(m => m.ModuleId == "");
         return configuration;
      }

      /// <summary>
      /// False when a node still uses the configuration.
      /// </summary>
      public bool DeleteConfiguration(string orgId, string configurationId)
      {
         if (_dataAccess.GetVersionDetails(orgId, configurationId, HelperMethods.GetCurrentCultureString()).VersionId == null)
            throw new ApiException(ApiError.ConfigurationDoesNotExist);
         return _dataAccess.DeleteConfiguration(orgId, configurationId);
      }

      /// <summary>
      /// A new configuration with the given modules of the org; none is left when one of them is not the org's.
      /// </summary>
      public ConfigurationListsModel CreateConfigurationAndModules(string orgId, FullConfigurationsModel fullConfigurations)
      {
         var created = _dataAccess.PostVersionInsert(orgId, new ConfigurationsModel { VersionName = fullConfigurations.VersionName, IsHub = fullConfigurations.IsHub })
            .FirstOrDefault();
         if (created?.VersionId == null)
            throw new ApiException(ApiError.ConfigurationNotCreated);
         try
         {
            LinkModules(orgId, created.VersionId, fullConfigurations.Modules);
         }
         catch (ApiException)
         {
            _dataAccess.DeleteConfiguration(orgId, created.VersionId);
            throw;
         }
         return new ConfigurationListsModel { ConfigurationId = created.VersionId, ConfigurationName = created.VersionName, ConfigurationType = created.IsHub };
      }

      /// <summary>
      /// Renames the configuration (when a name is given) and replaces its modules; the custom property values of
      /// the modules it loses move to the same properties of the new modules.
      /// </summary>
      public bool AssignModulesToConfiguration(string orgId, string versionId, FullConfigurationsModel fullConfigurations)
      {
         if (!_dataAccess.PutVersionUpdate(orgId, new ConfigurationsModel { VersionId = versionId, VersionName = fullConfigurations?.VersionName }))
            throw new ApiException(ApiError.ConfigurationDoesNotExist);
         _dataAccess.MigrateAffectedCustomPropertiesByVersionUpdated(orgId, ModulesXml(fullConfigurations.Modules), versionId);
         LinkModules(orgId, versionId, fullConfigurations.Modules);
         return _dataAccess.UpdateConfigurationCache(orgId);
      }

      /// <summary>
      /// Which custom property values replacing the configuration's modules would affect.
      /// </summary>
      public PropertiesMigrationStatus GetStatusByAssignModulesToConfiguration(string orgId, string versionId, FullConfigurationsModel fullConfigurations)
      {
         return TreeChildrenService.Status(_dataAccess.GetAffectedCustomPropertiesByVersionUpdated(orgId, ModulesXml(fullConfigurations?.Modules), versionId,
            HelperMethods.GetCurrentCultureString()));
      }

      private void LinkModules(string orgId, string versionId, List<FullModuleModel> modules)
      {
         modules = modules ?? new List<FullModuleModel>();
         var linked = _dataAccess.PostModuleBulkAssignVersion(orgId, versionId, modules);
         if (modules.Any(m => linked.All(l => l.ModuleId != m.ModuleId)))
            throw new ApiException(ApiError.ModuleNotLinkedToConfiguration);
      }

      private static string ModulesXml(List<FullModuleModel> modules)
      {
         return new XElement("Modules", (modules ?? new List<FullModuleModel>()).Select(m => new XElement("Module", new XAttribute("module_id", m.ModuleId ?? ""))))
            .ToString(SaveOptions.DisableFormatting);
      }
   }
}
