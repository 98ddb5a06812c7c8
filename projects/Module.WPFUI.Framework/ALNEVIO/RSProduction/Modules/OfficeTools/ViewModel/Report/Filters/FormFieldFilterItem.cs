/*
 * Holds one form field's name, data type and ID, and shows as "name : type". For example,
 * FieldName "Weight" with FieldDataType "Double" displays as "Weight : Double". FieldID takes no
 * part in that text.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.Practices.Unity;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class FormFieldFilterItem
    {
        public string FieldName { get; set; }
        public string FieldDataType { get; set; }
        public string FieldID { get; set; }

        public override string ToString()
        {
            return FieldName + " : " + FieldDataType;
        }
    }
}
