using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Installs a core manifest (BSON, 012's format): the core module, then each module manifest it holds, with their
   /// settings as properties and their names, descriptions, units and options as texts.
   /// </summary>
   public class ManifestsService
   {
      private readonly IDataAccess _dataAccess;

      public ManifestsService(IDataAccess dataAccess)
      {
         _dataAccess = dataAccess;
      }

      /// <summary>
      /// Installs for the org, or as default modules (the default list that new orgs start from) when isDefault is set.
      /// skipApproval marks the modules approved. Returns the installed modules, the core first.
      /// </summary>
      public List<ModulesModel> InstallManifest(string orgId, byte[] data, bool skipApproval, bool isDefault)
      {
         AlrovelCoreManifest core;
         try
         {
            core = new BsonManifestSerializer().DeserializeAlrovelCoreManifest(new MemoryStream(data));
         }
         catch (Exception)
         {
            throw new ApiException(ApiError.InvalidCoreManifest);
         }
         if (isDefault && _dataAccess.GetDefaultModuleDetails(core.Id, core.Version.ToString()).Count > 0)
            throw new ApiException(ApiError.ModuleAlreadyExist);

         var manifestId = SecureIdentifier.CreateSecureGuid().ToString();
         var installed = new List<ModulesModel>
         {
            Install(orgId, manifestId, skipApproval, isDefault, core.Id, core.Version, null, true, false, core.EntryPoint, null,
               core.Name, core.Description, core.Settings, data)
         };
         foreach (var module in core.ModuleManifests ?? Enumerable.Empty<ModuleManifest>())
            installed.Add(Install(orgId, manifestId, skipApproval, isDefault, module.ModuleId, module.ModuleVersion, module.MinimumAlrovelVersion,
               false, module.Owner == AlrovelModuleOwner.Client, module.EntryPoint, module.ModuleType.ToString(), module.Name, module.Description, module.Settings,
               new BsonManifestSerializer().SerializeModuleManifest(module)));
         if (isDefault)
            _dataAccess.UpdateDefaultModulesList(installed);
         return installed;
      }

      private ModulesModel Install(string orgId, string manifestId, bool approved, bool isDefault, Guid id, Version version, Version minVersion,
         bool isCore, bool isClient, string entryPoint, string type, MultiLanguageString name, MultiLanguageString description,
         IEnumerable<ConfigurationSetting> settings, byte[] package)
      {
         version = version ?? new Version();
         minVersion = minVersion ?? new Version();
         var moduleId = SecureIdentifier.CreateSecureGuid().ToString();
         string hash;
         using (var sha = SHA256.Create())
            hash = BitConverter.ToString(sha.ComputeHash(package));
         var module = _dataAccess.PostModuleInsert(orgId, new ModulesModel
         {
            ModuleId = moduleId,
            Hash = hash,
            AlrovelModuleId = id.ToString(),
            Version = version.ToString(),
            IsCore = isCore,
            IsClientModule = isClient,
            EntryPoint = entryPoint,
            Type = type,
            Approved = approved,
            MinVersionMajor = minVersion.Major,
            MinVersionMinor = minVersion.Minor,
            MinVersionBuild = Math.Max(minVersion.Build, 0),
            MinVersionRevision = Math.Max(minVersion.Revision, 0),
            ModuleVersionMajor = version.Major,
            ModuleVersionMinor = version.Minor,
            ModuleVersionBuild = Math.Max(version.Build, 0),
            ModuleVersionRevision = Math.Max(version.Revision, 0)
         }, null, $"manifests/{moduleId}", manifestId, isDefault).Single();
         Directory.CreateDirectory(Path.GetDirectoryName(PackagePath(moduleId)));
         File.WriteAllBytes(PackagePath(moduleId), package);

         Strings(name, s => _dataAccess.PostModuleString(orgId, module.ModuleId, s, "name", isDefault));
         Strings(description, s => _dataAccess.PostModuleString(orgId, module.ModuleId, s, "description", isDefault));
         foreach (var setting in settings ?? Enumerable.Empty<ConfigurationSetting>())
         {
            var property = _dataAccess.PostModulePropertyInsert(orgId, new PropertiesModel
            {
               ModuleId = module.ModuleId,
               Version = module.Version,
               PropertyKeyName = setting.KeyName,
               PropertyDefaultValue = setting.DefaultValue,
               DataTypeId = (int)setting.Type,
               PropertyRegex = setting.Regex,
               PropertyAllowEmpty = setting.AllowEmpty,
               CredentialsModuleId = setting.CredentialsModuleId
            }, manifestId, isDefault).Single();
            Strings(setting.Name, s => _dataAccess.PostModulePropertyString(property, s, "name", null, isDefault));
            Strings(setting.Description, s => _dataAccess.PostModulePropertyString(property, s, "description", null, isDefault));
            Strings(setting.UnitType, s => _dataAccess.PostModulePropertyString(property, s, "unit", null, isDefault));
            foreach (var option in setting.SelectOptions ?? Enumerable.Empty<TypeValue>())
               Strings(option.Name, s => _dataAccess.PostModulePropertyString(property, s, "option", option.Index, isDefault));
         }
         return module;
      }

      /// <summary>
      /// The package that devices download at a module's manifest URL: the installed core manifest, or the module's
      /// own manifest, kept in the server's Manifests folder under the module's id.
      /// </summary>
      public static byte[] GetPackage(string moduleId)
      {
         var path = Guid.TryParse(moduleId, out var id) ? PackagePath(id.ToString()) : null;
         if (path == null || !File.Exists(path))
            throw new ApiException(ApiError.ManifestFileNotFound);
         return File.ReadAllBytes(path);
      }

      private static string PackagePath(string moduleId) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manifests", moduleId + ".bson");

      private static void Strings(MultiLanguageString text, Action<LocalizedString> post)
      {
         foreach (var localized in text?.Strings ?? Enumerable.Empty<LocalizedString>())
            post(localized);
      }
   }
}
