/*
 * Holds three async callbacks: a processing step that reports success as a bool, plus success and
 * failure handlers.
 */
using System;
using System.Threading.Tasks;

namespace Module.Biller.Models
{
    public class ProcessingBillModel
    {
        public Func<Task<bool>> ProcessCommand { get; set; }
        public Func<Task> SuccessCommand { get; set; }
        public Func<Task> FailedCommand { get; set; }
    }
}
