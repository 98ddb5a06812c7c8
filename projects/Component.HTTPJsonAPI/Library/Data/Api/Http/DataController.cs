/*
 * Serves entity items from the data model as JSON over ASP.NET Web API and streams download files
 * from disk. The GET overloads are chosen by which query parameters are present. Fixed download
 * names map to files under a versioned server folder, tried first for the assigned version and
 * then for the current one. Any other name is served from ReportImages after a containment check.
 * Put and Post read a JSON body into a dictionary, find or create the item, copy values onto it
 * through UpdateProperties, and then save it. The model, log, serializer and environment come from
 * the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using ApiProtectorDotNet;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Helpers;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using System.Web.Http.Cors;
using Environment = System.Environment;

namespace Library.Data.Api.Http
{
    /// <summary>
    /// API Protector CORS-tillåtelse
    /// </summary>
    [EnableCors("*", "*", "*")]
    public class DataController : RSProductionControllerBase
    {
        /// <summary>
        /// The dependencies are only passed to the base class; the _model, _log, _serializer and
        /// _environment fields used below are inherited from it.
        /// </summary>
        public DataController(IUnityContainer container, ILog log, IPythonHost python, IDataModel model, ISerializeHelper serializer, IEnvironment environment)
            : base(container, log, python, model, serializer, environment)
        {
        }

        /// <summary>
        /// Felmeddelanden
        /// </summary>
        public Task<string> Get()
        {
            // With no parameters there is nothing to look up, so the call only returns a fixed
            // hint text.
            return Task.Run(() => "Welcome to RS Production HTTP-API, you must supply a entity type id in order to get any items.");
        }

        /// <summary>
        /// Webserverns GET-handlers för applikationsfiler
        /// </summary>
        [AllowAnonymous]
        [ApiProtector(ApiProtectionType.Concurrent, 5, 10, 10, null)]
        public Task<HttpResponseMessage> Get(string url)
        {
            // The names are compared exactly and case-sensitively, so "LatestClient.exe" does not
            // match here and falls through to the ReportImages branch.
            if (url == "latestclient.exe")
            {
                return Task<HttpResponseMessage>.Factory.StartNew(() =>
                {
                    string fileName = "Install RS Production.exe";

                    // This tries the assigned server version first and uses the current version if
                    // that file is missing.
                    return CreateHttpResponseForClientDownload(fileName);
                });
            }
            else if (url == "latestclient.msi")
            {
                return Task<HttpResponseMessage>.Factory.StartNew(() =>
                {
                    string fileName = "Install RS Production.msi";
                    return CreateHttpResponseForClientDownload(fileName);
                });
            }
            else if (url == "latestintegrationserver.zip")
            {
                return Task<HttpResponseMessage>.Factory.StartNew(() =>
                {
                    var fileName = "RSIntegrationServer.zip";
                    return CreateHttpResponseForClientDownload(fileName);
                });
            }
            else if (url == "rsiot.bin")
            {
                return Task<HttpResponseMessage>.Factory.StartNew(() =>
                {
                    var fileName = "rsiot.bin";
                    return CreateHttpResponseForClientDownload(fileName);
                });
            }
            else if (url == "currentclient.msi")
            {
                return Task<HttpResponseMessage>.Factory.StartNew(() =>
                {
                    var fileName = "Install RS Production.msi";
                    // Unlike latestclient.msi, this name skips the assigned version and always
                    // uses the current installed version.
                    return CreateHttpResponseForCurrentClientDownload(fileName);
                });
            }

            return Task<HttpResponseMessage>.Factory.StartNew(() =>
            {
                // Path.GetFullPath resolves this relative path against the process's current
                // directory. For example, url "..\x.txt" resolves outside ReportImages, so the
                // check below returns 404.
                string pathInApplicationData = @"ReportImages\" + url;
                if (!IsInsideFolder("ReportImages", pathInApplicationData))
                {
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }
                return CreateHttpResponseForPath(pathInApplicationData);
            });
        }

        /// <summary>
        /// GET-handler för anrop gentemot api:en utan ID (hämta lista som json)
        /// </summary>
        [ApiProtector(ApiProtectionType.Concurrent, 5, 10, 10, null)]
        public Task<IEnumerable<IRSProxyItem>> Get(Guid entityTypeId)
        {
            // This returns every item of the given entity type as a list.
            return Task.Run<IEnumerable<IRSProxyItem>>(() =>
            {
                EnsureServerIsAlive();

                try
                {
                    return _model.GetItems(entityTypeId, true);
                }
                catch (Exception e)
                {
                    _log.UnhandledException(e, "Get");
                    // Failures become a 500 response, so the caller sees an error instead of an
                    // empty list.
                    throw new HttpResponseException(HttpStatusCode.InternalServerError);
                }

                return new List<IRSProxyItem>();
            });
        }

        /// <summary>
        /// PUT-handler för att uppdatera enskilda objekt
        /// </summary>
        [HttpPut]
        [ApiProtector(ApiProtectionType.Concurrent, 5, 10, 10, null)]
        public async Task<IRSProxyItem> Put([FromBody]string jsonData)
        {
            return await Task.Run(() =>
            {
                EnsureServerIsAlive();
                try
                {
                    // The body arrives as a JSON string that holds an object. A missing "ID" key
                    // throws KeyNotFoundException, which is caught below and gives a null result.
                    // ID is removed so UpdateProperties does not try to write it as a property.
                    var items = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(jsonData);
                    var id = items["ID"];
                    items.Remove("ID");

                    // An ID that is not in GUID format throws here and ends up in the catch block.
                    var item = _model.GetItem(new Guid(id));

                    // If no item has that ID, nothing is saved and null is returned.
                    if (item != null)
                    {
                        UpdateProperties(items, _model, item);
                        _model.Save(item);

                        return item;
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so the client gets a null item rather than
                    // an error status.
                    _log.UnhandledException(e, "Put");
                }

                return null;
            });
        }

        /// <summary>
        /// POST-handler för att lägga till enskilda objekt
        /// </summary>
        [HttpPost]
        [ApiProtector(ApiProtectionType.Concurrent, 5, 10, 10, null)]
        public async Task<IRSProxyItem> Post([FromBody]string jsonData)
        {

            return await Task.Run(() =>
            {
                EnsureServerIsAlive();

                try
                {
                    var items = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(jsonData);
                    // EntityTypeID is removed for the same reason ID is removed in Put: it picks
                    // the type and is not an item property.
                    var entityTypeId = items["EntityTypeID"];
                    items.Remove("EntityTypeID");

                    // The new item is created empty for that type, filled from the remaining keys,
                    // and only then saved.
                    var item = _model.CreateNew(new Guid(entityTypeId));

                    UpdateProperties(items, _model, item);
                    _model.Save(item);


                    return item;
                }
                catch (Exception e)
                {
                    _log.UnhandledException(e, "Post");
                }

                return null;
            });
        }

        /// <summary>
        /// GET-handler för anrop gentemot api:en med ID (hämta ett objekt som json, objekten sorteras sen till rätt egenskaper)
        /// </summary>
        [ApiProtector(ApiProtectionType.Concurrent, 5, 10, 30, null)]
        public async Task<IRSProxyItem> Get(Guid entityTypeId, Guid entityInstanceId)
        {
            // Only entityInstanceId is used for the lookup; entityTypeId only helps route the
            // request to this overload.
            return await Task.Run(() =>
            {
                EnsureServerIsAlive();

                try
                {
                    return _model.GetItem(entityInstanceId);
                }
                catch (Exception e)
                {
                    _log.UnhandledException(e, "Get");
                }

                return null;
            });
        }

        /// <summary>
        /// GET-handler för anrop gentemot api:en med lambda (hämta en lista som json, objekten sorteras sen till rätt egenskaper)
        ///   funkar endast med guid, alltså ?lambdaexpression=Guid: 'f43e838f-64e0-4864-aa52-7e80b9c84db8'
        /// </summary>
        [ApiProtector(ApiProtectionType.Concurrent, 5, 10, 10, null)]
        public async Task<IEnumerable<IRSProxyItem>> Get(Guid entityTypeId, string lambdaExpression)
        {
            return await Task.Run<IEnumerable<IRSProxyItem>>(async () =>
            {
                EnsureServerIsAlive();

                try
                {
                    // The text is split on single quotes, and the piece between the first pair is
                    // taken as the GUID. For example, "Guid: '<guid>'" splits into "Guid: ",
                    // "<guid>" and "". With no quote, index 1 is out of range and the request ends
                    // in a 500.
                    var id = lambdaExpression.Split("'".ToCharArray())[1].Trim();
                    // The result always has exactly one element; if no item matches, that element
                    // is null.
                    return new[] { _model.GetItem(new Guid(id)) };
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "Get");
                    throw new HttpResponseException(HttpStatusCode.InternalServerError);
                }

                return new List<IRSProxyItem>();
            });
        }

        /// <summary>
        /// Copies JSON values onto an item in two passes. The first sets plain properties by
        /// reflection. The second resolves reference properties by loading the referenced items by
        /// GUID. Reference keys are the captions after TypeHelper.RemoveIllegalChars, so a client
        /// must send keys in that form.
        /// </summary>
        private void UpdateProperties(Dictionary<string, dynamic> jsonValues, IDataModel model, IRSProxyItem item)
        {
            // Get all reference properties
            var references = new Dictionary<string, RSReferenceInfo>();
            foreach (var reference in item.GetUncalculatedReferences())
            {
                // If two references share a caption after cleaning, only the first one is kept.
                if (!references.ContainsKey(TypeHelper.RemoveIllegalChars(reference.Caption)))
                {
                    references.Add(TypeHelper.RemoveIllegalChars(reference.Caption), reference);
                }
            }

            // Skip all reference properties
            foreach (var valuePair in jsonValues)
            {
                // Reference values are GUIDs, not items, so they are left for the second pass.
                if (references.ContainsKey(valuePair.Key)) continue;

                try
                {
                    PropertyInfo property;
                    // Keys with no public property of that exact name, case-sensitive by default,
                    // are skipped without any log entry.
                    if ((property = item.GetType().GetProperty(valuePair.Key)) != null)
                    {
                        try
                        {
                            // Read-only properties are passed over silently.
                            if (property.CanWrite)
                            {
                                var propValue = valuePair.Value;
                                // A string may be the serialized form of a column's type. The
                                // column whose caption equals the key supplies the DataType used
                                // to deserialize it. If no column matches, the raw string is
                                // assigned as it is.
                                if (valuePair.Value is string) // Maybe it's serialized?
                                {
                                    var propInfo = item.MetaEntity.Columns.Values.FirstOrDefault(x => x.Caption == valuePair.Key);

                                    if (propInfo != null)
                                    {
                                        propValue = _serializer.DeserializeObject(propInfo.DataType, propValue); // Try to deserialize
                                    }
                                }

                                // A type mismatch throws here and is caught per property, so one
                                // bad field does not stop the others from being set.
                                property.SetValue(item, propValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            var error = "";
                            // The log entry includes the raw key/value pair, so the rejected input
                            // can be seen.
                            error = "Failed setting field: " + property.Name + " on item: " + item.Caption + " (ID: " + item.ID + " / Type: " + item.EntityTypeID + ")\n" +
                                                    "Source JSON key/value of: " + valuePair + "\n";

                            _log.Error(error, ex, "UpdateProperties");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "UpdateProperties");
                }
            }

            // This second pass runs only for keys that match a reference caption.
            foreach (var referencePair in references)
            {
                var propName = referencePair.Key;
                // A null value is skipped, so sending null does not clear an existing reference.
                if (jsonValues.ContainsKey(propName) && jsonValues[propName] != null)
                {
                    if (referencePair.Value.IsManyReference)  // It's a collection
                    {
                        // If the item has no collection under that name, the key is ignored.
                        var reference = TypeHelper.GetProperty<RSReferenceCollectionBase>(item, propName);
                        if (reference == null) continue;

                        // The value is iterated as a JSON array of GUIDs. Entries are only added
                        // and existing ones are not removed first. Each bad or unknown GUID is
                        // logged alone and does not stop the rest.
                        foreach (var value in jsonValues[propName])
                        {
                            try
                            {
                                var refItem = model.GetItem(new Guid(value.ToString()));

                                if (refItem != null) reference.InternalAdd(refItem);
                            }
                            catch (Exception ex)
                            {
                                _log.UnhandledException(ex, "UpdateProperties");
                            }
                        }
                    }
                    else  // It's a relation
                    {
                        try
                        {
                            // A single relation is set only when the referenced item exists; an
                            // unknown GUID leaves the old value in place.
                            var refItem = model.GetItem(new Guid(jsonValues[propName].ToString()));

                            if (refItem != null) TypeHelper.SetProperty(item, propName, refItem);
                        }
                        catch (Exception ex)
                        {
                            _log.UnhandledException(ex, "UpdateProperties");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both paths are resolved against the current directory. The base gets a trailing
        /// separator so that, for example, "ReportImagesOld\a.png" does not count as being inside
        /// "ReportImages". The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private HttpResponseMessage CreateHttpResponseForCurrentClientDownload(string fileName)
        {
            // Without a current version there is no folder to look in, so the result is 404.
            var version = _environment.Installation.CurrentVersion;

            if (version != null)
            {
                // For version V the path is ServerVersions\RSProductionServer_V\Client\<fileName>.
                // The file's existence is not checked here, so a missing file makes
                // CreateHttpResponseForPath throw.
                var pathToFile = @"ServerVersions\RSProductionServer_" + version.Version + @"\Client\" + fileName;
                return CreateHttpResponseForPath(pathToFile);
            }
            else
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }

        private HttpResponseMessage CreateHttpResponseForClientDownload(string fileName)
        {
            string pathToFile;
            // The assigned version is used only if it is set and its file exists on disk.
            // Otherwise the current version is used.
            var version = _environment.Installation.AssignedVersion;

            if (version != null)
            {
                pathToFile = @"ServerVersions\RSProductionServer_" + version.Version + @"\Client\" + fileName;
            }
            else
            {
                pathToFile = "";
            }

            if (version != null && File.Exists(pathToFile))
            {
                return CreateHttpResponseForPath(pathToFile);
            }
            else
            {
                return CreateHttpResponseForCurrentClientDownload(fileName);
            }
        }

        private HttpResponseMessage CreateHttpResponseForPath(string path)
        {
            try
            {
                HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.OK);
                // The stream is handed to StreamContent, so it stays open until the response
                // content is disposed after sending.
                FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                response.Content = new StreamContent(fileStream);
                // Every file is sent as a generic binary type whatever its extension, so clients
                // treat it as a download.
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                response.Content.Headers.ContentLength = fileStream.Length;
                return response;
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the task running the handler faults
                // instead of returning a response.
                _log.Error("Error while creating http response for path: " + path, ex, "CreateHttpResponseForPath");
                throw ex;
            }
        }
    }
}
