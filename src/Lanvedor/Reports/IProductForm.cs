/*
 * A form that is notified when the correlation matrix has changed.
 */
namespace Lanvedor.Reports;

public interface IProductForm
{
    void NotifyCorrelationMatrixChanged();
}
