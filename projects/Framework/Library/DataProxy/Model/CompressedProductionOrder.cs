/*
 * Holds a protobuf-serialized production order with its own ID, a name, an article ID and an
 * ordered quantity. Setters store values through SetSerializedProperty. Article resolves ArticleID
 * through GetModelItem each time it is read, and its setter uses SetReferenceProperty to keep only
 * the ID. Caption is simply the name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ProtoBuf;
using System.ComponentModel;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;

namespace Library.DataProxy.Model
{
    [ProtoContract]
    public class CompressedProductionOrder : CompressedBase
    {
        /// <summary>
        /// These protobuf field numbers fix the stored layout and must stay stable.
        /// </summary>
        [ProtoMember(1)]
        private Guid id;

        [ProtoMember(2)]
        private string name;

        [ProtoMember(3)]
        private Guid articleID;

        [ProtoMember(4)]
        private double orderedQuantity;


        /// <summary>
        /// Change tracking uses the compressed type, whereas EntityTypeID and BaseTypeID both
        /// report the plain production order type.
        /// </summary>
        protected override Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.RSCompressedProductionOrder;
        }

        public override Guid ID
        {
            get { return id; }
            set
            {
                SetSerializedProperty(ref id, value);
            }
        }

        public override Guid EntityTypeID
        {
            get { return RSEntityTypes.RSProductionOrder; }
            // Type assignments are discarded here and in BaseTypeID.
            set
            {
            }
        }

        public override Guid BaseTypeID
        {
            get { return RSEntityTypes.RSProductionOrder; }
            set
            {
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetSerializedProperty(ref name, value);
            }
        }

        [Browsable(false), Display(AutoGenerateField = false)]
        public Guid ArticleID
        {
            get { return articleID; }
            set
            {
                SetSerializedProperty(ref articleID, value);
            }
        }

        public double OrderedQuantity
        {
            get
            {
                return orderedQuantity;
            }
            set
            {
                SetSerializedProperty(ref orderedQuantity, value);
            }
        }

        /// <summary>
        /// Only articleID is persisted; the article item is looked up again on every get.
        /// </summary>
        public IRSProxyItem Article
        {
            get { return GetModelItem(ArticleID); }
            set { SetReferenceProperty(ref articleID, "Article", value); }
        }

        public override string Caption
        {
            // Returns null until Name is set, because the name field has no initializer.
            get { return this.Name; }
            set { }
        }
    }
}
