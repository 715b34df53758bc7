/*
 * A small set of shared marker objects, each carrying a display text; calculated values use them
 * to signal a pending or failed calculation.
 */
namespace welveren.Background
{
    public sealed class SpecialResult
    {
        SpecialResult(string message)
        {
            this.message = message;
        }

        public override string ToString() => message;

        string message;

        public static SpecialResult CalcPending = new SpecialResult("Calculation...");
        public static SpecialResult CalcFailed = new SpecialResult("Error");
    }
}
