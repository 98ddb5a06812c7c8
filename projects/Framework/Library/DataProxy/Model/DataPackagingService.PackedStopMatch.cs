/*
 * Declares a private three-valued enum nested in the partial DataPackagingService class.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.DataProxy;
using System.ComponentModel.DataAnnotations;
using DataRepositoryShared.Syncronization;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        /// <summary>
        /// Being private, it can be used only by DataPackagingService members, in any of its
        /// partial files.
        /// </summary>
        private enum PackedStopMatch
        {
            /// <summary>
            /// As the zero value, NotFound is what a default or uninitialized PackedStopMatch
            /// holds.
            /// </summary>
            NotFound = 0,
            Unchanged = 1,
            Updated = 2
        }
    }
}
