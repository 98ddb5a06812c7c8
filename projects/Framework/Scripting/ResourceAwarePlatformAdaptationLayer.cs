/*
 * Lets the scripting runtime load Python modules from script items in the current environment
 * model, not only from disk. A module path is cut to its file name minus a three-character
 * extension and matched against item captions. The matching item's code is served as a UTF-8
 * stream with a header prepended. Existence checks and stream opening both try the model first and
 * fall back to the base layer when no item matches or the lookup throws. Directory probes always
 * succeed, and listings echo the search pattern.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Scripting;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Framework.Scripting
{
    internal class ResourceAwarePlatformAdaptationLayer : PlatformAdaptationLayer
    {
        public ResourceAwarePlatformAdaptationLayer()
        {
        }

        public ILog Log { get; set; }

        private Stream OpenResourceInputStream(string path)
        {
            try
            {
                var scriptName = GetScriptName(path);
                var scriptLibrary = GetScriptLibrary(scriptName);

                if (scriptLibrary != null)
                {
                    // Three header lines come before the item code, so line numbers the runtime
                    // reports are three higher than in the stored code.
                    var scriptText = "# -*- coding: utf-8 -*-\nfrom ALNEVIO.RSProduction.Framework.UI.Model import *\n_environment = Environment.Current\n" + scriptLibrary.Code.Value;

                    var stream = new MemoryStream((byte[])System.Text.Encoding.UTF8.GetBytes(scriptText));
                    Log?.Debug($"Loaded {scriptName}", "Python::host");
                    return stream;
                }
                else
                {
                    Log?.Warning($"OpenResourceInputStream: Couldn't find script from path: {path}", "Python::host");
                }
            }
            catch (Exception ex)
            {
                Log?.Error($"OpenResourceInputStream: Failed to load script from path: {path}", ex, "Python::host");
            }

            // A null result makes the OpenInputFileStream overloads fall back to the base layer.
            return null;
        }

        private string GetScriptName(string path)
        {
            var fileName = Path.GetFileName(path);
            // Names of four characters or fewer give an empty name, which GetScriptLibrary turns
            // into null; for example "utils.py" gives "utils", while "a.py" gives an empty name.
            return fileName.Length > 4 ? fileName.Remove(fileName.Length - 3, 3) : "";
        }

        private dynamic GetScriptLibrary(string scriptName) => !string.IsNullOrEmpty(scriptName) ? Environment.Current.Model.GetItems(new Guid("ac6d8b62-0055-4689-b455-f5f9cd52c910"), true).FirstOrDefault(x => x.Caption == scriptName) : null;

        public override bool FileExists(string path)
        {
            try
            {
                var scriptName = GetScriptName(path);
                var scriptLibrary = GetScriptLibrary(scriptName);
                return scriptLibrary != null || base.FileExists(path);
            }
            catch (Exception ex)
            {
                Log?.Error($"FileExists failed for: {path}", ex, "Python::host");
            }

            return base.FileExists(path);
        }

        public override string[] GetFileSystemEntries(string path, string searchPattern, bool includeFiles, bool includeDirectories)
        {
            // Whatever is searched for is reported as present, whatever the path.
            return new[] { searchPattern };
        }

        public override bool DirectoryExists(string path)
        {
            return true;
        }

        public Stream OpenInputFileStream(string path) => OpenResourceInputStream(path) ?? base.OpenInputFileStream(path);

        public Stream OpenInputFileStream(string path, FileMode mode, FileAccess access, FileShare share) => OpenResourceInputStream(path) ?? base.OpenInputFileStream(path, mode, access, share);

        public override Stream OpenInputFileStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize) => OpenResourceInputStream(path) ?? base.OpenInputFileStream(path, mode, access, share, bufferSize);
    }
}
