using raldelio.data.global;

namespace selneRia.classes.limitations
{
    /// <summary>
    /// A limitation of an unregistered product: the business metrics it bounds, with the title and
    /// description shown to the user (copied from the metrics when an extension is packed).
    /// </summary>
    public class ProductLimitation
    {
        public string BusinessMetricsUniqueName { get; set; }
        public GlobalObjectAttribute DisplayedTitle { get; set; }
        public GlobalObjectAttribute Description { get; set; }
    }
}
