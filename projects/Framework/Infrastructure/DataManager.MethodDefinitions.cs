/*
 * Builds method metadata from loaded entities and attaches it to the entity definitions already
 * held in _entityDefinitions, so those definitions must be populated before this runs.
 * Method-definition and parameter-definition entities are read from entityList. Each method is
 * linked to its target entity type through the first Guid of a reference field, and its caption is
 * cleaned. It then gathers the parameters whose method reference points back to it. The finished
 * RSMetaMethod is stored under its Id in that definition's Methods dictionary, and failures are
 * logged rather than rethrown.
 */
using ALNEVIO.RSProduction.Utils;
using Library.DataRepositoryShared.Syncronization;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;


#pragma warning disable 1591

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public partial class DataManager
    {
        /// <summary>
        /// Returns nothing; its only effect is changing the Methods dictionaries of entries in
        /// _entityDefinitions.
        /// </summary>
        private void InjectMethodDefinitions()
        {
            try
            {
                // Both lists are built once up front, so each method's parameter search filters
                // this snapshot instead of re-reading entityList, though it still scans every
                // parameter entity.
                var rsMethods = entityList.GetList().Where(e => e.EntityTypeId == RSEntityTypes.RSMethodDefinition).ToList();
                var rsMethodPara = entityList.GetList().Where(e => e.EntityTypeId == RSEntityTypes.RSMethodParameterDefinition).ToList();

                foreach (RSEntity entity in rsMethods)
                {
                    try
                    {
                        // Reference fields hold a List<Guid>, and only the first element is used;
                        // a missing field key or another value type throws here and skips this
                        // method via the inner catch.
                        var entityTypeId = ((List<Guid>)entity.FieldData[RSEntityTypes.RSMethodDefinition_EntityDefinition].DataValue).FirstOrDefault();
                        var basDataTypeId = ((List<Guid>)entity.FieldData[RSEntityTypes.RSMethodDefinition_ReturnDataType].DataValue).FirstOrDefault();
                        if (!_entityDefinitions.ContainsKey(entityTypeId))
                        {
                            _log.Warning(string.Format("Found method bound to an entity that does not exist, entity-id: {0}", entity.EntityTypeId), "InjectMethodDefinitions");
                            continue;
                        }
                        // A missing field, a null value or text that bool.TryParse rejects all
                        // leave generateCommand false.
                        bool generateCommand = false;
                        if (entity.FieldData.ContainsKey(RSEntityTypes.RSMethodDefinition_GenerateCommand) && entity.FieldData[RSEntityTypes.RSMethodDefinition_GenerateCommand].DataValue != null)
                        {
                            bool.TryParse(entity.FieldData[RSEntityTypes.RSMethodDefinition_GenerateCommand].DataValue.ToString(), out generateCommand);
                        }

                        RSMetaMethod methodDefintion = new RSMetaMethod
                        {
                            EntityTypeID = entityTypeId,
                            Caption = entity.FieldData[RSEntityTypes.RSMethodDefinition_Caption].DataValue.ToString().Trim().RemoveIllegalChars(),
                            ID = entity.Id,
                            MethodBody = entity.FieldData[RSEntityTypes.RSMethodDefinition_MethodBody].DataValue.ToString(),
                            ReturnDataType = basDataTypeId,
                            GenerateCommand = generateCommand
                        };
                        // Only the cleaned caption is checked: a raw caption that trims or cleans
                        // down to nothing throws, and the inner catch logs it and drops the
                        // method.
                        if (string.IsNullOrEmpty(methodDefintion.Caption))
                        {
                            throw new ArgumentException("Method with illegal name", entity.FieldData[RSEntityTypes.RSMethodDefinition_Caption].DataValue.ToString());
                        }
                        // The raw value is compared with the cleaned one, so " Calc " becomes
                        // "Calc" and logs a warning, and the cleaned name is kept.
                        if (entity.FieldData[RSEntityTypes.RSMethodDefinition_Caption].DataValue.ToString() != methodDefintion.Caption)
                        {
                            _log.Warning($"Found method with illegal name, changed it from {entity.FieldData[RSEntityTypes.RSMethodDefinition_Caption].DataValue.ToString()} to {methodDefintion.Caption}", "InjectMethodDefinitions");
                        }
                        methodDefintion.Parameters = new Dictionary<Guid, RSMetaMethodParameter>();
                        // count supplies the default position, the order of the parameter among
                        // this method's matches; the third match with no Position field gets 2.
                        Int32 count = 0;
                        foreach (RSEntity methodPara in rsMethodPara.Where(p => ((List<Guid>) p.FieldData[RSEntityTypes.RSMethodParameterDefinition_MethodDefinition].DataValue).FirstOrDefault() == entity.Id).ToList())
                        {
                            var basDataTypePId = ((List<Guid>)methodPara.FieldData[RSEntityTypes.RSMethodParameterDefinition_DataType].DataValue).FirstOrDefault();
                            int position = count;
                            if (methodPara.FieldData.ContainsKey(RSEntityTypes.RSMethodParameterDefinition_Position) && methodPara.FieldData[RSEntityTypes.RSMethodParameterDefinition_Position].DataValue != null)
                            {
                                // If the text does not parse, TryParse sets position to 0 rather
                                // than keeping the count-based default.
                                int.TryParse(methodPara.FieldData[RSEntityTypes.RSMethodParameterDefinition_Position].DataValue.ToString(), out position);
                            }
                            var methodParaDefinition = new RSMetaMethodParameter
                            {
                                ID = methodPara.Id,
                                Caption = methodPara.FieldData[RSEntityTypes.RSMethodParameterDefinitionn_Caption].DataValue.ToString(),
                                DataType = basDataTypePId,
                                Position = position
                            };
                            // Adding a second parameter with the same Id throws, which discards
                            // the whole method through the inner catch.
                            methodDefintion.Parameters.Add(methodPara.Id, methodParaDefinition);
                            count++;
                        }

                        // Methods may be null on a definition that has no methods yet, so it is
                        // created on first use.
                        if (_entityDefinitions[methodDefintion.EntityTypeID].Methods == null)
                        {
                            _entityDefinitions[methodDefintion.EntityTypeID].Methods = new Dictionary<Guid, RSMetaMethod>();
                        }
                        if (!_entityDefinitions[methodDefintion.EntityTypeID].Methods.ContainsKey(methodDefintion.ID))
                        {
                            _entityDefinitions[methodDefintion.EntityTypeID].Methods.Add(methodDefintion.ID, methodDefintion);
                        }
                        else
                        {
                            // A repeated method Id replaces the earlier entry, so the last
                            // definition processed wins.
                            _entityDefinitions[methodDefintion.EntityTypeID].Methods.Remove(methodDefintion.ID);
                            _entityDefinitions[methodDefintion.EntityTypeID].Methods.Add(methodDefintion.ID, methodDefintion);
                            SendAndLogInformationMessage($"Method: {methodDefintion.Caption} was already added to: {_entityDefinitions[methodDefintion.EntityTypeID].Caption}");
                        }
                    }
                    catch (Exception exception)
                    {
                        // Catching per method lets one malformed definition fail without stopping
                        // the remaining ones.
                        _log.UnhandledException(exception, "InjectMethodDefinitions");
                    }
                }
            }
            catch (Exception exception)
            {
                // This outer catch covers failures while reading entityList before the loop
                // starts.
                _log.UnhandledException(exception, "InjectMethodDefinitions");
            }
        }
    }
}
#pragma warning restore 1591
