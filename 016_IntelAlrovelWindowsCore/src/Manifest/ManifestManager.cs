/*
 * Turns module or core assemblies on disk into serialized manifests that carry the bytes of every
 * listed file, and turns such manifests back into files under an output directory. On the
 * generation side, the assembly is loaded by reflection and the first matching type is
 * instantiated. Its manifest is taken, every target path is checked against the assembly's
 * directory, and the bytes of each listed source file are read into the manifest objects.
 * EntryPoint is then reduced to the assembly's file name and the manifest is serialized through
 * IManifestSerializer. On the extraction side, a stream is deserialized and each file's bytes are
 * written below the output path, with every written path recorded in _filesToRollBack. If anything
 * throws, the recorded files are deleted and the output directory is removed when the call created
 * it, and the list is emptied at the end of every extraction call.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Extensions;
using Intel.Alrovel.Server.Manifest.Serializer;

namespace Intel.Alrovel.Windows.Core.Manifest
{
    /// <summary>
    /// Manifest manager, includes the API to create binaries from a defined manifest, and to create a manifest from a set of binaries
    /// </summary>
    public class ManifestManager
    {
        /// <summary>
        /// Paths written by the extraction call in progress, in write order; GenerateFiles and
        /// GenerateFilesForInstallers add to it, RollbackBinariesGeneration deletes from it, and
        /// each call's finally block clears it so files from a finished call are not deleted by a
        /// later failure.
        /// </summary>
        private readonly Collection<string> _filesToRollBack;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ManifestManager" /> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public ManifestManager(IManifestSerializer manifestSerializer)
        {
            _filesToRollBack = new Collection<string>();
            // The serializer is required here, since every generate and extract method goes
            // through it.
            ManifestSerializer = manifestSerializer ?? throw new ArgumentNullException(nameof(manifestSerializer));
        }

        /// <summary>
        ///     Gets or sets the manifest serializer.
        /// </summary>
        /// <value>
        ///     The manifest serializer.
        /// </value>
        public IManifestSerializer ManifestSerializer { get; set; }

        /// <summary>
        ///     Generates the manifest for a module
        /// </summary>
        public byte[] GenerateModuleManifestFromBinaries(string sourcePath)
        {
            // Throws FileNotFoundException when the assembly has no non-abstract ModuleBase type.
            var moduleBase = GetModuleBase(sourcePath);
            var manifest = moduleBase.ModuleManifest;
            // Relative SourcePath and TargetPath entries are resolved against the assembly's
            // folder, e.g. sourcePath C:\build\Mod.dll gives C:\build.
            var sourceDirectory = Path.GetDirectoryName(sourcePath);

            // Target paths are checked before any file is read, so a manifest with a bad target
            // path fails without touching the disk.
            ValidateTargetPathsInModuleManifest(manifest, sourceDirectory);
            // Bytes are stored into the manifest's own file objects in place, so the serialized
            // result embeds every Windows, Android, Chrome, OsX and Ios file and every installer.
            ReadFilesInOsSet(manifest.Files, sourceDirectory);
            ReadFilesInInstallers(manifest.Installers, sourceDirectory);
            // Only the file name is kept, e.g. C:\build\Mod.dll becomes Mod.dll, so the serialized
            // manifest does not carry the build folder.
            manifest.EntryPoint = Path.GetFileName(sourcePath);

            var manifestContentData = ManifestSerializer.SerializeModuleManifest(moduleBase.ModuleManifest);

            return manifestContentData;
        }

        /// <summary>
        ///     Generates the  XML for a wix installer from a module manifest
        /// </summary>
        public XmlDocument GenerateWixVariablesFromBinaries(string sourcePath)
        {
            // Produces a declaration followed by an Include root holding four define instructions,
            // e.g. <?define productVersion="1.2.3"?>, with each value inserted into the quotes as
            // given.
            var moduleBase = GetModuleBase(sourcePath);

            var xmlDoc = new XmlDocument();
            // An empty standalone argument leaves the standalone attribute out of the declaration.
            var dec = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
            xmlDoc.AppendChild(dec);
            var elementNode = xmlDoc.CreateElement("Include");

            var versionNode = xmlDoc.CreateProcessingInstruction("define",
                "productVersion=\"" + moduleBase.ModuleManifest.ModuleVersion + "\"");
            var nameNode = xmlDoc.CreateProcessingInstruction("define",
                "productName=\"" + moduleBase.ModuleInfo.Name + "\"");
            var idNode = xmlDoc.CreateProcessingInstruction("define",
                "productId=\"" + moduleBase.ModuleManifest.ModuleId + "\"");
            var manufacturerNode = xmlDoc.CreateProcessingInstruction("define",
                "productManufacturer=\"" + moduleBase.ModuleInfo.Vendor + "\"");

            elementNode.AppendChild(versionNode);
            elementNode.AppendChild(nameNode);
            elementNode.AppendChild(idNode);
            elementNode.AppendChild(manufacturerNode);

            // Appended after the declaration, so Include becomes the document's root element.
            xmlDoc.AppendChild(elementNode);
            return xmlDoc;
        }

        /// <summary>
        ///     Generates the manifest for the core, which will include all the manifests for the modules
        /// </summary>
        public byte[] GenerateCoreManifestFromBinaries(string sourcePath)
        {
            if (sourcePath == null) throw new ArgumentNullException(nameof(sourcePath));

            // Takes the first type in the assembly that is assignable to IAlrovelCore and creates
            // it with its parameterless constructor.
            var alrovelCore = LoadUnitecore(sourcePath);
            if (alrovelCore == null)
            {
                throw new FileNotFoundException("Alrovel core manifest implementation not found. File " + sourcePath);
            }

            var manifest = alrovelCore.CoreManifest;
            // The core's own manifest must name an entry point even though it is replaced at the
            // end of this method.
            if (string.IsNullOrEmpty(manifest.EntryPoint))
                throw new ArgumentNullException(manifest.EntryPoint,
                    "Missing required property: manifest.EntryPoint}");

            var sourceDirectory = Path.GetDirectoryName(sourcePath);

            // Client files, hub files and every module manifest's files and installers are all
            // checked against the core assembly's folder.
            ValidateTargetPathsInCoreManifest(manifest, sourceDirectory);
            ReadFilesInOsSet(manifest.HubFiles, sourceDirectory);
            ReadFilesInOsSet(manifest.ClientFiles, sourceDirectory);

            // Module files are read from the same folder as the core files, not from per-module
            // subfolders.
            if (manifest.ModuleManifests != null)
            {
                foreach (var moduleManifest in manifest.ModuleManifests)
                {
                    ReadFilesInOsSet(moduleManifest.Files, sourceDirectory);
                    ReadFilesInInstallers(moduleManifest.Installers, sourceDirectory);
                }
            }

            // As for modules, only the file name of the core assembly is kept, e.g. Core.exe.
            manifest.EntryPoint = Path.GetFileName(sourcePath);
            var manifestContentData = ManifestSerializer.SerializeAlrovelCoreManifest(manifest);

            return manifestContentData;
        }

        /// <summary>
        ///     Generates the binaries for the core, which will include the binaries associated to the module manifests
        /// </summary>
        public void GenerateBinariesFromCoreManifest(Stream manifest, string outputPath)
        {
            if (outputPath == null) throw new ArgumentNullException(nameof(outputPath));
            if (manifest == null) throw new ArgumentNullException(nameof(manifest));
            // Taken before anything is written, so the catch block can tell whether the output
            // directory existed before this call.
            var existingPath = Directory.Exists(outputPath);

            try
            {
                // Deserialization runs inside the try block, so a malformed stream also goes
                // through rollback and comes out as InvalidOperationException.
                var coreManifest = ManifestSerializer.DeserializeAlrovelCoreManifest(manifest);
                if (string.IsNullOrEmpty(coreManifest.EntryPoint))
                    throw new ArgumentNullException(coreManifest.EntryPoint,
                        "At GenerateBinariesFromCoreManifest, missing required property manifest.EntryPoint");

                // Client files are written before hub files; if both name the same TargetPath,
                // File.WriteAllBytes lets the hub file overwrite the client file.
                GenerateFilesForOsSet(coreManifest.ClientFiles, outputPath);
                GenerateFilesForOsSet(coreManifest.HubFiles, outputPath);

                if (coreManifest.ModuleManifests != null)
                {
                    foreach (var module in coreManifest.ModuleManifests)
                    {
                        if (string.IsNullOrEmpty(module.EntryPoint))
                            throw new ArgumentNullException(coreManifest.EntryPoint,
                                "At GenerateBinariesFromCoreManifest, missing required property moduleManifest.EntryPoint.ModuleManifest Name: " +
                                module.Name?.Get());

                        // Each module gets its own folder, e.g. outputPath C:\out, ModuleType
                        // Device and name Camera give C:\out\DeviceModules\Camera.
                        var modulePath = outputPath + "\\" + module.ModuleType + "Modules\\" + module.Name.Get();
                        // The module name comes from the stream, so the combined folder is checked
                        // with IsSubPathOf before any of that module's files are written.
                        if (!modulePath.IsSubPathOf(outputPath))
                        {
                            throw new InvalidOperationException("Error. " + modulePath + " is not a sub directory of " + outputPath);
                        }

                        GenerateFilesForOsSet(module.Files, modulePath);
                        GenerateFilesForInstallers(module.Installers, modulePath);
                    }
                }
            }
            catch (Exception ex)
            {
                RollbackBinariesGeneration();
                if (!existingPath && Directory.Exists(outputPath))
                {
                    // Deleted recursively, since rollback deletes files only, not folders, and
                    // created subdirectories may remain.
                    Directory.Delete(outputPath, true);
                }

                // The original exception is kept as the inner exception, and its message is
                // repeated in the new one.
                throw new InvalidOperationException(
                    "At GenerateBinariesFromCoreManifest, " + ex.Message + " - Rollback finished for binaries generation", ex);
            }
            finally
            {
                // Runs on success too, so files written by a successful call stay on disk and are
                // no longer tracked.
                _filesToRollBack.Clear();
            }
        }

        /// <summary>
        /// Writes the files and installers of a single module directly into outputPath, with no
        /// ModuleType or name subfolder, using the same rollback and cleanup as the core variant.
        /// </summary>
        public void GenerateBinariesFromModuleManifest(Stream manifest, string outputPath)
        {
            if (outputPath == null) throw new ArgumentNullException(nameof(outputPath));
            if (manifest == null) throw new ArgumentNullException(nameof(manifest));
            var existingPath = Directory.Exists(outputPath);

            try
            {
                var moduleManifest = ManifestSerializer.DeserializeModuleManifest(manifest);
                if (string.IsNullOrEmpty(moduleManifest.EntryPoint))
                    throw new ArgumentNullException(moduleManifest.EntryPoint,
                        "At GenerateBinariesFromModuleManifest, missing required property manifest.EntryPoint");

                GenerateFilesForOsSet(moduleManifest.Files, outputPath);
                GenerateFilesForInstallers(moduleManifest.Installers, outputPath);
            }
            catch (Exception ex)
            {
                // Recorded files are removed first; the folder delete below then clears anything
                // left, including created subdirectories.
                RollbackBinariesGeneration();
                if (!existingPath && Directory.Exists(outputPath))
                {
                    Directory.Delete(outputPath, true);
                }

                throw new InvalidOperationException(
                    "At GenerateBinariesFromModuleManifest, " +
                    ex.Message + ". Rollback finished for binaries generation", ex);
            }
            finally
            {
                _filesToRollBack.Clear();
            }
        }

        private void ValidateTargetPathsInCoreManifest(AlrovelCoreManifest manifest, string sourcePath)
        {
            ValidateTargetPathsInManifestOsSet(manifest.ClientFiles, sourcePath);
            ValidateTargetPathsInManifestOsSet(manifest.HubFiles, sourcePath);

            if (manifest.ModuleManifests == null)
                return;
            foreach (var module in manifest.ModuleManifests)
            {
                ValidateTargetPathsInModuleManifest(module, sourcePath);
            }
        }

        /// <summary>
        /// Each of the five OS lists is checked only when it is non-null; an empty list checks
        /// nothing.
        /// </summary>
        private void ValidateTargetPathsInManifestOsSet(ManifestOsSet set, string sourcePath)
        {
            if (set.Windows != null)
            {
                foreach (var manifestFile in set.Windows)
                {
                    CheckTargetPathForFile(manifestFile, sourcePath);
                }
            }

            if (set.Android != null)
            {
                foreach (var manifestFile in set.Android)
                {
                    CheckTargetPathForFile(manifestFile, sourcePath);
                }
            }

            if (set.Chrome != null)
            {
                foreach (var manifestFile in set.Chrome)
                {
                    CheckTargetPathForFile(manifestFile, sourcePath);
                }
            }

            if (set.Ios != null)
            {
                foreach (var manifestFile in set.Ios)
                {
                    CheckTargetPathForFile(manifestFile, sourcePath);
                }
            }

            if (set.OsX != null)
            {
                foreach (var manifestFile in set.OsX)
                {
                    CheckTargetPathForFile(manifestFile, sourcePath);
                }
            }
        }

        /// <summary>
        /// Only the directory part of the combined path is tested, e.g. sourcePath C:\build and
        /// TargetPath bin\a.dll test C:\build\bin; a rooted TargetPath makes Path.Combine ignore
        /// sourcePath, so it is tested as given.
        /// </summary>
        private void CheckTargetPathForFile(ManifestFile file, string sourcePath)
        {
            var fullFilePath = Path.Combine(sourcePath, file.TargetPath);
            var fullFilePathDirectory = Path.GetDirectoryName(fullFilePath);

            if (!fullFilePathDirectory.IsSubPathOf(sourcePath))
                throw new InvalidOperationException("Error. " + file.TargetPath + " is not a sub directory of " + sourcePath);
        }

        /// <summary>
        /// Same test as CheckTargetPathForFile, applied to an installer's TargetPath.
        /// </summary>
        private void CheckTargetPathForInstallerFile(ManifestInstaller installer, string sourcePath)
        {
            var fullFilePathDirectory =
                Path.GetDirectoryName(Path.Combine(sourcePath, installer.TargetPath));
            if (!fullFilePathDirectory.IsSubPathOf(sourcePath))
                throw new InvalidOperationException("Error. " + installer.TargetPath + " is not a sub directory of " + sourcePath);
        }

        /// <summary>
        /// A module's files and installers are checked against the same source folder.
        /// </summary>
        private void ValidateTargetPathsInModuleManifest(ModuleManifest moduleManifest, string sourcePath)
        {
            ValidateTargetPathsInManifestOsSet(moduleManifest.Files, sourcePath);
            ValidateTargetPathsInInstallerFiles(moduleManifest.Installers, sourcePath);
        }

        private void ValidateTargetPathsInInstallerFiles(Collection<ManifestInstaller> installers, string sourcePath)
        {
            if (installers == null)
                return;
            foreach (var installer in installers)
            {
                CheckTargetPathForInstallerFile(installer, sourcePath);
            }
        }

        private ModuleBase GetModuleBase(string sourcePath)
        {
            // Both module-based public methods reach this check before any reflection or file
            // access.
            if (sourcePath == null) throw new ArgumentNullException(nameof(sourcePath));

            var module = LoadAlrovelModule(sourcePath);
            if (module == null)
            {
                throw new FileNotFoundException("Alrovel module manifest implementation not found. File " + sourcePath);
            }
            return module;
        }

        /// <summary>
        /// File.ReadAllBytes throws when a source file is missing, which aborts generation; nothing
        /// has been written to disk at that point, so nothing needs undoing.
        /// </summary>
        private void ReadFilesInOsSet(ManifestOsSet osSet, string sourcePath)
        {
            if (osSet.Windows != null)
            {
                foreach (var file in osSet.Windows)
                {
                    file.FileBytes = File.ReadAllBytes(Path.Combine(sourcePath, file.SourcePath));
                }
            }

            if (osSet.Android != null)
            {
                foreach (var file in osSet.Android)
                {
                    file.FileBytes = File.ReadAllBytes(Path.Combine(sourcePath, file.SourcePath));
                }
            }

            if (osSet.Chrome != null)
            {
                foreach (var file in osSet.Chrome)
                {
                    file.FileBytes = File.ReadAllBytes(Path.Combine(sourcePath, file.SourcePath));
                }
            }

            if (osSet.OsX != null)
            {
                foreach (var file in osSet.OsX)
                {
                    file.FileBytes = File.ReadAllBytes(Path.Combine(sourcePath, file.SourcePath));
                }
            }

            if (osSet.Ios != null)
            {
                foreach (var file in osSet.Ios)
                {
                    file.FileBytes = File.ReadAllBytes(Path.Combine(sourcePath, file.SourcePath));
                }
            }
        }

        /// <summary>
        /// A null installer list is allowed and reads nothing; each installer's bytes come from
        /// SourcePath, resolved against the source folder.
        /// </summary>
        private void ReadFilesInInstallers(Collection<ManifestInstaller> installers, string sourcePath)
        {
            if (installers == null)
                return;
            foreach (var file in installers)
            {
                file.InstallerBytes = File.ReadAllBytes(Path.Combine(sourcePath, file.SourcePath));
            }
        }

        /// <summary>
        /// Only files that still exist are deleted, so a path recorded twice or already removed
        /// causes no error.
        /// </summary>
        private void RollbackBinariesGeneration()
        {
            if (_filesToRollBack == null)
                return;
            foreach (var file in _filesToRollBack)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Mirrors GenerateFiles for installers, writing InstallerBytes instead of FileBytes and
        /// recording each path for rollback.
        /// </summary>
        private void GenerateFilesForInstallers(Collection<ManifestInstaller> installers, string outputPath)
        {
            if (installers != null)
            {
                foreach (var file in installers)
                {
                    var combinedPath = Path.Combine(outputPath, file.TargetPath);
                    // Path.GetDirectoryName returns null when the combined path is a root, and
                    // such an entry is skipped without writing anything.
                    var directoryInfo = Path.GetDirectoryName(combinedPath);

                    if (directoryInfo != null)
                    {
                        // The check happens at write time as well, because these paths come from a
                        // deserialized stream that was never validated against outputPath.
                        if (!directoryInfo.IsSubPathOf(outputPath))
                        {
                            throw new InvalidOperationException("Error. " + directoryInfo + " is not a sub directory of " + outputPath);
                        }
                        if (!Directory.Exists(Path.GetDirectoryName(combinedPath)))
                        {
                            // CreateDirectory also creates any missing parent folders; these
                            // folders are not recorded, so rollback leaves them in place.
                            Directory.CreateDirectory(directoryInfo);
                        }

                        File.WriteAllBytes(combinedPath, file.InstallerBytes);
                        // The path is recorded only after WriteAllBytes returns, so a file whose
                        // write threw is not in the rollback list.
                        _filesToRollBack.Add(combinedPath);
                    }
                }
            }
        }

        /// <summary>
        /// All five OS lists go to the same output folder in a fixed order, Windows, Android,
        /// Chrome, Ios, OsX, so a later list overwrites an earlier one on a shared TargetPath.
        /// </summary>
        private void GenerateFilesForOsSet(ManifestOsSet set, string outputPath)
        {
            GenerateFiles(set.Windows, outputPath);
            GenerateFiles(set.Android, outputPath);
            GenerateFiles(set.Chrome, outputPath);
            GenerateFiles(set.Ios, outputPath);
            GenerateFiles(set.OsX, outputPath);
        }

        /// <summary>
        /// A null list writes nothing; every written file is added to _filesToRollBack for the
        /// enclosing call.
        /// </summary>
        private void GenerateFiles(Collection<ManifestFile> files, string outputPath)
        {
            if (files != null)
            {
                foreach (var file in files)
                {
                    var combinedPath = Path.Combine(outputPath, file.TargetPath);
                    var directoryInfo = Path.GetDirectoryName(combinedPath);
                    if (directoryInfo != null)
                    {
                        if (!directoryInfo.IsSubPathOf(outputPath))
                        {
                            throw new InvalidOperationException("Error. " + directoryInfo + " is not a sub directory of " + outputPath);
                        }
                        if (!string.IsNullOrEmpty(combinedPath) &&
                            !Directory.Exists(Path.GetDirectoryName(combinedPath)))
                        {
                            Directory.CreateDirectory(directoryInfo);
                        }

                        // Existing files at the target path are overwritten without warning.
                        File.WriteAllBytes(combinedPath, file.FileBytes);
                        _filesToRollBack.Add(combinedPath);
                    }
                }
            }
        }

        private IAlrovelCore LoadUnitecore(string coreExe)
        {
            IAlrovelCore result = null;
            // LoadFile needs an absolute path, hence GetFullPath, which resolves a relative path
            // against the current working directory.
            var myDll = Assembly.LoadFile(Path.GetFullPath(coreExe));
            if (myDll != null)
            {
                // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot
                // be loaded, which aborts core manifest generation.
                var types = myDll.GetTypes();
                foreach (var type in types)
                {
                    if (typeof(IAlrovelCore).IsAssignableFrom(type))
                    {
                        // CreateInstance looks the type up by its full name and calls its public
                        // parameterless constructor; the loop stops at the first match.
                        result = (IAlrovelCore)myDll.CreateInstance(type.ToString());
                        break;
                    }
                }
            }
            return result;
        }

        private ModuleBase LoadAlrovelModule(string moduleDll)
        {
            ModuleBase result = null;
            var myDll = Assembly.LoadFile(Path.GetFullPath(moduleDll));
            if (myDll != null)
            {
                var types = myDll.GetTypes();
                foreach (var type in types)
                {
                    // Abstract types are skipped, so a module assembly may contain abstract bases
                    // derived from ModuleBase; the first concrete match in GetTypes order is the
                    // one used.
                    if (typeof(ModuleBase).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        result = (ModuleBase)myDll.CreateInstance(type.ToString());
                        break;
                    }
                }
            }
            return result;
        }
    }
}
