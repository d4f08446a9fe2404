using System.Collections.Generic;
using selneRia.classes.limitations;

namespace selneRia.classes.products
{
    /// <summary>
    /// Describes a product or a module: its identity, version, links and limitations. The URIs may
    /// hold "{0}" (version or UI culture) and "{1}" (module name) placeholders, filled by their users.
    /// </summary>
    public class ProductInformation
    {
        public enum ProductKind { Product = 0, Module = 1 }

        public string Id { get; set; }
        public ProductKind Kind { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int MajorUpdateLevel { get; set; }
        public string Company { get; set; }
        public string CompanyUrl { get; set; }
        public string CopyrightYear { get; set; }
        public string CopyrightStatement { get; set; }
        public string AffiliateNetwork { get; set; }
        public string DescriptionUrl { get; set; }
        public string ProductPurchaseUrl { get; set; }
        public string GiveFeedBackUrl { get; set; }
        public string TechnicalSupportUrl { get; set; }
        public string HelpFileName { get; set; }
        public string VersioningInformationFileUri { get; set; }
        public string ExtensionVersioningInformationFileUri { get; set; }
        public List<ProductLimitation> Limitations { get; set; }
    }
}
