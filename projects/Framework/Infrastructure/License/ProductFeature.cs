using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    /// <summary>
    /// A product feature as the feature handler reads it from the model; the handler sets
    /// IsLicensed and IsActive from the loaded licenses and the feature settings.
    /// </summary>
    internal sealed class ProductFeature : IProductFeature
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool IsLicensed { get; set; }
        public bool IsAddon { get; set; }
        public bool IsToggable { get; set; }
    }
}
