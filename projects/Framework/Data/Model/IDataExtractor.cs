/*
 * Declares queries that read production data for a producing unit through a data model. They cover
 * the current shift, articles, orders, operators, work times and stop, plus scheduled and stop
 * durations over a time window. Shift queries return groups of consecutive shifts keyed by an
 * integer, and GetOEEFromShiftInstances turns such a group into an OEE item. Shift members take
 * the producing unit as dynamic; the other members take an IRSProxyItem.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public interface IDataExtractor
    {
        Dictionary<int, List<dynamic>> GetConsecutiveShifts(dynamic ProducingUnit, IDataModel Model);
        /// <summary>
        /// MaxConsecutive defaults to 5 when omitted; the interface sets no other bound.
        /// </summary>
        Dictionary<int, List<dynamic>> GetConsecutiveShiftsReverse(dynamic ProducingUnit, IDataModel Model, int MaxConsecutive = 5);
        RSOEEDataItem GetOEEFromShiftInstances(List<dynamic> ShiftInstances, dynamic ProducingUnit, IDataModel Model);
        dynamic GetCurrentShift(dynamic producingUnit, IDataModel model);
        dynamic GetCurrentArticle(IRSProxyItem producingUnit, IDataModel model);
        dynamic GetCurrentOrderArticle(IRSProxyItem producingUnit, IDataModel model);
        List<dynamic> GetCurrentArticles(IRSProxyItem producingUnit, IDataModel model);
        List<dynamic> GetCurrentPUWorkTimes(IRSProxyItem producingUnit, IDataModel model);
        List<dynamic> GetCurrentOperatorWorkTimes(IRSProxyItem producingUnit, IDataModel model);
        List<dynamic> GetCurrentOperators(IRSProxyItem producingUnit, IDataModel model);
        List<dynamic> GetCompletedOrders(IRSProxyItem producingUnit, IDataModel model);
        List<dynamic> GetCurrentOrders(IRSProxyItem producingUnit, IDataModel model);
        TimeSpan GetScheduledTime(IRSProxyItem producingUnit, IDataModel model, DateTime startTime, DateTime endTime);
        TimeSpan GetStopTime(IRSProxyItem producingUnit, IDataModel model, DateTime startTime, DateTime endTime);
        RSStopItem GetCurrentStop(IRSProxyItem producingUnit, IDataModel model);
    }
}
