/*
 * Maps repository type Guids and type-name strings to CLR Types. Resolve tries progressively
 * broader lookups and caches every hit under the exact name it was asked for: a case-insensitive
 * Type.GetType, then a name stripped of its assembly part, then the proxy-types assembly, then
 * every loaded assembly. The nested ParsedAssemblyQualifiedName class splits an assembly-qualified
 * name, generic arguments included, into its type name and its assembly parts, and Resolve uses it
 * to produce the stripped name. GetCLRType is a separate fixed table that gives the CLR type used
 * to hold values of each repository type.
 */
namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Linq;
    using GalaSoft.MvvmLight.Command;
    using DataRepositoryShared;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using Library.DataProxy.Model;

    public class TypeResolver : ITypeResolver
    {
        /// <summary>
        /// The key is the name exactly as passed to Resolve, so differently spelled names for one
        /// type get separate entries. Every access goes through _typeCacheLock.
        /// </summary>
        Dictionary<String, Type> _typeCache = new Dictionary<String, Type>();
        readonly object _typeCacheLock = new object();
        /// <summary>
        /// This is looked up lazily on the first Resolve call that gets past the Type.GetType
        /// attempts. While no loaded assembly matches, it stays null and the search repeats on the
        /// next call.
        /// </summary>
        Assembly proxyAsm = null;
        public Type Resolve(Guid rsType)
        {
            // The name is built as the proxy-types namespace followed by the Guid in its default
            // hyphenated format, so it only resolves if a type with that exact name exists.
            return Resolve("ALNEVIO.RSProduction.Framework.Data.ProxyTypes." + rsType.ToString());
        }

        public Type Resolve(string fullyQualifiedName)
        {
            // Null or empty names skip every lookup and return null.
            if (fullyQualifiedName != null && fullyQualifiedName != "")
            {
                Type t = TryGetTypeFromCache(fullyQualifiedName);
                if (t != null)
                {
                    return t;
                }

                // The third argument makes this first attempt ignore case. Exceptions from
                // malformed names are swallowed so the broader lookups below still run.
                try
                {
                    // Work with fully qualified type name (Namespace.TypeName, AssemblyName)
                    t = Type.GetType(fullyQualifiedName, false, true);
                    if (t != null)
                    {
                        return AddToTypeCache(fullyQualifiedName, t);
                    }
                }
                catch (Exception)
                {
                }

                // For "System.Collections.Generic.List`1[[System.Int32, mscorlib]], mscorlib",
                // this yields "System.Collections.Generic.List`1[[System.Int32,mscorlib]]". The
                // outer assembly is dropped, and each generic argument keeps only its short
                // assembly name.
                string simpleTypeName = StripTypeName(fullyQualifiedName);

                try
                {
                    t = Type.GetType(simpleTypeName, false);
                    if (t != null)
                    {
                        return AddToTypeCache(fullyQualifiedName, t);
                    }
                }
                catch (Exception)
                {
                }


                IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies();

                // The match is on the full display name string exactly as written, so an assembly
                // loaded under a different name is not picked up here and is only found by the
                // scan of all assemblies below.
                if (proxyAsm == null)
                {
                    proxyAsm = assemblies.FirstOrDefault(a => a.FullName == "ALNEVIO.RSProduction.Framework.Data.ProxyTypes, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null");
                }

                try
                {
                    // When proxyAsm is still null, this call throws, and the catch moves on to the
                    // full scan.
                    t = proxyAsm.GetType(simpleTypeName, false);
                    if (t != null)
                    {
                        return AddToTypeCache(fullyQualifiedName, t);
                    }
                }
                catch (Exception)
                {
                }


                // The assemblies are tried in the order the AppDomain lists them, and the first
                // one that defines the stripped name wins. Each GetType is guarded separately, so
                // one assembly that fails to enumerate does not stop the scan.
                foreach (Assembly asm in assemblies)
                {
                    try
                    {
                        var name = asm.FullName;
                        t = asm.GetType(simpleTypeName);
                    }

                    catch (Exception )
                    {
                    }

                    if (t != null)
                    {
                        return AddToTypeCache(fullyQualifiedName, t);
                    }
                }
            }

            // Misses are not cached, so every later Resolve of an unknown name repeats the whole
            // search, including the scan of every assembly.
            return null;
        }

        private static string StripTypeName(string fullyQualifiedName)
        {
            ParsedAssemblyQualifiedName stripped = new ParsedAssemblyQualifiedName(fullyQualifiedName);
            return stripped.SimpleTypeDeclaration;
        }

        /// <summary>
        /// The lock keeps lookups consistent with concurrent AddToTypeCache calls, since Dictionary
        /// is not safe for concurrent reads and writes.
        /// </summary>
        private Type TryGetTypeFromCache(String fullyQualifiedName)
        {
            lock (_typeCacheLock)
            {
                if (_typeCache.ContainsKey(fullyQualifiedName))
                {
                    return _typeCache[fullyQualifiedName];
                }
            }

            return null;
        }

        /// <summary>
        /// If another thread stored the name first, that entry is kept, but the caller still gets
        /// back the type it passed in.
        /// </summary>
        private Type AddToTypeCache(String fullyQualifiedName, Type type)
        {
            lock (_typeCacheLock)
            {
                if (!_typeCache.ContainsKey(fullyQualifiedName))
                {
                    _typeCache.Add(fullyQualifiedName, type);
                }

                return type;
            }
        }

        public Type GetCLRType(Guid? rsType, bool returnNull = false)
        {
            // A missing type Guid is treated as RSString, so it resolves to System.String.
            if (!rsType.HasValue)
            {
                return GetCLRType(RSEntityTypes.RSString);
            }

            if (rsType == RSEntityTypes.RSString)
            {
                return typeof(String);
            }
            else if (rsType == RSEntityTypes.RSDouble)
            {
                return typeof(double);
            }
            else if (rsType == RSEntityTypes.RSBool)
            {
                return typeof(bool);
            }
            else if (rsType == RSEntityTypes.RSInt)
            {
                return typeof(int);
            }
            else if (rsType == RSEntityTypes.RSLong)
            {
                return typeof(long);
            }
            else if (rsType == RSEntityTypes.RSDateTime)
            {
                // Dates map to nullable DateTime, matching DeserializeObject, which returns null
                // for an empty stored date.
                return typeof(DateTime?);
            }
            else if (rsType == RSEntityTypes.RSObject )
            {
                return typeof(object);
            }
            else if (rsType == RSEntityTypes.RSColor)
            {
                return typeof(System.Windows.Media.Color);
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
            else if (rsType == RSEntityTypes.RSExpression)
            {
                return typeof(Expression);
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
                return typeof(ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem) ;
            }
            else if (rsType == RSEntityTypes.RSStopItemCollection)
            {
                return typeof(ALNEVIO.RSProduction.Data.Client.Model.RSStopItemCollection);
            }
            else if (rsType == RSEntityTypes.RSStopItem)
            {
                return typeof(ALNEVIO.RSProduction.Data.Client.Model.RSStopItem);
            }
            else if (rsType == RSEntityTypes.RSHtmlLink)
            {
                return typeof(RSHtmlWebLinkString);
            }
            else if (rsType == RSEntityTypes.RSRelayCommandWithParameter)
            {
                return typeof(RelayCommand<object>);
            }
            else if (rsType == RSEntityTypes.RSRelayCommand)
            {
                return typeof(RelayCommand);
            }
            else if (rsType == RSEntityTypes.RSObservableCollection)
            {
                return typeof(ObservableCollection<object>);
            }
            else if (rsType == RSEntityTypes.RSDataProxyItem)
            {
                return typeof(IRSProxyItem);
            }
            else if (rsType == RSEntityTypes.RSVoid)
            {
                return typeof(void);
            }
            else if (rsType == RSEntityTypes.RSLocalizedString)
            {
                return typeof(RSLocalizedString);
            }
            else
            {
                // An unknown Guid gives typeof(object) by default. Passing returnNull lets callers
                // tell "unknown" apart from a genuine RSObject.
                if (returnNull)
                {
                    return null ;
                }

                return typeof(object);
            }
        }

        /// <summary>
        /// Splits an assembly-qualified name into the type part and the assembly part, parsing each
        /// generic argument recursively into its own instance.
        /// </summary>
        private class ParsedAssemblyQualifiedName
        {
            public readonly string TypeName;
            public readonly List<ParsedAssemblyQualifiedName> GenericParameters = new List<ParsedAssemblyQualifiedName>();

            /// <summary>
            /// One block records one bracket pair: iStart is the first character inside it,
            /// parentBlock is where parsing returns on ']', and nesting depth is level.
            /// </summary>
            private class block
            {
                internal int iStart;
                internal int iEnd;
                internal int level;
                internal block parentBlock;
                internal ParsedAssemblyQualifiedName parsedAssemblyQualifiedName;
                internal List<block> innerBlocks = new List<block>();
            }

            public ParsedAssemblyQualifiedName(string assemblyQualifiedName)
            {
                // This stays -1 unless a comma is found outside all brackets. That comma separates
                // the type from its assembly.
                int iAssemblyStart = -1;

                block blocks = new block();
                int level = 0;
                block currentBlock = blocks;

                for (int i = 0; i < assemblyQualifiedName.Length; i++)
                {
                    char c = assemblyQualifiedName[i];

                    if (c == '[')
                    {
                        // An empty "[]" pair is an array rank marker, not a generic argument list.
                        // Both characters are skipped without changing the level.
                        if (assemblyQualifiedName[i + 1] == ']')
                        {
                            // array declaration
                            i++;
                            continue;
                        }

                        level++;

                        block newBlock = new block();
                        newBlock.iStart = i + 1;
                        newBlock.level = level;
                        newBlock.parentBlock = currentBlock;
                        currentBlock.innerBlocks.Add(newBlock);
                        currentBlock = newBlock;
                    }
                    else if (c == ']')
                    {
                        currentBlock.iEnd = i - 1;

                        // Only a block whose content does not start with '[' holds a single
                        // argument. In "List`1[[System.Int32, mscorlib]]", the level-1 block
                        // starts with '[' and is not parsed, while the inner level-2 block
                        // "System.Int32, mscorlib" is parsed recursively.
                        if (assemblyQualifiedName[currentBlock.iStart] != '[')
                        {
                            currentBlock.parsedAssemblyQualifiedName = new ParsedAssemblyQualifiedName(assemblyQualifiedName.Substring(currentBlock.iStart, i - currentBlock.iStart));
                            // Level is checked before it is decremented, so 2 means the block sits
                            // directly inside the outer argument list. Arguments nested deeper are
                            // collected by the recursive parse of their enclosing argument.
                            if (level == 2)
                            {
                                GenericParameters.Add(currentBlock.parsedAssemblyQualifiedName);
                            }
                        }

                        currentBlock = currentBlock.parentBlock;
                        level--;
                    }
                    else if (level == 0 && c == ',')
                    {
                        // The first comma at bracket depth 0 ends the type name. Scanning stops
                        // there, and the rest is read as the assembly description.
                        iAssemblyStart = i;
                        break;
                    }
                }

                if (iAssemblyStart >= 0)
                {
                    TypeName = assemblyQualifiedName.Substring(0, iAssemblyStart);
                }
                else
                {
                    TypeName = assemblyQualifiedName;
                }

                // The +2 skips the comma and its following space. "A.B, Asm, Culture=neutral" has
                // its comma at 3, giving "Asm, Culture=neutral". A name without a comma has none.
                AssemblyDescriptionString = iAssemblyStart >= 0 ? assemblyQualifiedName.Substring(iAssemblyStart + 2) : String.Empty;
                // For "mscorlib, Culture=neutral", this gives the list {"mscorlib",
                // "Culture=neutral"}. The pair lookups below remove their entries, so whatever
                // remains first is the short assembly name.
                List<String> assemblyElements = AssemblyDescriptionString.Split(',').Select(x => x.Trim()).ToList();
                Version = LookForPairThenRemove(assemblyElements, "Version");
                Culture = LookForPairThenRemove(assemblyElements, "Culture");
                PublicKeyToken = LookForPairThenRemove(assemblyElements, "PublicKeyToken");

                if (assemblyElements.Count > 0)
                {
                    // With no assembly part, the list holds a single empty element, so
                    // ShortAssemblyName becomes empty, and LanguageStyle then treats the name as
                    // having no assembly.
                    ShortAssemblyName = assemblyElements[0];
                }
            }

            internal string LanguageStyle(string prefix, string suffix, bool includeAssembly = false)
            {
                if (GenericParameters.Count > 0)
                {
                    // Keeps the text before the first '[' ("...List`1") and rebuilds the arguments
                    // between prefix and suffix; an array suffix after the argument list ("]][]")
                    // is kept too.
                    StringBuilder s = new StringBuilder(TypeName.Substring(0, TypeName.IndexOf('[')));
                    s.Append(prefix);

                    // The flag is set after each argument is written, so ", " is placed only
                    // between arguments.
                    bool first = false;
                    foreach (var generic in GenericParameters)
                    {
                        if (first)
                        {
                            s.Append(", ");
                        }

                        // Each argument is written as "[Name,Asm]", or as its bare name when it
                        // has no assembly. The example above becomes
                        // "System.Collections.Generic.List`1[[System.Int32,mscorlib]]", with the
                        // outer assembly dropped.
                        s.Append(generic.LanguageStyle(prefix, suffix, true));

                        first = true;
                    }

                    s.Append(suffix);
                    s.Append(TypeName.Substring(TypeName.LastIndexOf("]]") + 2));
                    return s.ToString();
                }

                // Only generic arguments are written with their assembly, because the recursive
                // call passes true. The outer type drops its assembly because
                // SimpleTypeDeclaration passes false.
                if (includeAssembly && !String.IsNullOrEmpty(ShortAssemblyName))
                {
                    return String.Format("[{0},{1}]", TypeName, ShortAssemblyName);
                }

                return TypeName;
            }

            public string SimpleTypeDeclaration
            {
                get
                {
                    // With "[" and "]" as the delimiters, the result is in the bracketed form that
                    // Type.GetType and Assembly.GetType accept for generic types.
                    return LanguageStyle("[", "]");
                }
            }

            public string AssemblyDescriptionString
            {
                get;
                private set;
            }

            public string Version
            {
                get;
                private set;
            }

            public string Culture
            {
                get;
                private set;
            }

            public string PublicKeyToken
            {
                get;
                private set;
            }


            public string ShortAssemblyName
            {
                get;
                private set;
            }


            private static string LookForPairThenRemove(List<string> strings, string Name)
            {
                for (int i = 0; i < strings.Count; i++)
                {
                    string s = strings[i];
                    // The element must begin with Name and contain '=' after its first character.
                    // The text after '=' is returned and the element is removed, so "Version=x"
                    // yields "x", and a missing key returns null.
                    if (s.IndexOf(Name) == 0)
                    {
                        int l = s.IndexOf('=');
                        if (l > 0)
                        {
                            string v = s.Substring(l + 1);
                            strings.RemoveAt(i);
                            return v;
                        }
                    }
                }
                return null;
            }
        }
    }
}
