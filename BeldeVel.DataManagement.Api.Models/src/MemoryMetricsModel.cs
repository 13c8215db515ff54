/*
 * Holds total memory, used memory with and without swap, free memory and a minimum free limit, and
 * formats them all on one line.
 */
using System;

namespace BeldeVel.DataManagement.Api.Models {
    public class MemoryMetricsModel {
        public double Total { get; set; }
        public double Used { get; set; }
        public double UsedInclSwap { get; set; }
        public double Free { get; set; }
        public double MinMemoryFreeLimitMB { get; set; }

        public override string ToString() {
            // Math.Round(x, 0) rounds halves to the even neighbour, so 2.5 prints as 2 and 3.5
            // prints as 4.
            return $"Memory Metrics [MB]: Total: {Math.Round(Total, 0)}, Used: {Math.Round(Used, 0)}, UsedInclSwap: {Math.Round(UsedInclSwap, 0)}, Free: {Math.Round(Free, 0)}, MinMemoryFreeLimitMB: {Math.Round(MinMemoryFreeLimitMB, 0)}";
        }
    }
}
