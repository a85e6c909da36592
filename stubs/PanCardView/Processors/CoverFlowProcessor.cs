// Stands in for PanCardView.Processors.CoverFlowProcessor: the cover-flow processor, keeping the
// opacity and scale factors for the cards beside the selected one. The selected card itself is
// shown at full opacity and scale.
namespace PanCardView.Processors;

public class CoverFlowProcessor : IProcessor
{
    public double OpacityFactor { get; set; }

    public double ScaleFactor { get; set; }
}
