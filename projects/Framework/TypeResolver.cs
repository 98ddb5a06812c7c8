/*
 * Turns type names into Type objects and entity-type Guids into CLR types. Resolve tries, in
 * order: the cache, Type.GetType on the full name, Type.GetType on a name stripped of version,
 * culture and key, a specific proxy-types assembly, and then every loaded assembly. Each hit is
 * cached under the name as passed in; misses are not cached, so an unknown name repeats the full
 * search each time. The nested parser splits an assembly-qualified name, including bracketed
 * generic arguments, into type and assembly parts, and that split produces the stripped name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using System.Reflection;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Library.DataProxy.Model;

namespace ALNEVIO.RSProduction.Framework
{
    public class TypeResolver : ITypeResolver
    {
        /// <summary>
        /// Looked up once by full display name. While the assembly is not loaded the field stays
        /// null and the lookup is repeated on later calls.
        /// </summary>
        Assembly proxyAsm = null;
        /// <summary>
        /// Keyed by the exact string passed to Resolve, so two spellings of the same type get
        /// separate entries pointing at the same Type.
        /// </summary>
        Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();
        private readonly object _typeCacheLock = new object();
        public Type Resolve(string fullyQualifiedName)
        {
            // Null or empty input returns null without touching the cache.
            if (fullyQualifiedName == null || fullyQualifiedName=="")
            {
                return null;
            }
            Type t = null;
            t = TryGetTypeFromCache(fullyQualifiedName);
            if (t != null)
            {
                return t;
            }
            try
            {
                // Exceptions here are swallowed, so any failure simply falls through to the next
                // strategy.
                t = Type.GetType(fullyQualifiedName, false);
                if (t != null) //we found the type directly
                {
                    return AddToTypeCache(fullyQualifiedName, t);
                }
            }
            catch (Exception)
            {

            }

            //strip out the version and other crap
            string strippedName = StripTypeName(fullyQualifiedName);
            try
            {
                t = Type.GetType(strippedName, false);
                if (t != null)
                {
                    return AddToTypeCache(fullyQualifiedName, t);
                }
            }
            catch (Exception)
            {

            }
            Assembly[] assemblies;
            assemblies = AppDomain.CurrentDomain.GetAssemblies();

            if (proxyAsm == null)
            {
                proxyAsm = assemblies.FirstOrDefault(a => a.FullName == "ALNEVIO.RSProduction.Framework.Data.ProxyTypes, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null");
            }

            //but is it a proxy type?
            //try first a strict assembly compare
            try
            {
                t = proxyAsm.GetType(strippedName, false);
                if (t != null)
                {
                    return AddToTypeCache(fullyQualifiedName, t);
                }
            }
            catch (Exception)
            {

            }
            //if not found, maybe there is a different version of the assembly? use the simple search in that case instead
            foreach (Assembly assembly in assemblies)
            {
                try
                {
                    // Uses the stripped name. The assemblies are taken in the order GetAssemblies
                    // returns them, and the first that defines the type wins.
                    t = assembly.GetType(strippedName);
                }
                catch (Exception )
                {

                }
                if (t != null) //we found the type directly
                {
                    return AddToTypeCache(fullyQualifiedName, t);
                }
            }

            return null;
        }

        static String StripTypeName(String fullyQualifiedName)
        {
            ParsedAssemblyQualifiedName parsedName = new ParsedAssemblyQualifiedName(fullyQualifiedName);
            return parsedName.SimpleTypeDeclaration;
        }

        /// <summary>
        /// Reads under the same lock as AddToTypeCache, because the dictionary is not safe for
        /// concurrent readers and writers.
        /// </summary>
        Type TryGetTypeFromCache(String fullyQualifiedName)
        {
            lock (_typeCacheLock)
            {
                if (_typeCache.ContainsKey(fullyQualifiedName))
                    return _typeCache[fullyQualifiedName];
            }
            return null;
        }

        /// <summary>
        /// If another thread cached the name first, that entry is kept, but the caller still gets
        /// back the type it found itself.
        /// </summary>
        Type AddToTypeCache(String fullyQualifiedName, Type type)
        {
            lock (_typeCacheLock)
            {
                if (!_typeCache.ContainsKey(fullyQualifiedName))
                    _typeCache.Add(fullyQualifiedName, type);
                return type;
            }
        }

        /// <summary>
        /// A missing Guid is treated as a string type. An unknown Guid gives typeof(Object), or
        /// null when returnNull is set. Dates map to DateTime? because DeserializeObject yields
        /// null for an empty date.
        /// </summary>
        public Type GetCLRType(System.Guid? rsType, bool returnNull = false)
        {
            if (!rsType.HasValue)
            {
                return GetCLRType(RSEntityTypes.RSString);
            }

            else if (rsType == RSEntityTypes.RSString)
            {
                return typeof(String);
            }
            else if (rsType == RSEntityTypes.RSDouble)
            {
                return typeof(Double);
            }
            else if (rsType == RSEntityTypes.RSBool)
            {
                return typeof(Boolean);
            }
            else if (rsType == RSEntityTypes.RSInt)
            {
                return typeof(Int32);
            }
            else if (rsType == RSEntityTypes.RSLong)
            {
                return typeof(Int64);
            }
            else if (rsType == RSEntityTypes.RSDateTime)
            {
                return typeof(DateTime?);
            }
            else if (rsType == RSEntityTypes.RSObject)
            {
                return typeof(Object);
            }
            else if (rsType == RSEntityTypes.RSColor)
            {
                return typeof(Color);
            }
            else if (rsType == RSEntityTypes.RSHTMLString)
            {
                return typeof(RSHTMLString);
            }
            else if (rsType == RSEntityTypes.RSXAMLString)
            {
                return typeof(RSXAMLString);
            }
            else if (rsType == RSEntityTypes.RSPythonString)
            {
                return typeof(RSPythonString);
            }
            else if (rsType == RSEntityTypes.RSAddress)
            {
                return typeof(RSAddress);
            }
            else if (rsType == RSEntityTypes.RSWorkflowXmlString)
            {
                return typeof(RSWorkflowXmlString);
            }
            else if (rsType == RSEntityTypes.RSOEEDataItem)
            {
                return typeof(RSOEEDataItem);
            }
            else if (rsType == RSEntityTypes.RSStopItemCollection)
            {
                return typeof(RSStopItemCollection);
            }
            else if (rsType == RSEntityTypes.RSStopItem)
            {
                return typeof(RSStopItem);
            }
            else if (rsType == RSEntityTypes.RSHtmlLink)
            {
                return typeof(RSHtmlWebLinkString);
            }
            else if (rsType == RSEntityTypes.RSRelayCommandWithParameter)
            {
                return typeof(GalaSoft.MvvmLight.Command.RelayCommand<Object>);
            }
            else if (rsType == RSEntityTypes.RSRelayCommand)
            {
                return typeof(GalaSoft.MvvmLight.Command.RelayCommand);
            }
            else if (rsType == RSEntityTypes.RSObservableCollection)
            {
                return typeof(ObservableCollection<Object>);
            }
            else if(rsType == RSEntityTypes.RSDataProxyItem)
            {
                return typeof(IRSProxyItem);
            }
            else if (rsType == RSEntityTypes.RSVoid)
            {
                return typeof(void);
            }
            else if(rsType == RSEntityTypes.RSLocalizedString)
            {
                return typeof(RSLocalizedString);
            }
            else
            {
                if (returnNull)
                    return null;
                else
                    return typeof(Object);
            }
        }

        #region ParsedAssembly
        /// <summary>
        /// Splits an assembly-qualified name into type name, generic arguments and assembly parts
        /// by tracking bracket nesting, and recursing into each bracketed argument.
        /// </summary>
        class ParsedAssemblyQualifiedName
        {
            /// <summary>
            /// One bracket pair: iStart points just past '[' and iEnd just before ']'. level and
            /// parentBlock let the scan climb back out when the matching ']' is reached.
            /// </summary>
            class block
            {
                internal int iStart;
                internal int iEnd;
                internal int level;
                internal block parentBlock;
                internal ParsedAssemblyQualifiedName parsedAssemblyQualifiedName;
                internal List<block> innerBlocks = new List<block>();
            }

            public readonly String TypeName;
            public readonly List<ParsedAssemblyQualifiedName> GenericParameters = new List<ParsedAssemblyQualifiedName>();
            public ParsedAssemblyQualifiedName(String assemblyQualifiedName)
            {

                int iLastComma = -1;
                block topBlock = new block();
                int iLevel = 0;
                block curBlock = topBlock;
                for (int ix = 0; ix < assemblyQualifiedName.Length; ix++)
                {
                    Char ch = assemblyQualifiedName[ix];
                    if (ch == '[')
                    {
                        // An empty pair "[]" is an array marker, not a nesting level, so both
                        // characters are skipped.
                        if (assemblyQualifiedName[ix + 1] == ']') ix++;
                        else
                        {
                            iLevel++;
                            block newBlock = new block() { iStart = ix + 1, level = iLevel, parentBlock = curBlock };
                            curBlock.innerBlocks.Add(newBlock);
                            curBlock = newBlock;
                        }
                    }
                    else if (ch == ']')
                    {
                        curBlock.iEnd = ix - 1;
                        // parse the nested types
                        if (assemblyQualifiedName[curBlock.iStart] != '[')
                        {
                            curBlock.parsedAssemblyQualifiedName =
                                new ParsedAssemblyQualifiedName(assemblyQualifiedName.Substring(curBlock.iStart, ix - curBlock.iStart));
                            if (iLevel == 2)
                                GenericParameters.Add(curBlock.parsedAssemblyQualifiedName);
                        }
                        curBlock = curBlock.parentBlock;
                        iLevel--;
                    }
                    else if (iLevel == 0 && ch == ',')
                    {
                        iLastComma = ix;
                        break;
                    }
                }

                if (iLastComma >= 0)
                    TypeName = assemblyQualifiedName.Substring(0, iLastComma);
                else
                    TypeName = assemblyQualifiedName;
                // The assembly part starts two characters past the comma, skipping the ", "
                // separator; a name without a comma has none.
                AssemblyDescriptionString = iLastComma >= 0 ? assemblyQualifiedName.Substring(iLastComma + 2) : String.Empty;
                List<String> assemblyDescriptionParts = AssemblyDescriptionString.Split(',').Select(x => x.Trim()).ToList();
                Version = LookForPairThenRemove(assemblyDescriptionParts, "Version");
                Culture = LookForPairThenRemove(assemblyDescriptionParts, "Culture");
                PublicKeyToken = LookForPairThenRemove(assemblyDescriptionParts, "PublicKeyToken");
                // After the key=value pairs are removed, the first part left is the short assembly
                // name. A name without a comma splits into one empty part, which makes
                // ShortAssemblyName "".
                if (assemblyDescriptionParts.Count > 0)
                {
                    ShortAssemblyName = assemblyDescriptionParts[0];
                }
            }
            internal String LanguageStyle(String prefix, String suffix, bool includeAssembly = false)
            {
                if (GenericParameters.Count > 0)
                {
                    // With generic arguments, the type name is cut at its first '[' and the
                    // arguments are rebuilt as "[name,shortAssembly]" (the bare name when it has no
                    // assembly) between prefix and suffix, dropping versions; an array suffix after
                    // the argument list ("]][]") is kept.
                    StringBuilder sb = new StringBuilder(TypeName.Substring(0, TypeName.IndexOf('[')));
                    sb.Append(prefix);
                    bool commaNeeded = false;
                    foreach (var genParam in GenericParameters)
                    {
                        if (commaNeeded) sb.Append(", ");
                        sb.Append(genParam.LanguageStyle(prefix, suffix, true));
                        commaNeeded = true;
                    }
                    sb.Append(suffix);
                    sb.Append(TypeName.Substring(TypeName.LastIndexOf("]]") + 2));
                    return sb.ToString();
                }
                else
                {
                    // A generic argument with an assembly becomes "[System.Int32,mscorlib]". The
                    // top-level call passes includeAssembly false and gets the bare type name.
                    if (includeAssembly && !String.IsNullOrEmpty(ShortAssemblyName))
                        return String.Format("[{0},{1}]", TypeName, ShortAssemblyName);
                    else return TypeName;
                }

            }
            /// <summary>
            /// Finds the first part that starts with Name and has '=' after it, returns the text
            /// after '=', and removes that part from the list. It returns null when no part
            /// matches, leaving the list unchanged.
            /// </summary>
            static String LookForPairThenRemove(List<String> strings, String Name)
            {
                for (int ix = 0; ix < strings.Count; ix++)
                {

                    String str = strings[ix];
                    int iIndex = str.IndexOf(Name);
                    if (iIndex == 0)
                    {
                        int iEquals = str.IndexOf('=');
                        if (iEquals > 0)
                        {
                            String ret = str.Substring(iEquals + 1);
                            strings.RemoveAt(ix);
                            return ret;
                        }
                    }
                }
                return null;
            }
            /// <summary>
            /// Brackets generic arguments with "[" and "]" and drops the outer assembly. This is
            /// the stripped name that Resolve searches for.
            /// </summary>
            public String SimpleTypeDeclaration { get { return LanguageStyle("[", "]", false); } }
            public String AssemblyDescriptionString { get; private set; }
            public String Version { get; private set; }
            public String Culture { get; private set; }
            public String PublicKeyToken { get; private set; }
            public String ShortAssemblyName { get; private set; }

        }
        #endregion

        public Type Resolve(Guid rsType)
        {
            throw new NotImplementedException();
        }
    }
}
