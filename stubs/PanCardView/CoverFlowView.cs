// Stands in for PanCardView.CoverFlowView: the cover-flow card view, a CardsView that also keeps
// how far the neighbouring cards are shifted (PositionShiftValue).
using PanCardView.Processors;

namespace PanCardView;

public class CoverFlowView : CardsView
{
    public static readonly BindableProperty PositionShiftValueProperty =
        BindableProperty.Create(nameof(PositionShiftValue), typeof(double), typeof(CoverFlowView), 0.0);

    public CoverFlowView(IProcessor processor)
        : base(processor)
    {
    }

    public double PositionShiftValue
    {
        get => (double)GetValue(PositionShiftValueProperty);
        set => SetValue(PositionShiftValueProperty, value);
    }
}
