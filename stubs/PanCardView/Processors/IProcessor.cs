// Stands in for PanCardView.Processors.IProcessor: the processor a card view is built with.
namespace PanCardView.Processors;

public interface IProcessor
{
}
