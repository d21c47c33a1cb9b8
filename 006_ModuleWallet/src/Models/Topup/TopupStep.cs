/*
 * TopupStep holds the ordered step list plus the destination number, the Editable flag and a
 * vendor code. StepModel pairs a step number with its text.
 */
using System.Collections.Generic;

namespace Module.Wallet.Models.Topup
{
    public class TopupStep
    {
        public IEnumerable<StepModel> Steps { get; set; }
        public string VANo { get; set; }
        public bool Editable { get; set; }
        public string Vendor { get; set; }
    }

    public class StepModel
    {
        public int No { get; set; }
        public string Text { get; set; }
    }
}
