/*
 * Pins operator_count's arithmetic: the two operators apply left to right, "null" skips the second
 * step, and an operand that does not parse gives 0.
 */
using Xunit;

namespace 气体监测上位机.Tests
{
    public class monitor_tests
    {
        [Fact]
        public void operator_count_applies_preset_then_both_operators_in_order_and_gives_0_for_bad_operand()
        {
            monitor use_monitor = new monitor();
            // The oxygen preset: "/" "10", then "null".
            Assert.Equal(20.9, use_monitor.operator_count(209, "/", "10", "null", "1"), 6);
            // (5 + 3) * 2, not 5 + 3 * 2.
            Assert.Equal(16, use_monitor.operator_count(5, "+", "3", "*", "2"));
            Assert.Equal(0, use_monitor.operator_count(209, "/", "ten", "null", "1"));
        }
    }
}
