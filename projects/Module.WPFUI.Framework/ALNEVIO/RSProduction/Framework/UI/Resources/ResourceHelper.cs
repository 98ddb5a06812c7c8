/*
 * Answers whether a path names a resource of the application. Blank paths and missing resources
 * give false instead of an exception, whether the lookup returns null or throws IOException.
 */
using System;
using System.IO;
using System.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Resources
{
    /// <summary>
    /// Looks up images among the application's resources, e.g.
    /// "/RSPResource;component/Images/Icons/messagehub.png".
    /// </summary>
    public static class ResourceHelper
    {
        public static bool ImageExists(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            try
            {
                // RelativeOrAbsolute accepts both pack URIs and relative paths. A malformed string
                // still throws UriFormatException, which is not caught here.
                return Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute)) != null;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
